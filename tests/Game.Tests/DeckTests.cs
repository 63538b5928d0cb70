using System.Linq;
using Xunit;
using Xunit.Abstractions;

public class DeckTests
{
	readonly ITestOutputHelper _o;
	public DeckTests(ITestOutputHelper o) { _o = o; }

	[Fact]
	public void Explore()
	{
		GameHost.Boot();
		var d = Managers.Deck;
		_o.WriteLine("min " + d.MinDeckCards + " max " + d.MaxDeckCards + " inv " + d.Inventory.Count + " cmd " + (d.Commanders == null ? "null" : d.Commanders.Count.ToString()));
		_o.WriteLine("deck " + string.Join(",", d.CurrentDeckCards.Select(c => c.UnitIndex + ":" + c.CardID)));
		_o.WriteLine("tasks " + Managers.Player.taskData.Count + " slots " + Managers.Player.MaxResearchSlots + " combos " + Managers.Combo.ComboCount);
		var r = GameHost.Call<AutoDeckResponse>(cb => d.GetAutoDeck(cb));
		_o.WriteLine("auto " + string.Join(",", r.AutoCards) + " cmd " + r.AutoCommanderId + " id " + r.AutoDeckId);
		_o.WriteLine("exc " + UnityEngine.Debug.ExceptionCount);
	}
}

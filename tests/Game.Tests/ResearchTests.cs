/*
 * Drives ComboManager's research flow through GameHost. Each test boots the game, makes one call
 * and waits for its typed reply with GameHost.Call. It then checks the form recorded for the named
 * request and the manager's state afterwards. In the booted data, slot 1 holds a running task and
 * slot 2 is empty, which the later tests rely on.
 */
using DorvaDex;
using Xunit;

public class ResearchTests
{
	[Fact]
	public void StartResearch_SendsCardsAndSlotAndTakesTheSlot()
	{
		GameHost.Boot();
		ComboManager combo = Managers.Combo;
		// Counted before the call so the last assertion can show that exactly one slot was taken.
		int free = combo.ResearchSlotsAvailable();
		var r = GameHost.Call<ResearchComboResponse>(cb => combo.StartResearch(5, 1001, 2, cb));
		Assert.True(r.Response.Result);
		var form = GameHost.Server.LastForm("researchCombo");
		// The cards go out in the order they were passed, 5 then 1001, with the slot sent as
		// slot_index.
		Assert.Equal(new[] { "5", "1001", "2" }, new[] { form["card1"], form["card2"], form["slot_index"] });
		Assert.Equal(12, combo.GetResearchedCombo(2).resultCardID);
		// Asked with the cards in the opposite order to StartResearch, so the learned check holds
		// for either order.
		Assert.True(combo.IsComboLearned(1001, 5));
		Assert.Equal(free - 1, combo.ResearchSlotsAvailable());
	}

	[Fact]
	public void CompleteResearch_SendsTheSlotsTaskAndAddsTheCombo()
	{
		GameHost.Boot();
		ComboManager combo = Managers.Combo;
		var researched = combo.GetResearchedCombo(1);
		// Checked first so the later inventory check shows CompleteResearch added the combo,
		// rather than finding it there already.
		Assert.False(combo.IsComboInInventory(researched));
		var r = GameHost.Call<CompleteResearchResponse>(cb => combo.CompleteResearch(1, cb));
		Assert.True(r.Response.Result);
		Assert.Equal("1", GameHost.Server.LastForm("completeResearch")["task_index"]);
		Assert.Equal(researched.resultCardID, r.NewComboStats.CardID);
		Assert.True(combo.IsComboInInventory(researched));
		// Completing frees the slot, so its researched combo then reads as null.
		Assert.Null(combo.GetResearchedCombo(1));
	}

	[Fact]
	public void RushResearch_SendsSpeedUpResearchAndEndsTheTimeLeft()
	{
		GameHost.Boot();
		// A nonzero time left is established first; without it the zero check after the rush would
		// prove nothing.
		Assert.True(Managers.Combo.GetResearchTimeLeft(1) > 0);
		var r = GameHost.Call<RushComboResearchResponse>(cb => Managers.Combo.RushResearch(1, cb));
		Assert.True(r.Response.Result);
		Assert.Equal("1", GameHost.Server.LastForm("speedUpResearch")["task_index"]);
		Assert.Equal(0, Managers.Combo.GetResearchTimeLeft(1));
	}

	[Fact]
	public void TutorialRushResearch_SendsTutorialRushComboResearchAndEndsTheTimeLeft()
	{
		GameHost.Boot();
		var r = GameHost.Call<RushComboResearchResponse>(cb => Managers.Combo.TutorialRushResearch(1, cb));
		Assert.True(r.Response.Result);
		Assert.Equal("1", GameHost.Server.LastForm("tutorialRushComboResearch")["task_index"]);
		Assert.Equal(0, Managers.Combo.GetResearchTimeLeft(1));
	}

	[Fact]
	public void GetComboResult_FindsTheRecipeWithTheCardsInEitherOrder()
	{
		GameHost.Boot();
		// Cards 1 and 2 give result 10 in either order, while a pair with no recipe yields null.
		Assert.Equal(10, Managers.Combo.GetComboResult(1, 2).resultCardID);
		Assert.Equal(10, Managers.Combo.GetComboResult(2, 1).resultCardID);
		Assert.Null(Managers.Combo.GetComboResult(1, 3));
	}

	[Fact]
	public void ResearchSlots_FreeSlotsAndTimeLeftFollowTheUsersResearchTasks()
	{
		GameHost.Boot();
		ComboManager combo = Managers.Combo;
		var task = Managers.Player.taskData.Find(t => t.Slot == 1);
		Assert.Equal(Managers.Player.MaxResearchSlots - 1, combo.ResearchSlotsAvailable());
		// Time left comes from the task's EndTime minus the game clock, and the lower bound allows
		// one second of ticking. For example, EndTime 1000 at seconds 940 accepts 59 or 60.
		Assert.InRange(combo.GetResearchTimeLeft(1), task.EndTime - AbstractManagers.GameTime.seconds - 1, task.EndTime - AbstractManagers.GameTime.seconds);
		Assert.Equal(0, combo.GetResearchTimeLeft(2));
		int sent = GameHost.Server.Requests.Count;
		// On an empty slot there must be no request and no callback: the callback fails if
		// invoked, and the request count is compared after 20 frames.
		combo.CompleteResearch(2, r => Assert.Fail("no research in slot 2"));
		GameHost.Run(20);
		Assert.Equal(sent, GameHost.Server.Requests.Count);
	}
}

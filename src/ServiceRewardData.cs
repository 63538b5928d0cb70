/*
 * Describes what the server grants as a reward: currencies, card ids, a pack, XP, salvage, arena
 * changes, optional leader XP and an optional open effect. Map reads the flat keys first and then
 * the optional nested objects. Nested values are assigned only when their key exists.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceRewardData : ServiceData
{
	/// <summary>
	/// Only this constructor creates Cards directly; the JSON path gets its list from ToJSONIntList
	/// in Map.
	/// </summary>
	public ServiceRewardData() : base()
	{ 
		Cards = new List<int>();
	}
	public ServiceRewardData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	public int SoftCurrency {get;set;}
	public int HardCurrency {get;set;}
	public List<int> Cards {get;set;}
	public int Pack {get;set;}
	public int XP {get;set;}
	public int SalvagePoints {get;set;}
	public int ArenaRating {get;set;}
	public int ArenaPoints {get;set;}
	public int LeaderTokenID {get;set;}
	public int LeaderXP {get;set;}
	public ServiceAnimatedPrefabData OpenEffect { get; set; }
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		// "gold" takes precedence over "sc": when both are present, only gold is used. E.g.
		// {"sc":5} gives SoftCurrency 5, and {"gold":7,"sc":5} gives 7.
		if (json.HasField("gold"))
		{
			SoftCurrency = json.ToJSONInt("gold", 0);
		}
		else
		{
			SoftCurrency = json.ToJSONInt("sc", 0);
		}
		HardCurrency = json.ToJSONInt("hc", 0);
		Cards = json.ToJSONIntList("card");
		XP = json.ToJSONInt("xp", 0);
		SalvagePoints = json.ToJSONInt("sp", 0);
		ArenaRating = json.ToJSONInt("rating_change", 0);
		ArenaPoints = json.ToJSONInt("points", 0);
		Pack = json.ToJSONInt("pack", 0);
		
		// LeaderTokenID and LeaderXP come from the nested "hero_xp" object. Without it they keep
		// their previous values, which are zero on a new instance.
		if (json.HasField("hero_xp"))
		{
			LeaderTokenID = json.GetField("hero_xp").ToJSONInt("hero_id", 0);
			LeaderXP = json.GetField("hero_xp").ToJSONInt("xp", 0);
		}
		if (json.HasField("open_effect"))
		{
			OpenEffect = new ServiceAnimatedPrefabData(json.GetField("open_effect"));
		}
	}
}

/*
 * Maps one event reward tier from JSON and counts its distinct reward entries in ItemCount. Each
 * currency, XP or salvage value above zero adds one, every card and every pack adds one, and a
 * "hero_xp" entry adds one.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceEventRewardData : ServiceData
{
	#region Properties

	public ServiceEventRewardData() : base()
	{
		;
	}

	public ServiceEventRewardData(JSONObject json) : base()
	{
		Map(json);
	}

	public int Tier { get; set; }

	public int MinPoints { get; set; }

	public int MinRank { get; set; }

	public int SoftCurrency { get; set; }

	public int HardCurrency { get; set; }

	public List<ServiceRewardUnitData> Cards { get; set; }

	public List<int> Packs { get; set; }

	public int XP { get; set; }

	public int SalvagePoints { get; set; }

	public int LeaderTokenID { get; set; }

	public int LeaderXP { get; set; }

	public bool IsClaimed { get; set; }

	public int ItemCount { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		base.Map(json);

		// Resetting here stops a repeated Map on the same object from adding to the old count.
		ItemCount = 0;

		Tier = json.ToJSONInt("tier", 0);
		MinPoints = json.GetField("req").ToJSONInt("min_points", 0);
		MinRank = json.GetField("req").ToJSONInt("min_rank", 0);

		// "gold" takes precedence, and "sc" is read only when "gold" is missing.
		if (json.HasField("gold"))
		{
			SoftCurrency = json.ToJSONInt("gold", 0);
		}
		else
		{
			SoftCurrency = json.ToJSONInt("sc", 0);
		}

		if (SoftCurrency > 0)
			ItemCount++;

		HardCurrency = json.ToJSONInt("hc", 0);
		if (HardCurrency > 0)
			ItemCount++;

		Cards = new List<ServiceRewardUnitData>();
		if (json.HasField("card"))
		{
			Cards = json.ToJSONList<ServiceRewardUnitData>("card");
			ItemCount += Cards.Count;
		}

		XP = json.ToJSONInt("xp", 0);
		if (XP > 0)
			ItemCount++;

		Packs = new List<int>();
		// Only the ID of each "item" entry is kept. Example: gold 100, two cards and one item give
		// an ItemCount of 4.
		if (json.HasField("item"))
		{
			List<ServiceRewardUnitData> packs = json.ToJSONList<ServiceRewardUnitData>("item");
			foreach (ServiceRewardUnitData pack in packs)
			{
				Packs.Add(pack.ID);
				ItemCount++;
			}
		}

		SalvagePoints = json.ToJSONInt("sp", 0);
		if (SalvagePoints > 0)
			ItemCount++;

		if (json.HasField("hero_xp"))
		{
			ServiceRewardUnitData xp = new ServiceRewardUnitData(json.GetField("hero_xp"));
			LeaderTokenID = xp.ID;
			LeaderXP = xp.Number;
			ItemCount++;
		}

		IsClaimed = json.ToJSONBool("is_claimed", false);
	}
}

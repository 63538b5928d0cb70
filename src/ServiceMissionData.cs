/*
 * Maps a mission's settings and rewards from JSON, turning the nested "rewards" object into a flat
 * list of ServiceMissionRewardData entries.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceMissionData : ServiceData
{
	#region Properties

	/// <summary>
	/// Only this constructor sets up Rewards in advance; the JSON constructor relies on Map to
	/// create the list.
	/// </summary>
	public ServiceMissionData()
	{
		Rewards = new List<ServiceMissionRewardData>();
	}

	public ServiceMissionData(JSONObject json) : base()
	{
		Map(json);
	}

	public int MissionID { get; set; }

	public int CampaignID { get; set; }

	public int CommanderID { get; set; }

	public int CommanderLevel { get; set; }

	public string Name { get; set; }

	public string Description { get; set; }

	public string EnemyName { get; set; }

	public int EnergyReq { get; set; }

	public int Level { get; set; }

	public float DifficultyLevel { get; set; }

	public int PowerLevel { get; set; }

	public int GoldReward { get; set; }

	public int XPReward { get; set; }

	public List<ServiceMissionRewardData> Rewards { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		base.Map(json);

		CampaignID = json.ToJSONInt("campaign_id", 0);
		MissionID = json.ToJSONInt("id", 0);
		CommanderID = json.ToJSONInt("commander", 0);
		CommanderLevel = json.ToJSONInt("commander_level", 0);
		Name = json.ToJSONString("name", string.Empty);
		Description = json.ToJSONString("desc", string.Empty);
		EnemyName = json.ToJSONString("enemy_name", string.Empty);
		EnergyReq = json.ToJSONInt("energy", 0);
		Level = json.ToJSONInt("level", 1);
		DifficultyLevel = json.ToJSONFloat("difficulty_level", 0);
		PowerLevel = json.ToJSONInt("power_level", 0);

		// Rewards is rebuilt on every Map, so mapping again replaces the list rather than
		// extending it.
		Rewards = new List<ServiceMissionRewardData>();

		// These top-level "gold" and "xp" keys are separate from the "gold" inside "rewards",
		// which becomes a list entry.
		GoldReward = json.ToJSONInt("gold", 0);
		XPReward = json.ToJSONInt("xp", 0);

		if (json.HasField("rewards"))
		{
			JSONObject rewardsObj = json.GetField("rewards");

			if (rewardsObj.HasField("card"))
			{
				// Each card becomes a TYPE_CARD entry with its ID and minimum level, and card
				// entries come before the single gold entry. Example: two cards and gold 50 give
				// three entries, the last one a TYPE_GOLD with Value 50.
				foreach (JSONObject c in rewardsObj.GetField("card").list)
				{
					ServiceMissionRewardData rewardData = new ServiceMissionRewardData(ServiceMissionRewardData.TYPE_CARD, c.ToJSONInt("id", 0), c.ToJSONInt("min_level", 0));
					Rewards.Add(rewardData);
				}
			}
			if (rewardsObj.HasField("gold"))
			{
				ServiceMissionRewardData rewardData = new ServiceMissionRewardData(ServiceMissionRewardData.TYPE_GOLD, rewardsObj.ToJSONInt("gold", 0));
				Rewards.Add(rewardData);
			}
		}
	}
}

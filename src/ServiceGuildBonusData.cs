/*
 * Maps one guild bonus from JSON: its level, type, required active members, gold bonus as a float
 * and an active flag. Each missing key yields zero or false.
 */
using System;
using DorvaDex.Data;

public class ServiceGuildBonusData : ServiceData
{
	#region Properties

	public ServiceGuildBonusData() : base()
	{
		;
	}

	public int Level { get; set; }

	public int Type { get; set; }

	public int ActiveMembers { get; set; }

	public float GoldBonus { get; set; }

	public bool Active { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		Level = json.ToJSONInt("level", 0);
		Type = json.ToJSONInt("type", 0);
		ActiveMembers = json.ToJSONInt("active_members", 0);
		GoldBonus = json.ToJSONFloat("gold_bonus", 0f);
		Active = json.ToJSONBool("active", false);
	}
}

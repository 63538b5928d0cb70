/*
 * Maps a deck's server JSON into typed fields; for every key read, the second argument is the
 * value used when that key is absent. Either constructor can be used, and the JSON one just runs
 * Map after the base constructor.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;
using DorvaDex;

public class ServiceDeckData : ServiceData
{
	#region Properties

	public ServiceDeckData() : base()
	{
		;
	}

	public ServiceDeckData(JSONObject json) : base()
	{
		Map(json);
	}

	public int DeckID { get; set; }

	public string Name { get; set; }

	public long RepairStartTime { get; set; }

	public long RepairEndTime { get; set; }

	public float PowerLevel { get; set; }

	public int SquadDamage { get; set; }

	public int MaxDamage { get; set; }

	public int RepairSpeed { get; set; }

	public int RetreatDamage { get; set; }

	public List<ServiceCardData> cards { get; set; }

	#endregion

	#region Methods
	public override void Map(JSONObject json)
	{
		base.Map(json);

		DeckID = json.ToJSONInt("deck_id", 0);
		Name = json.ToJSONString("name", string.Empty);
		RepairStartTime = json.ToJSONLong("repair_start_time", 0);
		RepairEndTime = json.ToJSONLong("repair_end_time", 0);
		// Single.Parse throws on a present but non-numeric value and follows the invariant culture's
		// decimal separator; an absent field yields 1.
		PowerLevel = Single.Parse(json.ToJSONString("power_level", "1"), System.Globalization.CultureInfo.InvariantCulture);
		SquadDamage = json.ToJSONInt("squad_damage", 0);
		MaxDamage = json.ToJSONInt("max_damage", 0);
		RepairSpeed = json.ToJSONInt("repair_speed", 0);
		RetreatDamage = json.ToJSONInt("retreat_damage", 0);

		// The card list is replaced only when "units" is present. Otherwise it keeps its previous
		// value, which is null on a newly built object.
		if (json.HasField("units"))
		{
			cards = json.ToJSONList<ServiceCardData>("units");
		}

		if (Managers.Screen.CurrentScreen != TScreen.Combat)
		{
		}
	}

	public override string ToString()
	{
		// The RepairTime label prints RepairEndTime, and the start time is not shown.
		return string.Format("[ServiceDeckData: DeckID={0}, Name={1}, RepairTime={2}]", DeckID, Name, RepairEndTime);
	}
	#endregion
}

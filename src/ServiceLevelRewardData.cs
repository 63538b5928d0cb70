/*
 * Maps a level-up reward from JSON: how much maximum energy grows and whether energy is refilled,
 * defaulting to 0 and false.
 */
using DorvaDex.Data;

public class ServiceLevelRewardData : ServiceData
{
	#region Properties

	public ServiceLevelRewardData() : base()
	{
		;
	}

	public ServiceLevelRewardData(JSONObject json) : base()
	{
		Map(json);
	}

	public int EnergyIncrease { get; set; }

	public bool EnergyRefill { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		base.Map(json);

		EnergyIncrease = json.ToJSONInt("max_energy", 0);
		EnergyRefill = json.ToJSONBool("energy_refill", false);
	}
}

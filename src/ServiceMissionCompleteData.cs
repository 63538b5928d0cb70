/*
 * Maps a mission completion record from JSON. Its setters are private, so only Map changes the
 * values, and a missing "complete" key reads as not complete.
 */
using DorvaDex.Data;

public class ServiceMissionCompleteData : ServiceData
{
	#region Properties

	public ServiceMissionCompleteData() : base()
	{
		;
	}

	public ServiceMissionCompleteData(JSONObject json) : base()
	{
		Map(json);
	}

	public int MissionId { get; private set; }

	public int CampaignId { get; private set; }

	public bool IsComplete { get; private set; }

	#endregion

	public override void Map(JSONObject json)
	{
		base.Map(json);

		MissionId = json.ToJSONInt("mission_id", 0);
		CampaignId = json.ToJSONInt("campaign_id", 0);
		IsComplete = json.ToJSONBool("complete", false);
	}
}

/*
 * Reads a campaign's id, name and description from JSON, along with a completion flag.
 */
using DorvaDex.Data;

public class ServiceCampaignData : ServiceData {
	public int CampaignID;
	public string CampaignName;
	public string Description;
	public bool Completed;

	public ServiceCampaignData() { }

	public ServiceCampaignData( JSONObject json ) {
		Map( json );
	}

	public override void Map( JSONObject json ) {
		base.Map( json );

		CampaignID = json.ToJSONInt( "id", 0 );
		CampaignName = json.ToJSONString( "name", string.Empty );
		Description = json.ToJSONString( "desc", string.Empty );
		// Only a completed value of exactly 1 marks the campaign as done; 2 or any other number
		// reads as false.
		Completed = json.ToJSONInt( "completed", 0 ) == 1;
	}
}

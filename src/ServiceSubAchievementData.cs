/*
 * Holds one sub-achievement: its id, name, description and status, mapped from JSON.
 */
using DorvaDex.Data;

public class ServiceSubAchievementData : ServiceData
{
	public ServiceSubAchievementData() : base()
	{ 
	}
	public ServiceSubAchievementData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	public int ID {get;set;}
	public int AchievementID {get;set;}
	public string Name { get; set; }
	public string Desc { get; set; }
	public int Status { get; set; }
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		// ID and AchievementID both come from the same "id" key, so they are equal after mapping.
		AchievementID = json.ToJSONInt("id", 0);
		ID = AchievementID;
		Name = json.ToJSONString("name", string.Empty);
		Desc = json.ToJSONString("desc", string.Empty);
		Status = json.ToJSONInt("status", 0);
	}
}

/*
 * Holds the player's own PvP standing. Map reads it from server JSON after the base mapping, and
 * each missing integer, including Level and NextLevelPoints, falls back to zero.
 */
using DorvaDex.Data;

public class ServicePVPPlayerData : ServiceData
{
	public ServicePVPPlayerData() : base()
	{ 
	}
	public ServicePVPPlayerData(JSONObject json):base()
	{
		Map(json);
	}
	
	#region Data fields
	public int Rank {get;set;}
	public int Level {get;set;}
	public int Points {get;set;}	
	public int NextLevelPoints {get;set;}
	public int WinCount {get;set;}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		Rank = json.ToJSONInt("rank", 0);
		Level = json.ToJSONInt("level", 0);
		Points = json.ToJSONInt("points", 0);
		NextLevelPoints = json.ToJSONInt("next_level_points", 0);
		WinCount = json.ToJSONInt("win_count", 0);
	}
}

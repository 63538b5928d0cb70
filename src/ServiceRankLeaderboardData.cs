/*
 * Holds one leaderboard row mapped from server JSON. Points comes from the "pvp_points" key and
 * Percentage from the float key "p", with zero fallbacks.
 */
using DorvaDex.Data;

public class ServiceRankLeaderboardData : ServiceData
{
	public ServiceRankLeaderboardData() : base()
	{ 
	}
	public ServiceRankLeaderboardData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Fields
	public int UserId {get;set;}
	public int Rank {get;set;}
	public int Level {get;set;}
	public int Stat {get;set;}
	public int Points {get;set;}
	public float Percentage {get;set;}
	public string Name {get;set;}
	public ServiceCardData Commander {get;set;}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		UserId = json.ToJSONInt("user_id", 0);
		Name = json.ToJSONString("name", string.Empty);
		Rank = json.ToJSONInt("rank", 0);
		Level = json.ToJSONInt("level", 0);
		Stat = json.ToJSONInt("stat", 0);
		Points = json.ToJSONInt("pvp_points", 0);
		Percentage = json.ToJSONFloat("p", 0);
		
		// Commander is set only when the key is present. On a fresh instance it stays null without
		// one, and on a repeated Map it keeps its earlier value.
		if (json.HasField("commander"))
		{
			Commander = new ServiceCardData(json.GetField("commander"));
		}
	}
	
}

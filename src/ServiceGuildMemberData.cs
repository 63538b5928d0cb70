/*
 * Maps one guild member from JSON and derives leader and officer status from the integer role
 * code.
 */
using DorvaDex.Data;

public class ServiceGuildMemberData : ServiceData
{
	public const int ROLE_NONE = 0;
	public const int ROLE_OFFICER = 5;
	public const int ROLE_LEADER = 10;

	/// <summary>
	/// These name the values of the Online code read from "online". A missing key gives 0, which is
	/// ONLINE_NO.
	/// </summary>
	public const int ONLINE_NO = 0;
	public const int ONLINE_RECENT = 1;
	public const int ONLINE_NOW = 2;

	#region Properties
	public ServiceGuildMemberData() : base()
	{
		;
	}

	public int UserID { get; set; }

	/// <summary>
	/// Only exact matches count: a Role of 10 is leader and 5 is officer. Any other value, such as
	/// 0 or 7, makes both IsLeader and IsOfficer false.
	/// </summary>
	public bool IsLeader
	{
		get
		{
			return Role == ROLE_LEADER;
		}
	}

	public bool IsOfficer
	{
		get
		{
			return Role == ROLE_OFFICER;
		}
	}

	public string Name { get; set; }

	public int Level { get; set; }

	public int PVPRank { get; set; }

	public int CommanderID { get; set; }

	public long LastUpdateTime { get; set; }

	public int Online { get; set; }

	public int Role { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		UserID = json.ToJSONInt("user_id", 0);
		Name = json.ToJSONString("name", string.Empty);
		Level = json.ToJSONInt("level", 0);
		PVPRank = json.ToJSONInt("pvp_rank", 0);
		CommanderID = json.ToJSONInt("commander_id", 0);
		LastUpdateTime = json.ToJSONLong("last_update_time", 0);
		Online = json.ToJSONInt("online", 0);
		Role = json.ToJSONInt("member_role", 0);
	}
}

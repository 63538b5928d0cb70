/*
 * Maps one guild log entry from JSON: who acted, on whom, when, and the kind of action as an
 * integer code.
 */
using System;
using DorvaDex.Data;

public class ServiceGuildActivityData : ServiceData
{
	public const int TYPE_JOIN = 1;
	public const int TYPE_KICK = 2;
	public const int TYPE_LEAVE = 3;
	public const int TYPE_PROMOTE = 4;
	public const int TYPE_DEMOTE = 5;
	/// <summary>
	/// The enum reuses the TYPE_ constants, so a Type of 4 casts to ActivityType.Promotion.
	/// </summary>
	public enum ActivityType { JoinGuild = TYPE_JOIN, KickedFromGuild = TYPE_KICK, LeaveGuild = TYPE_LEAVE, Promotion = TYPE_PROMOTE, Demote = TYPE_DEMOTE }

	#region Properties

	public ServiceGuildActivityData() : base()
	{
		;
	}

	public int GuildID { get; set; }

	public int ActivityID { get; set; }

	public long Timestamp { get; set; }

	public int Type { get; set; }

	public int UserID { get; set; }

	public string UserName { get; set; }

	public int TargetUserID { get; set; }

	public string TargetUserName { get; set; }

	public int TargetRole { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		GuildID = json.ToJSONInt("faction_id", 0);
		ActivityID = json.ToJSONInt("activity_id", 0);
		Timestamp = json.ToJSONLong("time", 0);
		Type = json.ToJSONInt("type", 0);
		UserID = json.ToJSONInt("user_id", 0);
		UserName = json.ToJSONString("user_name", string.Empty);
		TargetUserID = json.ToJSONInt("target_user_id", 0);
		TargetUserName = json.ToJSONString("target_user_name", string.Empty);
		// TargetRole is read from "member_role", the same key that ServiceGuildMemberData uses for
		// Role.
		TargetRole = json.ToJSONInt("member_role", 0);
	}
}

/*
 * Maps a pending guild invitation from JSON: the guild's ID, name, size and total rating, plus the
 * leader's and inviter's names. As in ServiceGuildData, a missing "max_members" becomes 50.
 */
using DorvaDex.Data;

public class ServiceGuildInviteData : ServiceData
{
	#region Properties

	public ServiceGuildInviteData() : base()
	{
		;
	}

	public int GuildID { get; set; }

	public string GuildName { get; set; }

	public int MemberCount { get; set; }

	public int TotalMemberRank { get; set; }

	public string LeaderName { get; set; }

	public string InviterName { get; set; }

	public int MaxMembers { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		GuildID = json.ToJSONInt("faction_id", 0);
		GuildName = json.ToJSONString("name", string.Empty);
		MemberCount = json.ToJSONInt("num_members", 0);
		TotalMemberRank = json.ToJSONInt("total_rating", 0);
		LeaderName = json.ToJSONString("leader_name", string.Empty);
		InviterName = json.ToJSONString("inviter_name", string.Empty);
		MaxMembers = json.ToJSONInt("max_members", 50);
	}
}

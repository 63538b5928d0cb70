/*
 * Maps a guild summary or full guild record from JSON, accepting several key names for the ID and
 * the icon. The icon is checked against the icon list held by Managers.Guild, so Icon ends up
 * naming a listed entry. Member, invite and bonus lists are filled only when their keys are
 * present.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceGuildData : ServiceData
{
	/// <summary>
	/// A missing "recruitment_status" yields 0, which equals RECRUITMENT_OPEN.
	/// </summary>
	public const int RECRUITMENT_OPEN = 0;
	public const int RECRUITMENT_INVITE = 1;
	public const int RECRUITMENT_CLOSED = 2;

	#region Properties

	public ServiceGuildData() : base()
	{
		;
	}

	public ServiceGuildData(JSONObject json) : base()
	{
		Map(json);
	}

	public int GuildID { get; set; }

	public int LeaderID { get; set; }

	public string Name { get; set; }

	public bool Inactive { get; set; }

	public string Message { get; set; }

	public int RecruitmentStatus { get; set; }

	public int TotalMemberRank { get; set; }

	public int MinMemberRank { get; set; }

	public int MaxMembers { get; set; }

	public int MemberCount { get; set; }

	public int ActiveMemberCount { get; set; }

	public int OnlineMemberCount { get; set; }

	public int Rank { get; set; }

	public int Icon { get; set; }

	public List<ServiceGuildMemberData> Members { get; set; }

	public List<ServiceGuildMemberData> Invites { get; set; }

	public List<ServiceGuildBonusData> Bonuses { get; set; }

	#endregion

	public override void Map(JSONObject json)
	{
		// Each inner lookup is the default of the outer one. The keys are tried in the order
		// faction_id, guild_id, id, so the first key present wins, and the result is 0 when none
		// is present.
		GuildID = json.ToJSONInt("faction_id", json.ToJSONInt("guild_id", json.ToJSONInt("id", 0)));
		LeaderID = json.ToJSONInt("leader_id", 0);
		Name = json.ToJSONString("name", string.Empty);
		Inactive = json.ToJSONBool("inactive", false); ;
		if (json.HasField("message"))
		{
			Message = json.GetField("message").OwnToJSONString(string.Empty);
		}
		else
		{
			Message = string.Empty;
		}
		RecruitmentStatus = json.ToJSONInt("recruitment_status", 0);
		TotalMemberRank = json.ToJSONInt("total_rating", 0);
		MinMemberRank = json.ToJSONInt("min_rating", 0);
		MaxMembers = json.ToJSONInt("max_members", 50);
		MemberCount = json.ToJSONInt("num_members", 0);
		ActiveMemberCount = json.ToJSONInt("active_members", 0);
		OnlineMemberCount = json.ToJSONInt("online_members", 0);
		Rank = json.ToJSONInt("rank", 0);
		Icon = json.ToJSONInt("guild_icon", json.ToJSONInt("icon_id", 0));
		// An icon ID not in the list, including the 0 fallback, is replaced by the first listed
		// icon. This relies on the list holding at least one icon.
		if (!Managers.Guild.GuildIcons.Exists(x => x.IconId == Icon))
		{
			Icon = Managers.Guild.GuildIcons[0].IconId;
		}
		// Each of the three lists keeps its previous value, null on a new object, when its key is
		// absent.
		if (json.HasField("members"))
		{
			Members = json.ToJSONList<ServiceGuildMemberData>("members");
		}

		if (json.HasField("invites"))
		{
			Invites = json.ToJSONList<ServiceGuildMemberData>("invites");
		}

		if (json.HasField("guild_bonuses"))
		{
			Bonuses = json.ToJSONList<ServiceGuildBonusData>("guild_bonuses");
		}
	}
}

/*
 * Drives the guild manager against the test server. It covers creating a guild the way the create
 * popup does, saving settings, listing and inspecting guilds, joining, leaving and answering
 * invites. It also covers member roles, sent invitations, the activity feed, the chat character
 * token and the level and cost gate for creating. Most tests check what the server received
 * through LastForm, which holds the latest form per message, and Sent, which counts messages since
 * boot. The helpers at the end build the guild popup from test prefabs, repeat the popup's
 * create-then-settings order, and run coroutine manager calls until their callback fires.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuildTests
{
	[Fact]
	public void CreateGuild_SendsNameThenSettingsAndMakesThePlayerLeader()
	{
		GameHost.Boot();
		// Creation is two requests in order: createGuild with the name, then setGuildSettings with
		// the popup's values.
		CreateAsThePopupDoes("Oaks", 1, "Hello", 3);
		Assert.Equal("Oaks", GameHost.Server.LastForm("createGuild")["guild_name"]);
		var form = GameHost.Server.LastForm("setGuildSettings");
		// Every setting goes out as text: the status as its number and the minimum rating as the 0
		// the helper passes.
		Assert.Equal(new[] { "Oaks", "1", "0", "Hello", "3" }, new[] { form["name"], form["recruitment_status"], form["min_rating"], form["text"], form["icon_id"] });
		var guild = Managers.Guild.Guild;
		// The status number 1 reads back as GuildRecruitmentStatus.Invite.
		Assert.Equal(new object[] { "Oaks", GuildRecruitmentStatus.Invite, "Hello", 3 }, new object[] { guild.Name, guild.RecruitmentStatus, guild.Message, guild.Icon });
		Assert.True(Managers.Guild.PlayerIsLeader);
		// The account boots with 5000 soft currency, as the quest tests show, and the create-gate
		// test shows a cost of 1000, which leaves 4000.
		Assert.Equal(4000, Managers.Player.SoftCurrency);
	}

	[Fact]
	public void SaveSettings_SendsTheStatusAsAnIntAndUpdateGuildKeepsTheGuild()
	{
		GameHost.Boot();
		CreateAsThePopupDoes("Oaks", 0, "", 1);
		GuildRecruitmentStatus status = GuildRecruitmentStatus.Closed;
		// This overload takes the enum and returns a coroutine, so Wait starts it on the popup
		// manager.
		Assert.True(Wait<SetGuildSettingsResponse>(cb => Managers.Guild.SetGuildSettings("Elms", status, 2, "Bye", 2, cb)).Response.Result);
		// Closed goes out as "2".
		Assert.Equal("2", GameHost.Server.LastForm("setGuildSettings")["recruitment_status"]);
		var guild = Managers.Guild.Guild;
		Assert.Equal(new object[] { "Elms", GuildRecruitmentStatus.Closed, 2, "Bye", 2 }, new object[] { guild.Name, guild.RecruitmentStatus, guild.MinMemberRank, guild.Message, guild.Icon });
		Assert.True(GameHost.Call<UpdateGuildResponse>(cb => Managers.Guild.UpdateGuild(cb)).Response.Result);
		// Exactly one updateGuild went out, and the refetched guild still carries the saved name.
		Assert.Equal(1, GameHost.Sent("updateGuild"));
		Assert.Equal("Elms", Managers.Guild.Guild.Name);
	}

	[Fact]
	public void FindGuild_RecruitingSearchTopAndInfoListTheServersGuilds()
	{
		GameHost.Boot();
		// Only guild 100 is recruiting, while the name search and the top list both return 100 and
		// 101.
		Assert.Equal(new[] { 100 }, Ids(GameHost.Call<GetGuildsResponse>(cb => Managers.Guild.GetRecruitingGuilds(cb))));
		Assert.Equal(new[] { 100, 101 }, Ids(GameHost.Call<GetGuildsResponse>(cb => Managers.Guild.SearchGuilds("Harbor", cb))));
		Assert.Equal("Harbor", GameHost.Server.LastForm("searchGuildName")["name"]);
		Assert.Equal(new[] { 100, 101 }, Ids(GameHost.Call<GetGuildsResponse>(cb => Managers.Guild.GetTopGuilds(cb))));
		var info = GameHost.Call<GetGuildInfoResponse>(cb => Managers.Guild.GetGuildInfo(101, cb)).Guild;
		Assert.Equal(new object[] { "Harbor Crew", GuildRecruitmentStatus.Invite, 2 }, new object[] { info.Name, info.RecruitmentStatus, info.Members.Count });
		// Looking guilds up does not put the player in one.
		Assert.False(Managers.Guild.PlayerHasGuild);
	}

	[Fact]
	public void JoinLeaveAcceptReject_GuildAndInvitesFollowTheReplies()
	{
		GameHost.Boot();
		// A new account boots with one invite, from guild 101.
		Assert.Equal(101, Managers.Guild.Invites.Single().GuildID);
		GameHost.Call<JoinGuildResponse>(cb => Managers.Guild.JoinGuild(100, cb));
		// The join form names the guild under faction_id.
		Assert.Equal("100", GameHost.Server.LastForm("joinGuild")["faction_id"]);
		Assert.Equal(100, Managers.Guild.Guild.GuildID);
		Assert.NotNull(Managers.Guild.PlayerMemberData);
		GameHost.Call<LeaveGuildResponse>(cb => Managers.Guild.LeaveGuild(cb));
		Assert.False(Managers.Guild.PlayerHasGuild);
		Assert.Null(Managers.Guild.PlayerMemberData);
		GameHost.Call<AcceptGuildInviteResponse>(cb => Managers.Guild.AcceptInvite(101, cb));
		Assert.Equal(101, Managers.Guild.Guild.GuildID);
		// Accepting the invite also removes it from the player's list.
		Assert.Empty(Managers.Guild.Invites);
		GameHost.Call<LeaveGuildResponse>(cb => Managers.Guild.LeaveGuild(cb));
		// Rejecting 101 after its invite was accepted still answers Result true and leaves the
		// list empty.
		Assert.True(GameHost.Call<RejectGuildInviteResponse>(cb => Managers.Guild.RejectInvite(101, cb)).Response.Result);
		Assert.Equal("101", GameHost.Server.LastForm("rejectGuildInvite")["faction_id"]);
		Assert.Empty(Managers.Guild.Invites);
		Assert.False(Managers.Guild.PlayerHasGuild);
	}

	[Fact]
	public void Members_PromoteDemoteKickAndAssignLeaderChangeTheTargetsRole()
	{
		GameHost.Boot();
		GameHost.Call<JoinGuildResponse>(cb => Managers.Guild.JoinGuild(100, cb));
		GameHost.Call<PromoteGuildMemberResponse>(cb => Managers.Guild.PromoteMember(3003, cb));
		Assert.True(Managers.Guild.IsOfficer(Managers.Guild.GetMember(3003)));
		GameHost.Call<DemoteGuildMemberResponse>(cb => Managers.Guild.DemoteMember(3002, cb));
		Assert.Equal(ServiceGuildMemberData.ROLE_NONE, Managers.Guild.GetMember(3002).Role);
		GameHost.Call<KickGuildMemberResponse>(cb => Managers.Guild.KickMember(3002, cb));
		Assert.Null(Managers.Guild.GetMember(3002));
		GameHost.Call<AssignGuildLeaderResponse>(cb => Managers.Guild.AssignGuildLeader(3003, cb));
		Assert.True(Managers.Guild.IsLeader(Managers.Guild.GetMember(3003)));
		// Handing leadership to 3003 turns the previous leader, 3001, into an officer.
		Assert.True(Managers.Guild.IsOfficer(Managers.Guild.GetMember(3001)));
		// Each role change carries its target as target_user_id text. The checks read the latest
		// form per message, so 3002 appears for both the demotion and the kick.
		Assert.Equal(new[] { "3003", "3002", "3002", "3003" },
			new[] { "promoteMember", "demoteMember", "kickGuildMember", "assignGuildLeader" }.Select(m => GameHost.Server.LastForm(m)["target_user_id"]));
	}

	[Fact]
	public void LeaderAndOfficer_AnswerFromThePlayersMemberRole()
	{
		GameHost.Boot();
		// The player's own id, so the promotion and the leadership go to the player.
		int me = Managers.Player.UserID;
		Assert.False(Managers.Guild.PlayerIsLeader || Managers.Guild.PlayerIsOfficer);
		GameHost.Call<JoinGuildResponse>(cb => Managers.Guild.JoinGuild(100, cb));
		// A fresh join gives the player no role.
		Assert.False(Managers.Guild.PlayerIsLeader || Managers.Guild.PlayerIsOfficer);
		GameHost.Call<PromoteGuildMemberResponse>(cb => Managers.Guild.PromoteMember(me, cb));
		Assert.True(Managers.Guild.PlayerIsOfficer);
		Assert.False(Managers.Guild.PlayerIsLeader);
		GameHost.Call<AssignGuildLeaderResponse>(cb => Managers.Guild.AssignGuildLeader(me, cb));
		Assert.True(Managers.Guild.PlayerIsLeader);
		// Leader and officer exclude each other for the player, while the former leader 3001
		// becomes an officer.
		Assert.False(Managers.Guild.PlayerIsOfficer);
		Assert.True(Managers.Guild.IsOfficer(Managers.Guild.GetMember(3001)));
	}

	[Fact]
	public void Invitations_SendRevokeAndRevokeAllChangeTheGuildsInvites()
	{
		GameHost.Boot();
		CreateAsThePopupDoes("Oaks", 0, "", 1);
		GameHost.Call<SendGuildInviteResponse>(cb => Managers.Guild.SendInvite(2001, cb));
		GameHost.Call<SendGuildInviteResponse>(cb => Managers.Guild.SendInvite(2002, cb));
		// Invites are listed in the order they were sent.
		Assert.Equal(new[] { 2001, 2002 }, Managers.Guild.Guild.Invites.Select(x => x.UserID));
		GameHost.Call<RevokeGuildInviteResponse>(cb => Managers.Guild.RevokeInvite(2001, cb));
		Assert.Equal("2001", GameHost.Server.LastForm("revokeGuildInvite")["target_user_id"]);
		Assert.Equal(2002, Managers.Guild.Guild.Invites.Single().UserID);
		GameHost.Call<RevokeAllGuildInvitesResponse>(cb => Managers.Guild.RevokeAllInvites(cb));
		Assert.Empty(Managers.Guild.Guild.Invites);
	}

	[Fact]
	public void InviteFromGuildPopup_TheMessageSitsOverTheInvitePopupSoNoInviteStaysQueued()
	{
		GameHost.Boot();
		CreateAsThePopupDoes("Oaks", 0, "", 1);
		// Each round opens the invite popup from the guild popup, types an id and submits it. The
		// 60 frames let the reply and its message popup play out before the next round.
		GuildPopup guild = ShowGuildPopup();
		foreach (string id in new[] { "2001", "2002" })
		{
			guild.ShowInvitePopup();
			GameHost.Run(10);
			InviteToGuildPopup invite = UnityEngine.Object.FindObjectOfType<InviteToGuildPopup>();
			invite.PlayerIdInputField.Text = id;
			invite.OnInvite();
			GameHost.Run(60);
		}
		Assert.Equal(new[] { 2001, 2002 }, Managers.Guild.Guild.Invites.Select(x => x.UserID));
		Assert.True(guild.IsVisible);
		// The guild popup still showing and an empty queue mean each message opened over its
		// invite popup rather than waiting behind it.
		Assert.True(Managers.Popup.queueIsEmpty);
	}

	[Fact]
	public void GuildFeed_EachEntryReadsItsActivityType()
	{
		GameHost.Boot();
		GameHost.Call<JoinGuildResponse>(cb => Managers.Guild.JoinGuild(100, cb));
		// GetGuildFeed returns a coroutine, so it runs on the popup manager while Call waits for
		// the callback.
		var feed = GameHost.Call<GetGuildFeedResponse>(cb => Managers.Popup.StartCoroutine(Managers.Guild.GetGuildFeed(cb))).Feed;
		// Each item gets a new entry, so each text comes from that entry's own init.
		var texts = feed.Select(a => { var e = ActivityEntry(); e.init(a); return e.ActivityText.text; });
		Assert.Equal(new[] { "Birch joined the guild", "Hazel was promoted to officer by Rowan", "Birch was demote by Rowan",
			"Willow was kicked from the guild by Rowan", "Aspen left the guild" }, texts);
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	[Fact]
	public void CharacterToken_AskedForAtTheStartIsKeptAndHandedToTheChat()
	{
		var kong = KongregateAPI.GetAPI();
		kong.Ready = true;
		try
		{
			GameHost.Boot();
			// The API is marked ready before the boot so the start asks for a token, and the
			// finally marks it not ready again so later boots don't.
			GameHost.RunUntil(() => !string.IsNullOrEmpty(Managers.Guild.CharacterToken), "no token");
			Assert.Equal(1, GameHost.Sent("getNewCharacterToken"));
			// One getNewCharacterToken went out, and its token is "chat-" plus the player's id.
			Assert.Equal("chat-" + Managers.Player.UserID, Managers.Guild.CharacterToken);
			Assert.Equal(Managers.Guild.CharacterToken, kong.Services.CharacterToken);
		}
		finally { kong.Ready = false; }
	}

	[Fact]
	public void CreateGate_ComesFromInitAndOutlastsLaterGuildReplies()
	{
		GameHost.Boot();
		// Init sets a level requirement of 5 and a cost of 1000, and the new account meets both.
		Assert.Equal(new[] { 5, 1000 }, new[] { Managers.Guild.CreateGuildLevelReq, Managers.Guild.CreateGuildCost });
		Assert.True(Managers.Player.Level >= Managers.Guild.CreateGuildLevelReq && Managers.Player.SoftCurrency >= Managers.Guild.CreateGuildCost);
		CreateAsThePopupDoes("Oaks", 0, "", 1);
		GameHost.Call<LeaveGuildResponse>(cb => Managers.Guild.LeaveGuild(cb));
		// The create and leave replies leave these values as init set them.
		Assert.Equal(new[] { 5, 1000 }, new[] { Managers.Guild.CreateGuildLevelReq, Managers.Guild.CreateGuildCost });
	}

	[Fact]
	public void JoinGuild_UnknownIdAnswersFalseAndThePlayerStaysWithoutGuild()
	{
		GameHost.Boot();
		// 999 is no guild on the test server.
		var response = GameHost.Call<JoinGuildResponse>(cb => Managers.Guild.JoinGuild(999, cb));
		Assert.False(response.Response.Result);
		Assert.False(Managers.Guild.PlayerHasGuild);
		Assert.Null(Managers.Guild.PlayerMemberData);
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	[Fact]
	public void GuildPopupSaveSettings_GreetingOnlyChangedKeepsTheGuildsName()
	{
		GameHost.Boot();
		CreateAsThePopupDoes("Oaks", 0, "Hello", 1);
		GuildPopup popup = ShowGuildPopup();
		popup.GreetingInputField.Text = "Welcome";
		bool done = false;
		Managers.Popup.StartCoroutine(Then(popup.SaveSettings(), () => done = true));
		GameHost.RunUntil(() => done, "settings not sent");
		var form = GameHost.Server.LastForm("setGuildSettings");
		// Only the greeting changed, so the name sent must stay the one created.
		Assert.Equal(("Oaks", "Welcome"), (form["name"], form["text"]));
	}

	// The guild popup as the home screen opens it: its badge and invite prefabs with the parts they are read through.
	static GuildPopup ShowGuildPopup()
	{
		// The badge prefab has On and Off children, each with a Badge sprite, and the invite
		// prefab has a PlayerId text input. TestPrefabs.Fill runs last on the popup, then Init
		// prepares the loaded popup before Show.
		GuildPopup popup = Managers.Popup.Load<GuildPopup>(TestPrefabs.Prefab<GuildPopup>(p =>
		{
			p.BadgePrefab = TestPrefabs.Prefab<tk2dUIToggleButton>(b => { foreach (var s in new[] { "On", "Off" }) TestPrefabs.Part<tk2dSprite>(TestPrefabs.Part<Transform>(b, s), "Badge"); });
			p.InviteToGuildPopupPrefab = TestPrefabs.Prefab<InviteToGuildPopup>(i => i.PlayerIdInputField = TestPrefabs.Part<tk2dUITextInput>(i, "PlayerId"));
			TestPrefabs.Fill(p);
		})).Init();
		popup.Show();
		return popup;
	}

	// As CreateGuildPopup.CreateGuild: create, then send the settings when a guild came back.
	static void CreateAsThePopupDoes(string name, int recruitmentStatus, string message, int iconId)
	{
		// CreateGuild returns a coroutine run on the popup manager, and the guild must exist
		// before the settings can reuse its name.
		GameHost.Call<CreateGuildResponse>(cb => Managers.Popup.StartCoroutine(Managers.Guild.CreateGuild(name, cb)));
		Assert.NotNull(Managers.Guild.Guild);
		bool done = false;
		// The callback is null, so the wrapping Then coroutine is what tells the test the settings
		// request finished.
		Managers.Popup.StartCoroutine(Then(Managers.Guild.SetGuildSettings(Managers.Guild.Guild.Name, recruitmentStatus, 0, message, iconId, null), () => done = true));
		GameHost.RunUntil(() => done, "settings not sent");
	}

	static T Wait<T>(Func<Action<T>, IEnumerator> call) where T : class
	{
		// The counterpart of GameHost.Call for manager methods that return a coroutine: it starts
		// the coroutine on the popup manager and waits for the callback.
		return GameHost.Call<T>(cb => Managers.Popup.StartCoroutine(call(cb)));
	}

	static IEnumerator Then(IEnumerator routine, Action done)
	{
		// Yielding the inner enumerator lets it run to its end before done fires.
		yield return routine;
		done();
	}

	static int[] Ids(GetGuildsResponse response)
	{
		return response.Guilds.Select(g => g.GuildID).ToArray();
	}

	static GuildActivityEntry ActivityEntry()
	{
		// The entry gets a portrait sprite and three text objects, the fields its init writes to.
		var entry = new GameObject("GuildActivityEntry").AddComponent<GuildActivityEntry>();
		entry.Portrait = entry.gameObject.AddComponent<tk2dSprite>();
		entry.ActivityText = new GameObject().AddComponent<TMPro.TextMeshPro>();
		entry.LevelText = new GameObject().AddComponent<TMPro.TextMeshPro>();
		entry.TimeText = new GameObject().AddComponent<TMPro.TextMeshPro>();
		return entry;
	}

	// The scene's popup manager holds a message popup prefab; failed replies show their message with it.
}

/*
 * Tests the achievement manager, which players see as quests. It covers completing a quest against
 * the test server, the unseen, new and progress badges, reports to the social platform, and
 * reopening the quests popup. Reports wraps Social.Active: it records each progress and score
 * report before passing it on, and counts as signed in when its switch is set or the wrapped
 * platform's user is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using static TestPrefabs;

public class QuestTests
{
	[Fact]
	public void CompleteAchievement_SendsTheQuestAndTheRewardReachesThePlayer()
	{
		GameHost.Boot();
		AchievementManager quests = Managers.Achievement;
		// A new account boots with quests 1 to 4, and 1 comes first.
		Assert.Equal(new[] { 1, 2, 3, 4 }, quests.GetAllAchievements().Select(a => a.AchievementID));
		Assert.Equal(1, quests.GetNextAchievementID());

		CompleteAchievementResponse r = GameHost.Call<CompleteAchievementResponse>(cb => quests.CompleteAchievement(1, cb));

		Assert.True(r.Response.Result);
		Assert.Equal("1", GameHost.Server.LastForm("completeAchievement")["achievement_id"]);
		// The completed quest leaves the list and 2 becomes next. Its reward adds 100 to the 5000
		// soft currency the account starts with.
		Assert.Null(quests.GetAchievement(1));
		Assert.Equal(2, quests.GetNextAchievementID());
		Assert.Equal(5100, Managers.Player.SoftCurrency);
	}

	[Fact]
	public void CompleteAchievement_UnknownQuestGivesResultFalseAndChangesNothing()
	{
		GameHost.Boot();

		// No quest 99 exists, so nothing is removed or paid.
		CompleteAchievementResponse r = GameHost.Call<CompleteAchievementResponse>(cb => Managers.Achievement.CompleteAchievement(99, cb));

		Assert.False(r.Response.Result);
		Assert.Equal(4, Managers.Achievement.GetAllAchievements().Count);
		Assert.Equal(5000, Managers.Player.SoftCurrency);
	}

	[Fact]
	public void Achievements_UnseenNewAndProgressBadgesFollowWhatThePlayerSaw()
	{
		GameHost.Boot();
		AchievementManager quests = Managers.Achievement;
		// All four quests start unseen and new.
		Assert.Equal(4, quests.UnseenAchievementCount());
		Assert.True(quests.IsNewAchievement(2));
		Assert.False(quests.IsUnseenProgress(2));

		quests.MarkSeenAchievement(2);
		// Seen and new are separate flags, each cleared by its own call.
		quests.MarkOldAchievement(2);
		Assert.False(quests.IsUnseenAchievement(2));
		Assert.False(quests.IsNewAchievement(2));
		Assert.True(quests.IsUnseenAchievement(3));
		Assert.Equal(3, quests.UnseenAchievementCount());
		Assert.Equal(0, quests.UnseenProgressCount());

		// the quests popup closes: everything seen, progress checkpointed; then a reply raises quest 2's progress
		quests.MarkSeenAllAchievements();
		quests.SetProgressCheckpointForAllAchievements();
		// Sent as if from the server: quest 2 rises to 2, past the checkpoint of 1, while quest 3
		// stays at 0.
		AbstractManagers.DispatchAPIResponse(new JSONObject("{\"user_achievements\": [{\"id\": 2, \"progress\": 2, \"max_progress\": 3}, {\"id\": 3, \"progress\": 0, \"max_progress\": 1}]}"));
		Assert.Equal(0, quests.UnseenAchievementCount());
		Assert.True(quests.IsUnseenProgress(2));
		Assert.Equal(1, quests.UnseenProgressCount());
		Assert.Equal(1, quests.GetPreviousProgressForAchievement(2));

		// A new checkpoint takes the current progress as seen.
		quests.SetProgressCheckpointForAllAchievements();
		Assert.Equal(0, quests.UnseenProgressCount());
	}

	[Fact]
	public void RecordCalls_ReportProgressAndScoresOnlyWhenSignedIn()
	{
		GameHost.Boot();
		// Reports wraps the current platform so each call still reaches it.
		Reports reports = new Reports(Social.Active);
		Social.Active = reports;
		Managers.Achievement.recordChapterComplete(Managers.Mission.CompleteCampaignCount);
		Managers.Achievement.recordPvpLeaderboard(Managers.Player.ArenaWins);
		// Before sign-in, recording sends nothing at all.
		Assert.Empty(reports.Sent);

		reports.SignedIn = true;
		Managers.Achievement.recordChapterComplete(3);
		Managers.Achievement.recordCardUpgrade(4);
		Managers.Achievement.recordPvpLeaderboard(7);
		// The earlier calls give eight progress values and the leaderboard call gives the score 7,
		// compared in order after rounding to three places.
		Assert.Equal(new[] { 300.0, 60, 30, 20, 15, 12, 100, 80, 7 }, reports.Sent.Select(s => Math.Round(s.Value, 3)));
		// All nine reports go under distinct keys.
		Assert.Equal(9, reports.Sent.Select(s => s.Key).Distinct().Count());
	}

	[Fact]
	public void QuestsPopup_OpensAgainAfterClosingWithItsOwnRows()
	{
		GameHost.Boot();
		// The popup is loaded from this path. Its quest and sub-quest rows share one prefab whose
		// reward icons are sprites with a Text child.
		Resources.Provide("Prefabs/Popups/QuestsPopup", Prefab<QuestsPopup>(p =>
		{
			p.QuestsScroller = Part<tk2dUIScrollableArea>(p, "Scroller");
			p.QuestsScroller.contentContainer = Part<Transform>(p.QuestsScroller, "Content").gameObject;
			p.QuestsContainer = Part<tk2dUILayoutContainerSizer>(p.QuestsScroller.contentContainer.transform, "Quests");
			p.QuestPrefab = p.SubQuestPrefab = Prefab<QuestView>(v =>
			{
				v.gameObject.AddComponent<tk2dUILayout>();
				v.XPPrefab = v.PackPrefab = v.SoftCurrencyPrefab = v.InkPrefab = v.CardPrefab = Prefab<tk2dSprite>(s => Part<TextMeshPro>(s, "Text"));
				Fill(v);
			});
		}));
		// The popup is opened twice, and the second instance must again list exactly quests 1 to
		// 4.
		for (int i = 0; i < 2; i++)
		{
			Managers.Achievement.ShowQuestsPopup();
			QuestsPopup popup = UnityEngine.Object.FindObjectOfType<QuestsPopup>();
			GameHost.RunUntil(() => popup.State == Popup.TState.Visible, "quests not shown");
			Assert.Equal(new[] { 1, 2, 3, 4 }, popup.QuestsContainer.layoutItems.Select(r => r.gameObj.GetComponent<QuestView>().questID));
			popup.Hide();
			// A destroyed popup compares false under Unity's object equality, which ends the wait.
			GameHost.RunUntil(() => !popup, "quests not closed");
		}
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	// The sign-in stand-in with a switch to sign in, keeping what it was sent.
	class Reports : ISocialPlatform, ILocalUser
	{
		readonly ISocialPlatform _platform;
		public bool SignedIn;
		public readonly List<KeyValuePair<string, double>> Sent = new List<KeyValuePair<string, double>>();
		public Reports(ISocialPlatform platform) { _platform = platform; }
		/// <summary>
		/// The platform is its own local user, so authenticated reads the switch.
		/// </summary>
		public ILocalUser localUser { get { return this; } }
		/// <summary>
		/// Each report is recorded first, then handed to the wrapped platform.
		/// </summary>
		public void ReportProgress(string id, double progress, Action<bool> cb) { Sent.Add(new KeyValuePair<string, double>(id, progress)); _platform.ReportProgress(id, progress, cb); }
		public void ReportScore(long score, string board, Action<bool> cb) { Sent.Add(new KeyValuePair<string, double>(board, score)); _platform.ReportScore(score, board, cb); }
		public void ShowAchievementsUI() { }
		public void Authenticate(Action<bool> cb) { _platform.localUser.Authenticate(cb); }
		/// <summary>
		/// Signed in when the switch is set or the wrapped platform's user is authenticated.
		/// </summary>
		public bool authenticated { get { return SignedIn || _platform.localUser.authenticated; } }
		public string id { get { return _platform.localUser.id; } }
		public string userName { get { return _platform.localUser.userName; } }
	}
}

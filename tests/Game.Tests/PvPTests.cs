/*
 * Tests the arena manager and the arena screen against the test server. It covers fetching and
 * refreshing an opponent, starting a battle, cached global and local rankings, the rank and tier
 * rules, the opponent popup and the shop suggestion. OpenArena builds the screen's controller
 * during navigation by hooking SceneManager.sceneLoaded, so the popup tests act on a real screen
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestPrefabs;

public class PvPTests
{
	[Fact]
	public void GetArenaOpponent_SendsGetHuntingTargetsAndSetsTheOpponentAndStanding()
	{
		GameHost.Boot();
		GameHost.Call<GetArenaOpponentResponse>(cb => Managers.Arena.GetArenaOpponent(cb));
		// The opponent request goes out under the message name getHuntingTargets.
		Assert.Equal(1, GameHost.Sent("getHuntingTargets"));
		Assert.Equal(2001, Managers.Arena.PVPOpponent.UserID);
		// The reply also sets the player's standing: level 2, whose level data caps at 300 points.
		Assert.Equal(2, Managers.Arena.PlayerPvPData.Level);
		Assert.Equal(300, Managers.Arena.PlayerPvPLevelData.MaxPoints);
	}

	[Fact]
	public void RefreshArenaOpponent_SendsRefreshHuntingTargetsAndReplacesTheOpponent()
	{
		GameHost.Boot();
		var r = GameHost.Call<RefreshArenaOpponentResponse>(cb => Managers.Arena.RefreshArenaOpponent(cb));
		Assert.Equal(1, GameHost.Sent("refreshHuntingTargets"));
		// The refresh reply names the new opponent, 2002, and the manager switches to it.
		Assert.Equal(2002, r.OpponentID);
		Assert.Equal(2002, Managers.Arena.PVPOpponent.UserID);
	}

	[Fact]
	public void StartArenaBattle_SendsStartHuntingBattleAndItsBattleReachesCombatManager()
	{
		GameHost.Boot();
		GameHost.Call<GetArenaOpponentResponse>(cb => Managers.Arena.GetArenaOpponent(cb));
		// The opponent is fetched first so the battle has a target.
		Assert.True(GameHost.Call<StartArenaBattleResponse>(cb => Managers.Arena.StartArenaBattle(cb)).Response.Result);
		Assert.Equal("2001", GameHost.Server.LastForm("startHuntingBattle")["target_user_id"]);
		// The battle from the startHuntingBattle reply is handed on to the combat manager.
		ServiceCombatData battle = Managers.Combat.CombatData;
		Assert.Equal(5002, battle.BattleID);
		Assert.True(battle.IsPVP);
		Assert.True(battle.IsArenaBattle);
		Assert.Equal("Rival Rita", battle.EnemyName);
	}

	[Fact]
	public void Rankings_GlobalAndLocalSendGetRankingsAndAreReusedUntilTheirUpdateTime()
	{
		GameHost.Boot();
		var global = GameHost.Call<GetRankingsResponse>(cb => Managers.Arena.GetGlobalRankings(cb));
		Assert.Equal("pvpGlobal", GameHost.Server.LastForm("getRankings")["ranking_id"]);
		Assert.Equal(3, global.Rankings.Count);
		// The second call returns the same response object, and the count stays at one request.
		Assert.Same(global, GameHost.Call<GetRankingsResponse>(cb => Managers.Arena.GetGlobalRankings(cb)));
		Assert.Equal(1, GameHost.Sent("getRankings"));
		var local = GameHost.Call<GetRankingsResponse>(cb => Managers.Arena.GetLocalRankings(cb));
		Assert.Equal("pvpLocal", GameHost.Server.LastForm("getRankings")["ranking_id"]);
		// Local rankings are cached apart from global ones, and each costs one request.
		Assert.NotSame(global, local);
		Assert.Same(local, GameHost.Call<GetRankingsResponse>(cb => Managers.Arena.GetLocalRankings(cb)));
		Assert.Equal(2, GameHost.Sent("getRankings"));
	}

	[Fact]
	public void RankRules_RankDataTierAndPointsFollowTheCumulativeRankTable()
	{
		GameHost.Boot();
		ArenaManager arena = Managers.Arena;
		Assert.Equal(1, arena.GetRankData(0).Id);
		// GetRankData and GetTierForPoints take different inputs: 9 already gives id 4 here, while
		// tier 4 is reached only at 999 points.
		Assert.Equal(4, arena.GetRankData(9).Id);
		Assert.Equal(1, arena.GetTierForPoints(0));
		Assert.Equal(1, arena.GetTierForPoints(99));
		// The tier changes at exactly 100: 99 is tier 1 and 100 is tier 2.
		Assert.Equal(2, arena.GetTierForPoints(100));
		Assert.Equal(4, arena.GetTierForPoints(999));
		Assert.Equal(200, arena.GetPoints(2, 0.5f));
		Assert.Equal(100, arena.GetPoints(1, 1f));
		Assert.Equal(320, arena.GetPoints(3, 20));
	}

	[Fact]
	public void ArenaFirstVisit_BuildsTheFightPopupWithTheInitOpponentAndFightAttacksIt()
	{
		GameHost.Boot();
		PvPSceneController screen = OpenArena();
		screen.ShowFightPopup();
		PvPOpponentPopup popup = UnityEngine.Object.FindObjectOfType<PvPOpponentPopup>();
		// "Rival Rita" is cut to its first eight characters plus "..." to fit the popup.
		Assert.Equal("Rival Ri...", popup.OpponentNameText.text);
		popup.OnFight();
		// Fighting attacks the opponent init gave, 2001.
		GameHost.RunUntil(() => GameHost.Sent("startHuntingBattle") == 1, "no battle");
		Assert.Equal("2001", GameHost.Server.LastForm("startHuntingBattle")["target_user_id"]);
	}

	[Fact]
	public void ArenaOpponentPopup_FollowsANewOpponentFromAReplyAndFightAttacksIt()
	{
		GameHost.Boot();
		PvPSceneController screen = OpenArena();
		screen.ShowFightPopup();
		PvPOpponentPopup popup = UnityEngine.Object.FindObjectOfType<PvPOpponentPopup>();
		GameHost.Call<RefreshArenaOpponentResponse>(cb => Managers.Arena.RefreshArenaOpponent(cb));
		// The open popup takes the new name from the refresh reply without being reopened.
		Assert.Equal("Rival Rex", popup.OpponentNameText.text);
		popup.OnFight();
		GameHost.RunUntil(() => GameHost.Sent("startHuntingBattle") == 1, "no battle");
		Assert.Equal("2002", GameHost.Server.LastForm("startHuntingBattle")["target_user_id"]);
	}

	[Fact]
	public void ArenaOpponentPopup_RefreshWithTooFewCoinsSendsNothingAndStaysTouchable()
	{
		GameHost.Boot();
		OpenArena().ShowFightPopup();
		PvPOpponentPopup popup = UnityEngine.Object.FindObjectOfType<PvPOpponentPopup>();
		// Waits until the popup accepts touches, so the final check shows the refused refresh did
		// not leave it locked.
		GameHost.RunUntil(() => popup.IsTouchEnabled, "the popup is not shown");
		// One coin more than the player holds makes the refresh unaffordable.
		Managers.Arena.PVPOpponent.RefreshCost = Managers.Player.SoftCurrency + 1;
		popup.OnRefresh();
		GameHost.Run(10);
		Assert.Equal(0, GameHost.Sent("refreshHuntingTargets"));
		Assert.True(popup.IsTouchEnabled);
	}

	[Fact]
	public void ArenaShopPrompt_ShowsTheSuggestionPopup()
	{
		GameHost.Boot();
		// The suggestion popup is loaded from this resource path, so the test supplies a filled
		// prefab there.
		Resources.Provide("Prefabs/Popups/PostBattleSuggestionPopup", Prefab<PostBattleSuggestionPopup>(Fill));
		// The POPUP_PROMPT screen parameter set to SHOP_PROMPT makes the arena screen bring up the
		// suggestion.
		OpenArena(new Dictionary<string, string> { { "POPUP_PROMPT", "SHOP_PROMPT" } });
		GameHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<PostBattleSuggestionPopup>()?.IsVisible == true, "no shop suggestion");
	}

	// The PvPScreen scene's object as the engine creates it on load: inspector references set, popup prefabs with their parts, no art.
	static PvPSceneController OpenArena(Dictionary<string, string> screenParams = null)
	{
		PvPSceneController screen = null;
		Action<Scene, LoadSceneMode> load = (s, m) =>
		{
			// Other scenes loaded during the navigation are ignored.
			if (s.name != "PvPScreen") return;
			var root = new GameObject("PvPSceneController");
			// The root stays inactive while its fields are set, so Unity runs the controller's
			// Awake and OnEnable only once its references are in place.
			root.SetActive(false);
			screen = root.AddComponent<PvPSceneController>();
			screen.FightPopupPrefab = Prefab<PvPOpponentPopup>(Fill);
			screen.LeaderboardPopupPrefab = Prefab<PvPLeaderboardPopup>(p => { p.LeaderboardEntryPrefab = Prefab<tk2dUILayout>(l => Fill(l.gameObject.AddComponent<LeaderboardEntryView>())); p.PVPRewardPrefab = Prefab<tk2dUILayout>(l => Fill(l.gameObject.AddComponent<LeaderIsland>())); Fill(p); });
			Fill(screen);
			root.SetActive(true);
		};
		SceneManager.sceneLoaded += load;
		try
		{
			Managers.Screen.NavigateTo(TScreen.PvP, screenParams);
			// Waits for both the screen change and the handler, since either can come first.
			GameHost.RunUntil(() => Managers.Screen.CurrentScreen == TScreen.PvP && screen != null, "no arena screen");
		}
		finally { SceneManager.sceneLoaded -= load; }
		return screen;
	}
}

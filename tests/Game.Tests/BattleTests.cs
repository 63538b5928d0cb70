/*
 * Drives battles of mission 3 against the test server and checks both the requests sent and the
 * combat state rebuilt from the replies. Each test boots GameHost and starts the mission through
 * StartMission3, then makes Managers.Combat calls through GameHost.Call and reads the recorded
 * form with GameHost.Server.LastForm. The turn-loop test goes through the screens instead: a
 * sceneLoaded handler builds the CombatScreen objects by hand, PlayWhenAsked selects and plays
 * cards on the BoardView, and the test follows the victory and reward popups back to the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestPrefabs;

public class BattleTests
{
	[Fact]
	public void PlayCard_SendsHostBattleAndCardAndTheNewTurnsReachTheCombatData()
	{
		var data = StartMission3();
		var updated = new List<ServiceCombatData>();
		// The listener is registered through a static call, so it is removed in finally and cannot
		// collect updates in later tests even when the play fails.
		_MessengerCallbacks.Callback<ServiceCombatData> listener = d => updated.Add(d);
		Messenger<ServiceCombatData>.AddListener("COMBAT_UPDATED", listener);
		try { Assert.True(GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(0, 3, cb)).Response.Result); }
		finally { Messenger<ServiceCombatData>.RemoveListener("COMBAT_UPDATED", listener); }
		var form = GameHost.Server.LastForm("playCard");
		Assert.Equal(Managers.Authentication.UserID, form["host_id"]);
		Assert.Equal("5001", form["battle_id"]);
		Assert.Equal("3", form["card_uid"]);
		// A single card leaves card_uid2 out of the form; the combo test shows it set.
		Assert.False(form.ContainsKey("card_uid2"));
		// The update event carries the new CombatData object, which replaces the one the mission
		// start gave rather than changing it.
		Assert.Same(Managers.Combat.CombatData, updated.Single());
		Assert.NotSame(data, Managers.Combat.CombatData);
		Assert.Equal(3, Managers.Combat.CombatData.Turns[0].Plays.Single().CardUID);
	}

	[Fact]
	public void Combo_GetComboResultMatchesEitherOrderAndPlayingItSendsBothCards()
	{
		StartMission3();
		// Combo lookup ignores order: (2, 1) and (1, 2) give the same combo object, while 1 with 3
		// gives none.
		ServiceComboCardData combo = Managers.Combat.GetComboResult(2, 1);
		Assert.Same(combo, Managers.Combat.GetComboResult(1, 2));
		Assert.Same(combo, Managers.Combat.GetBestComboResultForCard(2));
		Assert.Null(Managers.Combat.GetComboResult(1, 3));
		Assert.True(GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(1, 2, cb)).Response.Result);
		var form = GameHost.Server.LastForm("playCard");
		Assert.Equal("1", form["card_uid"]);
		Assert.Equal("2", form["card_uid2"]);
		var play = Managers.Combat.CombatData.Turns[0].Plays.Single();
		// The single play is recorded under a uid whose combat card has the combo's card id.
		Assert.Equal(combo.CardID, Managers.Combat.GetCombatCardData(play.CardUID).CardID);
	}

	[Fact]
	public void SkipPlayCard_SendsPlayCardWithSkipAndNoCard()
	{
		StartMission3();
		Assert.True(GameHost.Call<PlayCardResponse>(cb => Managers.Combat.SkipPlayCard(cb)).Response.Result);
		var form = GameHost.Server.LastForm("playCard");
		// The flag travels as the text of a bool, so the form holds "True".
		Assert.Equal("True", form["skip"]);
		Assert.Equal("5001", form["battle_id"]);
		Assert.False(form.ContainsKey("card_uid"));
		Assert.False(Managers.Combat.CombatData.Turns[0].HasPlays);
	}

	[Fact]
	public void ForfeitBattle_SendsForfeitBattleAndTheBattleEndsLost()
	{
		StartMission3();
		var r = GameHost.Call<PlayCardResponse>(cb => Managers.Combat.ForfeitBattle(cb));
		Assert.Equal(1, GameHost.Sent("forfeitBattle"));
		Assert.True(r.BattleData.IsLoser);
		Assert.True(Managers.Combat.CombatData.HasOutcome);
		Assert.False(Managers.Combat.CombatData.IsWinner);
		Assert.True(Managers.Combat.CombatData.Turns.Last().OutcomeLoss);
	}

	[Fact]
	public void BattleEnd_AWonBattlePaysTheRewardsAndUnlocksTheNextMission()
	{
		StartMission3();
		int money = Managers.Player.SoftCurrency;
		Assert.Null(Managers.Mission.UnlockedMissionData(4));
		// Two plays end this battle: card 1 on the first turn, then card 4, which the turn-order
		// test shows drawn on turn 3.
		GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(1, 0, cb));
		var r = GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(4, 0, cb));
		Assert.True(r.BattleData.IsWinner);
		ServiceRewardData reward = Managers.Combat.CombatData.Rewards.Single();
		Assert.Equal(money + reward.SoftCurrency, Managers.Player.SoftCurrency);
		Assert.Equal(new[] { 7 }, reward.Cards);
		// The reward card 7 arrives in the inventory as unit 11.
		Assert.Equal(7, Managers.Deck.GetCard(11).CardID);
		Assert.Equal(4, Managers.Mission.UnlockedMissionID);
		Assert.Equal(1, Managers.Mission.UnlockedMissionData(4).CampaignID);
		// Winning also raises mission 3's mastery, seen as level 2 in its unlocked data.
		Assert.Equal(3, Managers.Mission.IncreasedMissionMastery);
		Assert.Equal(2, Managers.Mission.UnlockedMissionData(3).Level);
	}

	[Fact]
	public void TurnOrder_TurnsFollowTheirKeysTheAttackerHasTheOddOnesAndTheOutcomeLandsOnTheLast()
	{
		ServiceCombatData start = StartMission3();
		// Start data: the host attacks, turns are keyed 0 and 1, and turn 1 draws the cards with
		// uids 1, 2 and 3.
		Assert.True(start.HostIsAttacker);
		Assert.Equal(new[] { 0, 1 }, start.Turns.Select(t => t.Turn));
		Assert.Equal(new[] { 1, 2, 3 }, start.Turns[1].Draws.Select(d => d.CardUID));
		// After card 1 the reply holds turns 1 to 3: turn 1's play comes from the attack deck,
		// turn 2's from the defend deck, and turn 3 draws card 4; no turn has an outcome yet.
		var turns = GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(1, 0, cb)).BattleData.Turns;
		Assert.Equal(new[] { 1, 2, 3 }, turns.Select(t => t.Turn));
		Assert.Contains(start.AttackDeck, c => c.CardUID == turns[0].Plays.Single().CardUID);
		Assert.Contains(start.DefendDeck, c => c.CardUID == turns[1].Plays.Single().CardUID);
		Assert.Equal(new[] { 4 }, turns[2].Draws.Select(d => d.CardUID));
		Assert.False(turns.Any(t => t.HasOutcome));
		// Playing card 4 ends the battle with a reply holding only turn 3, which carries the win.
		var end = GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(4, 0, cb)).BattleData.Turns;
		Assert.Equal(3, end.Single().Turn);
		Assert.True(end.Single().OutcomeWin);
	}

	[Fact]
	public void PlayCard_InABattleThatDoesNotExistGivesResultFalseAndKeepsTheCombatData()
	{
		var data = StartMission3();
		// Changing the id on the current data makes the next playCard name a battle the server
		// does not know; the request still goes out with 9999, but the reply has Result false and
		// no battle data, and the old object and its turns stay as they were.
		data.BattleID = 9999;
		var r = GameHost.Call<PlayCardResponse>(cb => Managers.Combat.PlayCard(1, 0, cb));
		Assert.False(r.Response.Result);
		Assert.Null(r.BattleData);
		Assert.Equal("9999", GameHost.Server.LastForm("playCard")["battle_id"]);
		Assert.Same(data, Managers.Combat.CombatData);
		Assert.Equal(new[] { 0, 1 }, data.Turns.Select(t => t.Turn));
	}

	[Fact]
	public void TurnLoop_RunsTheTurnsOfAPlayedBattleThroughVictoryAndRewardsToTheMap()
	{
		StartMission3();
		ProvideRewardPopup();
		BoardSceneController board = null;
		// LoadCombatScreen builds the screen's objects when the CombatScreen scene loads;
		// sceneLoaded is a static event, so the handler is removed in finally.
		Action<Scene, LoadSceneMode> load = (s, m) => { if (s.name == "CombatScreen") board = LoadCombatScreen(); };
		SceneManager.sceneLoaded += load;
		try
		{
			Managers.Screen.NavigateTo(TScreen.Combat);
			GameHost.RunUntil(() => board != null, "no combat screen");
			BoardView view = board.board.GetComponent<BoardView>();
			// Cards 1 and 2 are selected together and sent as one combo play, seen in card_uid2.
			PlayWhenAsked(board, view, 1, 2);
			Assert.Equal("2", GameHost.Server.LastForm("playCard")["card_uid2"]);
			PlayWhenAsked(board, view, 4);
			// The end of the game is detected by touch being turned off.
			GameHost.RunUntil(() => !Managers.Screen.TouchEnabled, "no end of game");
			Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
			GameHost.RunUntil(() => board.VictoryPopup.IsVisible, "no victory");
			Assert.Equal(2, GameHost.Sent("playCard"));
			// The victory popup closes itself; the rewards follow, and continuing goes on to the map.
			RewardPopup reward = null;
			// The popup is looked up afresh on each check until one exists, takes touches and
			// shows its continue container.
			GameHost.RunUntil(() => (reward = UnityEngine.Object.FindObjectOfType<RewardPopup>()) && reward.IsTouchEnabled && reward.ContinueContainer.activeSelf, "no rewards");
			Assert.Equal(5, reward.ScrollArea.contentContainer.transform.childCount); // XP, coins, salvage, leader XP, card 7
			reward.OnContinue();
			GameHost.RunUntil(() => Managers.Screen.CurrentScreen == TScreen.Map, "no map after the rewards");
			Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
		}
		finally { SceneManager.sceneLoaded -= load; }
	}

	// The player picks cards from the hand, plays them and skips the animations.
	static void PlayWhenAsked(BoardSceneController board, BoardView view, params int[] cardUIDs)
	{
		// Waits until the board expects the player's move and the hand accepts input.
		GameHost.RunUntil(() => board.IsWaitingForPlayer && view.HandEnabled, "no turn for the player");
		// The count is taken first so the final wait sees this turn's request and not an earlier
		// one.
		int sent = GameHost.Sent("playCard");
		foreach (int uid in cardUIDs)
		{
			view.StartCoroutine(view.SelectCard(uid));
			// Each selection runs as a coroutine; GameHost.Run(30) lets it proceed before the next
			// card is selected.
			GameHost.Run(30);
		}
		view.PlayCard();
		board.skipTurn();
		GameHost.RunUntil(() => GameHost.Sent("playCard") > sent, "no card played");
	}

	static ServiceCombatData StartMission3()
	{
		// Boots the host, starts mission 3 and returns the combat data the start produced, for
		// comparison after later calls.
		GameHost.Boot();
		Assert.True(GameHost.Call<StartMissionResponse>(cb => Managers.Mission.StartMission(3, cb)).Response.Result);
		return Managers.Combat.CombatData;
	}


	// The CombatScreen scene's objects as the engine creates them: every inspector reference set, no art.
	static BoardSceneController LoadCombatScreen()
	{
		var root = new GameObject("BoardSceneController");
		// The root stays inactive while parts are added, so its components do not start before
		// every reference is set; SetActive(true) at the end starts them.
		root.SetActive(false);
		var c = root.AddComponent<BoardSceneController>();
		c.board = Part(root.transform, "board", typeof(BoardView));
		Fill(c);
		var view = c.board.GetComponent<BoardView>();
		// The views find these children by path: three skill slots per side, each with a sprite
		// image and a modifier, two background effect icons, an overlay and a frame under each
		// button's up state.
		foreach (var panel in new[] { view.PlayerSkillsPanel, view.OpponentSkillsPanel })
			for (int i = 1; i <= 3; i++) { Child(panel, "Skill" + i + "/Image", typeof(tk2dSprite)); Child(panel, "Skill" + i + "/Modifier"); }
		Child(view.BGEffectContainer.transform, "BGEffect1/Icon1", typeof(tk2dSprite));
		Child(view.BGEffectContainer.transform, "BGEffect2/Icon2", typeof(tk2dSprite));
		Child(view.Background, "Overlay", typeof(tk2dSlicedSprite));
		Child(view.SkipButton.upStateGO.transform, "Frame", typeof(tk2dSlicedSprite));
		Child(view.SpeedButton.upStateGO.transform, "Frame", typeof(tk2dSlicedSprite));
		root.SetActive(true);
		return c;
	}

	/// <summary>
	/// Walks the slash-separated path from t, reusing a child of that name if present and creating
	/// it if not, and puts the component only on the last one; so "Skill1/Image" and then
	/// "Skill1/Modifier" share one Skill1.
	/// </summary>
	static void Child(Transform t, string path, Type type = null)
	{
		foreach (string n in path.Split('/'))
		{
			Transform next = t.Find(n);
			if (next == null) { next = new GameObject(n).transform; next.SetParent(t); }
			t = next;
		}
		if (type != null) t.gameObject.AddComponent(type);
	}
}

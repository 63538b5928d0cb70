/*
 * Each test boots the game, then checks mission flow from the manager's calls down to the map
 * screen. The flow covers starting a battle, how the lock checks read mission progress, and how an
 * unknown mission is treated. Scenes are not built by the engine here, so the map test subscribes
 * to sceneLoaded and builds the MapScreen objects itself with LoadMapScreen. Handlers are removed
 * in finally blocks, so later tests that boot again do not rebuild the map or collect stray
 * broadcasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestPrefabs;

public class MissionTests
{
	[Fact]
	public void StartMission_SendsStartMissionAndItsBattleReachesCombatManager()
	{
		GameHost.Boot();
		var started = new List<ServiceCombatData>();
		_MessengerCallbacks.Callback<ServiceCombatData> listener = d => started.Add(d);
		Messenger<ServiceCombatData>.AddListener("COMBAT_STARTED", listener);
		// Call runs the frame loop until the callback fires, and the listener is removed even if
		// the start fails.
		try { Assert.True(GameHost.Call<StartMissionResponse>(cb => Managers.Mission.StartMission(3, cb)).Response.Result); }
		finally { Messenger<ServiceCombatData>.RemoveListener("COMBAT_STARTED", listener); }
		Assert.Equal("3", GameHost.Server.LastForm("startMission")["mission_id"]);
		ServiceCombatData battle = Managers.Combat.CombatData;
		// Single confirms that COMBAT_STARTED fired once, carrying the same object the combat
		// manager stores.
		Assert.Same(battle, started.Single());
		Assert.Equal(3, battle.MissionID);
		Assert.Equal(5001, battle.BattleID);
		Assert.Equal(Managers.Authentication.UserID, battle.HostID.ToString());
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, battle.AttackDeck.Select(c => c.CardUID));
		Assert.Equal(new[] { 101, 102, 103 }, battle.DefendDeck.Select(c => c.CardUID));
		// Card uid 101 in the defending deck resolves to card id 7 through the combat manager's
		// lookup.
		Assert.Equal(7, Managers.Combat.GetCombatCardData(101).CardID);
		Assert.Equal(3, Managers.Mission.LastMissionID);
	}

	[Fact]
	public void MapLocks_AnswerFromTheProgressAndAnUnknownMissionIsLockedAndDoesNotStart()
	{
		GameHost.Boot();
		MissionManager missions = Managers.Mission;
		Assert.False(missions.IsCampaignLocked(1));
		Assert.True(missions.IsCampaignLocked(2));
		Assert.Equal(1, missions.UnlockedMissionData(3).Level);
		Assert.Null(missions.UnlockedMissionData(4));
		// With no mission completed beyond these, the unlocked mission id stays at 0.
		Assert.Equal(0, missions.UnlockedMissionID);

		Assert.Null(missions.GetMission(99));
		Assert.Null(missions.UnlockedMissionData(99));
		Assert.True(missions.IsCampaignLocked(99));
		Assert.Empty(missions.CampaignMissions(99));
		// The start below is expected to fail, so a message popup prefab with its text component
		// is installed first.
		GiveMessagePopup();
		var r = GameHost.Call<StartMissionResponse>(cb => missions.StartMission(99, cb));
		Assert.False(r.Response.Result);
		// The failed start leaves the combat manager with no battle.
		Assert.Null(Managers.Combat.CombatData);
	}

	[Fact]
	public void Map_OpensWithTheMissionsMasteryAndTheBossPopupsStartSendsTheTappedMission()
	{
		GameHost.Boot();
		MapSceneController map = null;
		bool ready = false;
		Callback onReady = () => ready = true;
		Action<Scene, LoadSceneMode> load = (s, m) => { if (s.name == "MapScreen") map = LoadMapScreen(); };
		SceneManager.sceneLoaded += load;
		Messenger.AddListener("SCENE_READY", onReady);
		try
		{
			Managers.Screen.NavigateTo(TScreen.Map);
			GameHost.RunUntil(() => ready, "the map was not ready");
			MapNodeView[] nodes = map.Scroller.CurrentCampaignView.Nodes;
			// Of the first three nodes, the first two have mastery 1 and the third has none.
			Assert.Equal(new[] { 1, 1, 0 }, nodes.Take(3).Select(n => n.Mastery));
			// Tapping the second node opens the boss popup for mission 2, as the startMission form
			// checks below.
			nodes[1].OnAction();
			GameHost.RunUntil(() => map.BossSelectPopup.State == Popup.TState.Visible, "no boss popup");
			// Checks that opening the popup logged no exceptions, which would otherwise go
			// unnoticed.
			Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
			map.BossSelectPopup.OnStartBattle();
			GameHost.RunUntil(() => GameHost.Sent("startMission") == 1, "no startMission");
			Assert.Equal("2", GameHost.Server.LastForm("startMission")["mission_id"]);
		}
		finally { SceneManager.sceneLoaded -= load; Messenger.RemoveListener("SCENE_READY", onReady); }
	}

	[Fact]
	public void MapNode_FadesBackInAfterAFadeOutLeftItInactive()
	{
		GameHost.Boot();
		var o = new GameObject("MapNodeView");
		o.SetActive(false);
		MapNodeView node = o.AddComponent<MapNodeView>();
		Fill(node);
		// Fill sets the references while the object is inactive, so the component's setup runs
		// with them in place once it is activated.
		o.SetActive(true);
		node.FadeOutTween().play();
		GameHost.RunUntil(() => !o.activeSelf, "the node did not fade out");
		node.FadeInTween().play();
		GameHost.RunUntil(() => o.activeSelf, "the node did not fade back in");
		// The extra frames let any late tween update land before the final state is checked.
		GameHost.Run(5);
		Assert.False(node.IsHidden);
		Assert.Equal(Color.white, node.Portrait.color);
	}

	// The MapScreen scene's objects as the engine creates them: every inspector reference set, no art.
	static MapSceneController LoadMapScreen()
	{
		var root = new GameObject("MapSceneController");
		root.SetActive(false);
		var c = root.AddComponent<MapSceneController>();
		Fill(c);
		c.Scroller.CampaignViews = c.Scroller.CampaignViews.Take(3).ToArray(); // three campaign views of five nodes
		foreach (MapCampaignView v in c.Scroller.CampaignViews) v.Nodes = v.Nodes.Take(5).ToArray();
		// The reward prefab needs a layout and a card sprite part before Fill sets its remaining
		// references.
		c.BossSelectPopup.Rewards.MissionRewardPrefab = Prefab<MissionReward>(r =>
		{
			r.gameObject.AddComponent<tk2dUILayout>();
			r.CardSprite = Part(r.transform, "CardSprite", typeof(CardViewFull), typeof(tk2dUIItem)).GetComponent<CardViewFull>();
			Fill(r);
		});
		root.SetActive(true);
		return c;
	}

	static void GiveMessagePopup()
	{
		var o = new GameObject("MessagePopup");
		o.SetActive(false);
		o.AddComponent<MessagePopup>().Message = o.AddComponent<TextMeshPro>();
		Managers.Popup.MessagePopupPrefab = o;
	}
}

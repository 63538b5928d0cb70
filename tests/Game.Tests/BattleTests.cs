using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using System.Reflection;
using DorvaDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
	[Fact]
	public void Probe()
	{
		GameHost.Boot();
		GameHost.Call<StartMissionResponse>(cb => Managers.Mission.StartMission(3, cb));
		BoardSceneController board = null;
		Action<Scene, LoadSceneMode> load = (s, m) => { if (s.name == "CombatScreen") board = LoadCombatScreen(); };
		SceneManager.sceneLoaded += load;
		try
		{
			Managers.Screen.NavigateTo(TScreen.Combat);
			GameHost.RunUntil(() => board != null, "no combat screen");
			var view = board.board.GetComponent<BoardView>();
			GameHost.RunUntil(() => board.IsWaitingForPlayer && view.HandEnabled, "no turn for the player");
			view.StartCoroutine(view.SelectCard(1, 0));
			GameHost.Run(30);
			var hf = typeof(BoardView).GetField("hand", BindingFlags.NonPublic | BindingFlags.Instance);
			Console.WriteLine("HAND " + string.Join(",", ((List<GameObject>)hf.GetValue(view)).Select(g => g.GetComponent<CardView>().cardUID + ":" + g.GetComponent<CardView>().banner)) + " combo=" + view.ComboUI.activeSelf + " c1=" + typeof(BoardView).GetField("card1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view));
			view.PlayCard();
			board.skipTurn();
			GameHost.Run(5);
			Console.WriteLine("PROBE1 " + string.Join(",", GameHost.Server.Requests.Skip(GameHost.Server.Requests.Count - 3)) + " " + string.Join(",", GameHost.Server.LastForm("playCard") ?? new Dictionary<string,string>()));
			GameHost.RunUntil(() => board.IsWaitingForPlayer && view.HandEnabled, "no second turn for the player");
			view.StartCoroutine(view.SelectCard(4, 0));
			GameHost.Run(30);
			view.PlayCard();
			board.skipTurn();
			GameHost.Run(1500);
		}
		finally { SceneManager.sceneLoaded -= load; }
		var f = typeof(BoardSceneController).GetField("_currentPhase", BindingFlags.NonPublic | BindingFlags.Instance);
		var t = typeof(BoardSceneController).GetField("_currentTurn", BindingFlags.NonPublic | BindingFlags.Instance);
		Console.WriteLine("PROBE phase=" + f.GetValue(board) + " turn=" + t.GetValue(board) + " exc=" + UnityEngine.Debug.ExceptionCount);
	}

	// The CombatScreen scene's objects as the engine would create them: the references the scripts use, with no art.
	static BoardSceneController LoadCombatScreen()
	{
		var root = new GameObject("BoardSceneController");
		root.SetActive(false);
		var c = root.AddComponent<BoardSceneController>();
		c.board = Part(root.transform, "board", typeof(BoardView));
		Fill(c);
		var view = c.board.GetComponent<BoardView>();
		foreach (var panel in new[] { view.PlayerSkillsPanel, view.OpponentSkillsPanel })
			for (int i = 1; i <= 3; i++) { Child(panel, "Skill" + i + "/Image", typeof(tk2dSprite)); Child(panel, "Skill" + i + "/Modifier"); }
		Child(view.BGEffectContainer.transform, "BGEffect1/Icon1", typeof(tk2dSprite));
		Child(view.BGEffectContainer.transform, "BGEffect2/Icon2", typeof(tk2dSprite));
		Child(view.Background, "Overlay", typeof(tk2dSlicedSprite));
		Child(view.SkipButton.upStateGO.transform, "Frame", typeof(tk2dSlicedSprite));
		Child(view.SpeedButton.upStateGO.transform, "Frame", typeof(tk2dSlicedSprite));
		var reward = Part(null, "RewardPopup", typeof(RewardPopup));
		reward.SetActive(false);
		Resources.Provide("Prefabs/Popups/RewardPopup", reward);
		root.SetActive(true);
		return c;
	}

	static readonly Dictionary<string, Type[]> Parts = new Dictionary<string, Type[]>
	{
		["CardPrefab"] = new[] { typeof(CardViewFull), typeof(tk2dUIItem), typeof(tk2dUIDragItem) },
		["ComboResultCard"] = new[] { typeof(CardViewFull), typeof(tk2dUIItem) },
		["PlayResultCard"] = new[] { typeof(CardViewFull) },
		["PlayLeftCard"] = new[] { typeof(CardViewFull) },
		["PlayRightCard"] = new[] { typeof(CardViewFull) },
		["PlayerPortrait"] = new[] { typeof(LeaderPortrait) },
		["OpponentPortrait"] = new[] { typeof(LeaderPortrait) },
		["PlayerHealth"] = new[] { typeof(tk2dUIProgressBar) },
		["OpponentHealth"] = new[] { typeof(tk2dUIProgressBar) },
		["PlayerDeckCount"] = new[] { typeof(TextMeshPro) },
		["OpponentDeckCount"] = new[] { typeof(TextMeshPro) },
		["Scroller"] = new[] { typeof(tk2dUIItem) },
		["SkipButton"] = new[] { typeof(tk2dUIItem) },
		["SpeedButton"] = new[] { typeof(tk2dUIItem) },
		["FXLandingDust"] = new[] { typeof(ParticleSystem) },
		["FXCardDeath"] = new[] { typeof(ParticleSystem) },
		["CardInfoPopupPrefab"] = new[] { typeof(CardInfoPopup) },
	};

	static GameObject Part(Transform parent, string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		Type[] more;
		foreach (var t in (Parts.TryGetValue(name, out more) ? types.Concat(more) : types).Append(typeof(BoxCollider)).Append(typeof(MeshRenderer)))
		{
			var added = go.GetComponent(t) ?? go.AddComponent(t);
			if (added is MonoBehaviour mb) Fill(mb);
		}
		return go;
	}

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

	static void Fill(MonoBehaviour c)
	{
		foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || f.GetValue(c) != null) continue;
			Func<string, object> make = n =>
			{
				var go = Part(c.transform, n, typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) ? new[] { t } : new[] { typeof(tk2dSprite) });
				return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.GetComponent(t);
			};
			if (!f.FieldType.IsArray) { f.SetValue(c, make(f.Name)); continue; }
			var a = Array.CreateInstance(t, 6);
			for (int i = 0; i < a.Length; i++) a.SetValue(make(f.Name + i), i);
			f.SetValue(c, a);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

// Prefabs and scene objects as the game ships them: inspector references set, no art.
public static class TestPrefabs
{
	// A prefab: an active object kept on an inactive shelf (kept across scene loads), so only its copies come alive.
	public static GameObject Prefab<T>(Action<T> refs) where T : Component
	{
		GameObject shelf = new GameObject("Prefabs");
		shelf.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(shelf);
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(shelf.transform);
		refs(go.GetComponent<T>() ?? go.AddComponent<T>());
		return go;
	}

	public static C Part<C>(Component parent, string name) where C : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.GetComponent<C>() ?? go.AddComponent<C>();
	}

	// Resources/Prefabs/Popups/RewardPopup with what its Init and reveal use: item prefabs with the children they are read through.
	public static void ProvideRewardPopup()
	{
		Resources.Provide("Prefabs/Popups/RewardPopup", Prefab<RewardPopup>(p =>
		{
			p.Title = Part<TextMeshPro>(p, "Title");
			p.ScrollArea = Part<tk2dUIScrollableArea>(p, "ScrollArea");
			p.ScrollArea.contentContainer = Part<Transform>(p.ScrollArea, "Content").gameObject;
			p.OpenAnimationContainer = Part<Transform>(p, "Open").gameObject;
			p.ContinueContainer = Part<Transform>(p, "Continue").gameObject;
			p.BuyContinueContainer = Part<Transform>(p, "BuyContinue").gameObject;
			p.CloseContainer = Part<Transform>(p, "Close").gameObject;
			p.OpenBoxPrefab = p.SpawnAndOpenBoxPrefab = Prefab<Transform>(t => { });
			p.ItemDropPrefab = Prefab<SkeletonAnimation>(s => s.gameObject.AddComponent<SkeletonObjectContainer>().Objects = new[] { Part<Transform>(s, "Item") });
			p.XPPrefab = Prefab<XPReward>(Fill);
			p.LeaderTokenPrefab = Prefab<LeaderTokenReward>(Fill);
			p.SoftCurrencyPrefab = p.HardCurrencyPrefab = p.InkPrefab = Prefab<Transform>(t => Part<TextMeshPro>(Part<Transform>(t, "Scale"), "Text"));
			p.CardPrefab = Prefab<Transform>(t => Fill(Part<CardViewFull>(t, "Card")));
			p.CardRarityPrefabs = new GameObject[6];
		}));
	}

	// The components the scripts look for on an inspector reference, beyond the field's own type.
	static readonly Dictionary<string, Type[]> Parts = new Dictionary<string, Type[]>
	{
		["CardPrefab"] = new[] { typeof(CardViewFull), typeof(tk2dUIItem), typeof(tk2dUIDragItem), typeof(Fader) },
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
		["CardInfoPopupPrefab"] = new[] { typeof(CardInfoPopup) },
	};

	public static GameObject Part(Transform parent, string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		Type[] more;
		foreach (var t in (Parts.TryGetValue(name, out more) ? types.Concat(more) : types).Append(typeof(BoxCollider)).Append(typeof(MeshRenderer)))
			if ((go.GetComponent(t) ?? go.AddComponent(t)) is MonoBehaviour mb) Fill(mb);
		return go;
	}

	// Sets every empty object reference (and array of them) to a new object carrying the field's type, or a sprite.
	public static void Fill(MonoBehaviour c)
	{
		foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || f.GetValue(c) != null) continue;
			Func<string, object> make = n =>
			{
				var go = Part(c.transform, n, typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Transform) ? t : typeof(tk2dSprite));
				return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.GetComponent(t);
			};
			if (!f.FieldType.IsArray) { f.SetValue(c, make(f.Name)); continue; }
			var a = Array.CreateInstance(t, 6);
			for (int i = 0; i < a.Length; i++) a.SetValue(make(f.Name + i), i);
			f.SetValue(c, a);
		}
	}
}

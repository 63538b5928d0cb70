using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

// The start: does the engine's part of loading the boot scene (its objects, their inspector values), with the
// game server stand-in on the loopback address that the AppInfo settings name. Everything after is the game's code.
public static class BootScene
{
	public const string HomeScene = "HomeScreen";
	public static GameServer Server { get; private set; }
	public static Startup Startup { get; private set; }

	public const string Scene = "BootLoader";

	// Loading the boot scene again (Startup.RestartGame, the lost-connection retry) creates its objects again.
	static BootScene()
	{
		SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == Scene) Load(); };
	}

	public static string ServerUrl
	{
		get { return JsonUtility.FromJson<Settings>(File.ReadAllText(Path.Combine(Resources.Root, "AppInfo.json"))).liveUrl; }
	}

	[Serializable] class Settings { public string liveUrl; }

	public static GameServer StartServer()
	{
		if (Server == null) Server = new GameServer(ServerUrl);
		Server.Start();
		return Server;
	}

	// Creates the boot scene's objects inactive, applies their inspector values, then activates them.
	public static Startup Load()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.SetActive(false);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<tk2dUICamera>();
		ScreenOverlay overlay = camera.AddComponent<ScreenOverlay>();
		// Scenes are not written, so this camera stands in for each loaded scene's own main camera.
		UnityEngine.Object.DontDestroyOnLoad(camera);

		GameObject popupCamera = new GameObject("V2Camera");
		popupCamera.SetActive(false);
		popupCamera.AddComponent<tk2dUICamera>();

		GameObject managers = new GameObject("Managers");
		managers.SetActive(false);
		Managers registry = managers.AddComponent<Managers>();
		managers.AddComponent<ScreenManager>().TransitionOverlay = overlay;
		PopupManager popups = managers.AddComponent<PopupManager>();
		popups.V2Camera = popupCamera.GetComponent<Camera>() ?? popupCamera.AddComponent<Camera>();
		popups.V2Container = new GameObject("V2Container");
		popups.V2Background = new GameObject("V2Background").AddComponent<tk2dTiledSprite>();
		popups.V2Blocker = new GameObject("V2Blocker");
		popups.MessagePopupPrefab = Prefab<MessagePopup>(managers).gameObject;
		popups.MessagePopupPrefab.GetComponent<MessagePopup>().Message = popups.MessagePopupPrefab.AddComponent<TextMeshPro>();
		popups.MessagePopupPrefab.GetComponent<MessagePopup>().Stackable = true;
		LoadingPopup loading = Prefab<LoadingPopup>(managers);
		loading.Message = loading.gameObject.AddComponent<TextMeshPro>();
		loading.LoadingWheel = loading.gameObject.AddComponent<tk2dSprite>();
		popups.LoadingPopupPrefab = loading.gameObject;
		TextMeshPro bundleText = new GameObject("BundleLoadingText").AddComponent<TextMeshPro>();
		GameObject bundleProgress = new GameObject("BundleProgress");
		bundleProgress.transform.SetParent(managers.transform);
		bundleText.transform.SetParent(bundleProgress.transform);
		managers.AddComponent<Synodex.AssetBundleManager>().LoadingText = bundleText;
		AudioManager audio = managers.AddComponent<AudioManager>();
		audio.musicSource = managers.AddComponent<AudioSource>();
		audio.musicSource2 = managers.AddComponent<AudioSource>();
		audio.soundfxSource = managers.AddComponent<AudioSource>();
		JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("DataManager").text, managers.AddComponent<DataManager>());

		GameObject boot = new GameObject("Startup");
		boot.SetActive(false);
		Startup = boot.AddComponent<Startup>();
		Startup.GlobalManagers = registry;
		Startup.LoadingText = new GameObject("LoadingText").AddComponent<TextMeshPro>();

		camera.SetActive(true);
		popupCamera.SetActive(true);
		managers.SetActive(true);
		boot.SetActive(true);
		return Startup;
	}

	// A prefab the scene references: an inactive object kept with the Managers object.
	static T Prefab<T>(GameObject owner) where T : Component
	{
		GameObject prefab = new GameObject(typeof(T).Name);
		prefab.SetActive(false);
		prefab.transform.SetParent(owner.transform);
		return prefab.AddComponent<T>();
	}

	public static bool AtHome { get { return SceneManager.GetActiveScene().name == HomeScene; } }

	public static bool RunUntilHome(int maxFrames = 3000)
	{
		return EngineLoop.RunUntil(() => AtHome, maxFrames);
	}
}

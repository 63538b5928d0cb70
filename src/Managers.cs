using UnityEngine;
using UnityEngine.SceneManagement;
using DorvaDex;

// The boot scene's Managers object: holds every manager as a component and starts them in order.
[AddComponentMenu("Tyrant/Managers/Managers")]
public class Managers : AbstractManagers
{
	public static PlayerManager Player { get; private set; }
	public static PopupManager Popup { get; private set; }
	public static CardManager Card { get; private set; }
	public static TutorialManager Tutorial { get; private set; }
	public static MissionManager Mission { get; private set; }
	public static GuildManager Guild { get; private set; }
	public static ScreenManager Screen { get; private set; }
	public static DeckManager Deck { get; private set; }
	public static AudioManager Audio { get; private set; }
	public static ComboManager Combo { get; private set; }
	public static AchievementManager Achievement { get; private set; }
	public static ArenaManager Arena { get; private set; }
	public static AnalyticsManager Analytics { get; private set; }
	public static EventManager Events { get; private set; }
	public static Synodex.AssetBundleManager Assets { get; private set; }
	public static StoreManager Store { get; private set; }
	public static SpriteManager Sprite { get; private set; }
	public static InitializationManager Initialization { get; private set; }
	public static AuthenticationManager Authentication { get; private set; }
	public static CombatManager Combat { get; private set; }
	public static ItemManager Items { get; private set; }
	public static NotificationManager Notification { get; private set; }
	public static AppManager App { get; private set; }
	public static IPurchaseManager IAP { get; private set; }

	bool _kongLogged;

	void Awake()
	{
		// The settings asset the scene references; enabling it sets AppInfo's instance.
		Resources.Load<AppInfo>("AppInfo");
		Messenger<string>.AddListener("CONNECTION_WWW_ERROR", OnConnectionError);
		Messenger<string>.AddListener("CONNECTION_BAD_RESPONSE", OnConnectionError);
		_groups.Clear();
		// 1: no dependencies; App registers the common API fields before Authentication's first request.
		_groups.Add(new IManager[] { WWW = Find<WWWManager>(), GameTime = Find<TimeManager>(), Data = Find<DataManager>(),
			App = Find<AppManager>(), Analytics = Find<AnalyticsManager>(), Popup = Find<PopupManager>(), Find<DorvaDex.PopupManager>(),
			Assets = Find<Synodex.AssetBundleManager>(), Audio = Find<AudioManager>(), Sprite = Find<SpriteManager>(),
			Screen = Find<ScreenManager>(), Notification = Find<NotificationManager>(), Combat = Find<CombatManager>(),
			Items = Find<ItemManager>(), Arena = Find<ArenaManager>(), Achievement = Find<AchievementManager>(),
			Find<EffectsManager>(), Find<ExperimentManager>(), Authentication = Find<AuthenticationManager>() });
		// 2: needs the data files (Card, Combo, Tutorial, Mission, Events) or the credentials (Initialization sends init).
		_groups.Add(new IManager[] { Card = Find<CardManager>(), Combo = Find<ComboManager>(), Tutorial = Find<TutorialManager>(),
			Mission = Find<MissionManager>(), Events = Find<EventManager>(), Initialization = Find<InitializationManager>() });
		// 3: reads the init reply; Guild reads the player's id from the same reply, so it comes after Player.
		_groups.Add(new IManager[] { Player = Find<PlayerManager>(), Guild = Find<GuildManager>(), Deck = Find<DeckManager>(), Store = Find<StoreManager>(), IAP = Find<IAPDroidManager>() });
	}

	void Start()
	{
		StartCoroutine(Run());
	}

	System.Collections.IEnumerator Run()
	{
		yield return StartCoroutine(StartManagers());
		if (_kongLogged) Messenger.Broadcast("CHARACTER_TOKEN_REQUEST");
	}

	void OnDestroy()
	{
		Messenger<string>.RemoveListener("CONNECTION_WWW_ERROR", OnConnectionError);
		Messenger<string>.RemoveListener("CONNECTION_BAD_RESPONSE", OnConnectionError);
	}

	T Find<T>() where T : Component
	{
		T m = GetComponent<T>();
		return m != null ? m : gameObject.AddComponent<T>();
	}

	// Before the managers are ready the screen manager refuses to navigate, so the scene is loaded directly.
	void OnConnectionError(string error)
	{
		if (!Screen.NavigateTo(TScreen.LostConnection)) SceneManager.LoadScene("LostConnection");
	}

	// Kongregate signed in: the guild asks for a chat character token once the managers run.
	public void OnKongLogged()
	{
		if (IsReady) Messenger.Broadcast("CHARACTER_TOKEN_REQUEST");
		else _kongLogged = true;
	}

	public void DestroyAllManagers()
	{
		ShutdownAll();
		Destroy(gameObject);
	}
}

/*
 * Boots the game. A coroutine cycles loading captions while the global managers get ready; once
 * they are, the managers object is kept across scene loads and the first screen is chosen. Combat
 * debug and the forced transition both return before Google Play Games is set up. Otherwise the
 * intro or home screen is opened, the platform is activated, and sign-in is tried depending on the
 * GPGStartup pref.
 */
using System.Collections;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("Tyrant/Bootloader/Startup")]
public class Startup : MonoBehaviour
{
	public Managers GlobalManagers;

	public GameObject Reporter;

	public TextMeshPro LoadingText;

	private string[] LoadingMessages = new string[19]
	{
		"Hiding an alien", "Carrying out a top secret CIA mission", "Swimming circles in a fishbowl", "Mowing a lawn", "Writing great burger puns", "Writing romantic friend fiction", "Uhhhhhhhhhhhhhhhhhhhh", "ALL GLORY TO THE HYPNOTOAD!", "Good news everyone! We're loading!", "Woop Woop Woop!",
		"Refilling propane tanks", "That boy ain't right", "Letting Ladybird out", "Who's leg do I need to hump to get the game started?", "Giggity", "Heading to the Clam", "You know what grinds my gears? Loading!", "Good morning USA!", "Trying on wigs"
	};

	private void Awake()
	{
		Messenger<string>.AddListener("LOADING_EVENT", OnLoadingEvent);
		Messenger.AddListener("MANAGERS_BECAME_READY", OnManagersBecameReady);
		StartCoroutine(ShowLoadingMessages());
		Input.multiTouchEnabled = false;
		// If the managers were already ready, the ready event has passed, so the handler is called
		// directly.
		if (DorvaDex.AbstractManagers.IsReady)
		{
			OnManagersBecameReady();
		}
	}

	private void OnDestroy()
	{
		Messenger<string>.RemoveListener("LOADING_EVENT", OnLoadingEvent);
		Messenger.RemoveListener("MANAGERS_BECAME_READY", OnManagersBecameReady);
	}

	private void Start()
	{
		KongregateAPI kAPI = KongregateAPI.GetAPI();
		if (kAPI != null && kAPI.IsReady())
		{
			GlobalManagers.OnKongLogged();
		}
	}

	private void OnLoadingEvent(string description)
	{
	}

	/// <summary>
	/// Each cycle slides the text out for 0.2s, swaps it while it is out of view, slides it back
	/// and holds for 2s, 2.2s in all. The loop ends only when the object is destroyed.
	/// </summary>
	private IEnumerator ShowLoadingMessages()
	{
		while (true)
		{
			Go.addTween(new GoTween(LoadingText.transform, 0.2f, new GoTweenConfig().position(new Vector3(0f, -1.1f, 0f), true).setEaseType(GoEaseType.QuadInOut), null));
			yield return new WaitForSeconds(0.2f);
			// Random.Range with ints excludes the upper bound, so any of the 19 entries can be
			// picked.
			LoadingText.text = LoadingMessages[Random.Range(0, LoadingMessages.Length)];
			Go.addTween(new GoTween(LoadingText.transform, 0.2f, new GoTweenConfig().position(new Vector3(0f, 1.1f, 0f), true).setEaseType(GoEaseType.QuadInOut), null));
			yield return new WaitForSeconds(2f);
		}
	}

	private void  OnManagersBecameReady ()
	{
		Object.DontDestroyOnLoad(GlobalManagers.gameObject);
		if (CheatUtil.CombatDebugEnabled)
		{
			Managers.Screen.NavigateTo(TScreen.Combat);
			{
				return;
			}
		}
		if (Managers.App.FORCE_TRANSITION)
		{
			Managers.Screen.NavigateTo(TScreen.Transition);
			return;
		}
		// The intro shows only when intro_viewed is 0, TutorialSetting is not 1 and the config
		// enables it.
		if (PlayerPrefs.GetInt("intro_viewed", 0) == 0 && Managers.Player.TutorialSetting != 1 && Managers.Player.ConfigData.ShowIntro)
		{
			Managers.Screen.NavigateTo(TScreen.Intro, true);
		}
		else
		{
			Managers.Screen.NavigateTo(TScreen.Home);
		}
		Debug.Log("GPG initialization...");
		int gpgStartup = PlayerPrefs.GetInt("GPGStartup", 0);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		// Sign-in is skipped only when the pref is 1, and 1 is written before each attempt; a
		// success replaces it with 2.
		if (gpgStartup != 1 && !AppInfo.IsAmazonBuild)
		{
			Debug.Log("GPG attempting to login");
			PlayerPrefs.SetInt("GPGStartup", 1);
			Social.localUser.Authenticate(OnAuthCB);
		}
	}

	private void OnAuthCB(bool result)
	{
		Debug.Log("GPG Got Login Response: " + result + " - ID " + Social.localUser.id);
		if (result)
		{
			PlayerPrefs.SetInt("GPGStartup", 2);
		}
	}

	/// <summary>
	/// Assets are flushed and managers torn down on every Managers object, inactive ones included,
	/// because they were kept across loads; BootLoader is then loaded fresh.
	/// </summary>
	public static void RestartGame()
	{
		Managers.Assets.FlushMemory();
		Managers[] array = Resources.FindObjectsOfTypeAll<Managers>();
		foreach (Managers managers in array)
		{
			managers.DestroyAllManagers();
		}
		SceneManager.LoadScene("BootLoader");
	}
}

/*
 * Moves the game between scenes. NavigateTo checks the request, chooses music and a scene name,
 * and starts LoadScreen. LoadScreen blocks input, fades an overlay out, broadcasts
 * SCREEN_NAVIGATING_AWAY, loads the scene, waits for assets, fades back in, then updates the
 * previous, current and next screens and broadcasts SCREEN_LOADED. A request made before the
 * managers are ready is kept in _nextScreen and made again by WaitForReady. The Escape key goes
 * through NavigateBack, which closes popups, asks before quitting or broadcasts
 * BACK_BUTTON_PRESSED.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using DorvaDex;

public class ScreenManager : GameManager
{
	/// <summary>
	/// Extra wait after the managers become ready, before a deferred navigation is made again.
	/// </summary>
	private const int MinLoadingSeconds = 1;

	public ScreenOverlay TransitionOverlay;

	public float ScreenWidth{ get; set;}
	public float ScreenHeight{ get; set;}

	/// <summary>
	/// Shared with the loaded screen; NavigateTo clears it or swaps in the caller's dictionary.
	/// </summary>
	public Dictionary<string, string> ScreenParams{ get; set;}
	
	private TScreen _prevScreen;
	public TScreen PreviousScreen {
		get {
			return _prevScreen;
		}
	}
	
	private TScreen _curScreen;
	public TScreen CurrentScreen {
		get {
			return _curScreen;
		}
	}

	public bool TouchEnabled {
		get {
			return UnityEngine.Camera.main.GetComponent < tk2dUICamera > ().enabled;
		}
		set {
			UnityEngine.Camera.main.GetComponent < tk2dUICamera > ().enabled = value;
		}
	}

	/// <summary>
	/// The screen requested last; it becomes _curScreen when a load ends and is then reset to None.
	/// </summary>
	private TScreen _nextScreen;
	/// <summary>
	/// True from the start of LoadScreen until input comes back on; while set, NavigateTo refuses
	/// requests and Escape is ignored.
	/// </summary>
	private bool _isLoading;
	public KeyboardUtil keyboard;

	public override void Startup ()
	{
		Messenger<string>.AddListener ("SPECIAL_EVENT_AVAILABLE", OnEventAvailable);
		Messenger.AddListener ("NEW_REPORTS_AVAILABLE", OnReportsAvailable);

		// Keeps the device screen from sleeping while the game runs.
		UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

		ScreenParams = new Dictionary<string, string> ();
		
		// Makes the navigation held back during startup once the managers report ready.
		StartCoroutine (WaitForReady ());
		
		_status = TManagerStatus.Started;

		this.keyboard = new KeyboardUtil ();
	}

	void Update ()
	{
		if (this.keyboard != null) {
			this.keyboard.Update ();
		}

		if (!_isLoading && Input.GetKeyDown (KeyCode.Escape)) {
			NavigateBack ();
		}
	}

	public override void Shutdown ()
	{
		Messenger<string>.RemoveListener ("SPECIAL_EVENT_AVAILABLE", OnEventAvailable);
		Messenger.RemoveListener ("NEW_REPORTS_AVAILABLE", OnReportsAvailable);

		_isLoading = false;

		_prevScreen = TScreen.None;
		_curScreen = TScreen.None;
		_nextScreen = TScreen.None;
		
		_status = TManagerStatus.Shutdown;
	}

	void OnEventAvailable (string banner)
	{
	}
	void OnReportsAvailable ()
	{
	}

	IEnumerator WaitForReady ()
	{
		while (!DorvaDex.AbstractManagers.IsReady) {
			yield return 0;
		}
		// With MinLoadingSeconds = 1, the held-back navigation runs at least 1 s after readiness.
		yield return new WaitForSeconds (MinLoadingSeconds);
		BecameReady ();
	}

	private void BecameReady ()
	{
		// Only runs when a request was refused because the managers were not ready, since a
		// finished load resets _nextScreen to None.
		if (_nextScreen != TScreen.None)
			NavigateTo (_nextScreen);
	}

	public bool NavigateTo (TScreen screen)
	{
		return NavigateTo (screen, null);
	}

	public bool NavigateTo (TScreen screen, bool instant)
	{
		return NavigateTo (screen, null, false, instant);
	}

	/// <summary>
	/// Returns true when a load has started; force reloads the current screen, and instant skips
	/// the overlay fade.
	/// </summary>
	public bool NavigateTo (TScreen screen, Dictionary<string, string> screenParams, bool force = false, bool instant = false)
	{
		Debug.Log ("current level: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name + ", loading level: " + screen.ToString ());

		// Refused before _nextScreen is set, so a request made during a load is dropped rather
		// than kept.
		if (_isLoading) {
			Debug.Log ("waiting for screen load...");
			return false;
		}

		// Set before the not-ready return, so a request refused while not ready can still
		// be replayed by BecameReady.
		_nextScreen = screen;

		if (!DorvaDex.AbstractManagers.IsReady) {
			Debug.Log ("waiting for screen load...");
			return false;
		}
		// Going to the screen already shown is refused unless force is set.
		if (!force && _curScreen == screen)
		    return false;

		// The dictionary passed in is stored as is, not copied, so later changes by the caller
		// show through.
		if (screenParams == null) {
			ScreenParams.Clear ();
		} else {
			ScreenParams = screenParams;
		}

		// A value with no case here, such as None, starts no load yet still returns true.
		switch (_nextScreen) {
		case TScreen.Intro:
			Managers.Audio.PlayDefaultMusic ();
			StartCoroutine (LoadScreen ("IntroScreen", instant));
			break;
		case TScreen.Home:
			Managers.Audio.PlayDefaultMusic ();
			StartCoroutine (LoadScreen ("HomeScreen", instant));
			break;
		case TScreen.EditDeck:
			StartCoroutine (LoadScreen ("EditDeckScreen", instant));
			break;
		case TScreen.Map:
			StartCoroutine (LoadScreen ("MapScreen", instant));
			break;
		case TScreen.EventMap:
			StartCoroutine (LoadScreen ("EventMapScreen", instant));
			break;
		case TScreen.Shop:
			StartCoroutine (LoadScreen ("ShopScreen", instant));
			break;
		case TScreen.PvP:
			StartCoroutine (LoadScreen ("PvPScreen", instant));
			break;
		case TScreen.Upgrade:
			StartCoroutine (LoadScreen ("UpgradeScreen", instant));
			break;
		case TScreen.Research:
			StartCoroutine (LoadScreen ("ResearchScreen", instant));
			break;
		case TScreen.Combat:
			Managers.Audio.PlayCombatMusic ();
			StartCoroutine (LoadScreen ("CombatScreen", instant));
			break;
		case TScreen.LostConnection:
			StartCoroutine (LoadScreen ("LostConnection", instant));
			break;
		case TScreen.Transition:
			Managers.Audio.PlayDefaultMusic ();
			StartCoroutine (LoadScreen ("TransferScreen", instant));
			break;
		}

		return true;
	}
	
	/// <summary>
	/// Input stays off and _isLoading stays true from the first step to the last, over both fades
	/// and the asset wait.
	/// </summary>
	IEnumerator LoadScreen (string screenName, bool instant = false)
	{
		float startTime = Time.time;
		
		tk2dUIManager.Instance.InputEnabled = false;
		_isLoading = true;

		//Delay screen change until networking is complete
		while (!DorvaDex.AbstractManagers.IsReady) {
			yield return null;
		}

		// Fades out before SCREEN_NAVIGATING_AWAY, so popups are dropped while the screen is
		// covered.
		if (!instant) {
			yield return StartCoroutine (TransitionOut ());
		}

        //Clear the Go Tween
        Go.killAllTweens();

		//Broadcast
		Messenger.Broadcast ("SCREEN_NAVIGATING_AWAY");

		//Load level
		CardBabies.Utils.ScreenUtil.ClearCustomMaterials();

        // The popup manager's unloadAllPopups has already run in response to the broadcast above.
        UnityEngine.SceneManagement.SceneManager.LoadScene(screenName);

        Managers.Initialization.Refresh ();

		yield return null;

		// Done a frame after LoadScene, once the old scene's objects are gone, so their assets can
		// be freed.
		Resources.UnloadUnusedAssets ();
		
		yield return Managers.Assets.WaitForLoading (true);
		
		yield return null;
		
		if (!instant) {
			yield return StartCoroutine (TransitionIn ());
		}
		
		// The current screen changes only after the fade-in, so CurrentScreen still names the old
		// screen during the load.
		_prevScreen = _curScreen;
		_curScreen = _nextScreen;
		_nextScreen = TScreen.None;
		
		yield return null;

		// Input comes back a frame after the screen fields are updated, and SCREEN_LOADED is sent
		// last.
		tk2dUIManager.Instance.InputEnabled = true;
		_isLoading = false;

		Debug.Log ("Loading screen " + screenName + " took " + (Time.time - startTime) + " seconds");

		Messenger.Broadcast ("SCREEN_LOADED");
	}

	IEnumerator TransitionOut ()
	{
		this.TransitionOverlay.enabled = true;
		this.TransitionOverlay.intensity = 0f;
		// Raises the overlay intensity from 0 to 2.1 over 0.25 s, and the wait matches the tween's
		// length.
		GoTween transition = new GoTween (TransitionOverlay, 0.25f, new GoTweenConfig ().floatProp ("intensity", 2.1f).setEaseType (GoEaseType.SineOut));
		Go.addTween(transition);

		yield return new WaitForSeconds (0.25f);
	}

	IEnumerator TransitionIn ()
	{
			// After an instant load the intensity may still be 0, and then the overlay is just
			// turned off without a tween.
			if (this.TransitionOverlay.intensity > 0f) {
				this.TransitionOverlay.enabled = true;
				GoTween transition = new GoTween (TransitionOverlay, 0.25f, new GoTweenConfig ().floatProp ("intensity", 0f).setEaseType (GoEaseType.SineOut));
				Go.addTween(transition);

				yield return new WaitForSeconds (0.25f);
			}
			this.TransitionOverlay.enabled = false;
	}

	/// <summary>
	/// Handles Escape in a fixed order of checks: touch off or an active tutorial does nothing; an
	/// open popup is closed; the Home screen asks whether to quit; any other screen gets
	/// BACK_BUTTON_PRESSED.
	/// </summary>
	public void NavigateBack ()
	{
		if (!TouchEnabled || Managers.Tutorial.IsActive) {
			return;
		} else if (Managers.Popup.popupIsOpen) {
			Managers.Popup.HideTopPopup ();

		} else if (_curScreen == TScreen.Home) {
			CallToActionPopup popup = Managers.Popup.Load<CallToActionPopup> ();
			popup.Init ("Quit Game?", "Are you sure you want to quit?", "Quit Game", null, null, false);
			// The game quits only from this confirm action, not from closing the popup.
			popup.setOnAction ((x) => {
				confirmQuit ();
			});

			popup.Show ();

		} else {
			Messenger.Broadcast ("BACK_BUTTON_PRESSED");
		}
	}
	
	public void Say (string message)
	{
		Debug.Log (message);
	}

	void confirmQuit ()
	{
		Application.Quit ();
	}

	public void Say (string title, string message, Action closeCallback = null)
	{
	}
}

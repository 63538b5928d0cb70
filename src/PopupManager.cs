/*
 * Manages UI popups that live under one container and camera, both kept across scene loads. A
 * popup is counted as visible while it is an active child of the container. Callers create popups
 * with Load or Add, which leave them inactive and Hidden, and then pass them to Show, ShowOrQueue
 * or ShowNext. Show and Hide start coroutines that play the pop animation, run the popup's
 * callbacks and refresh the shared blocker and background behind the top popup. Popups that must
 * wait sit in a linked list, which each finished hide uses to show the next one. All popups are
 * dropped when a screen navigation is broadcast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

[AddComponentMenu("Tyrant/Managers/Popup Manager")]
public class PopupManager : GameManager
{
	/// <summary>
	/// Set to V2Camera after each scene load; TouchEnabled reads and writes the tk2dUICamera on it,
	/// so it is null before the first OnLevelWasLoaded.
	/// </summary>
	private Camera _currentCamera;
	public Camera CurrentCamera {
		get {
			return _currentCamera;
		}
	}
	public bool TouchEnabled {
		get {
			return _currentCamera.GetComponent<tk2dUICamera> ().enabled;
		}
		set {
			_currentCamera.GetComponent<tk2dUICamera> ().enabled = value;
		}
	}

	/// <summary>
	/// Counts only active children of the container, so a popup that is queued or already
	/// deactivated by a hide does not count.
	/// </summary>
	public bool popupIsOpen {
		get {
			return visiblePopups.Length > 0;
		}
	}
	public bool queueIsEmpty {
		get {
			return popupQueue == null || popupQueue.Count == 0;
		}
	}
	public int openPopupCount {
		get {
			return visiblePopups.Length;
		}
	}
	
	public GameObject V2Container;
	public tk2dTiledSprite V2Background;
	public Camera V2Camera;
	public GameObject V2Blocker;

	private bool fadingBackground;
	private float backgroundFadeDelay = 0.25f;

	private int V2PopupCount {
		get {
			return V2Container.GetComponentsInChildren<Popup>(false).Length;
		}
	}

	/// <summary>
	/// Built again on every read from the active Popup children in sibling order, so the last entry
	/// is the one most recently shown.
	/// </summary>
	private Popup[] visiblePopups {
		get {
			List<Popup> popups = V2Container.GetComponentsInChildren<Popup> (false).ToList();

			return popups.ToArray ();
		}
	}



	/// <summary>
	/// Holds popups waiting to be shown and popups pushed aside by a non-stackable one; the front
	/// is shown first. It stays null until Startup, and Show and Hide use it without a null check.
	/// </summary>
	private LinkedList<Popup> popupQueue;
	private Queue<Popup> queuedPopups;

	public GameObject MessagePopupPrefab;
	public GameObject LoadingPopupPrefab;
	public GameObject ShopPopupPrefab;
	/// <summary>
	/// Cached so that every Shop call reuses one popup instead of loading a new one.
	/// </summary>
	private ShopPopup _shopPopup;

	//POPUP MANAGEMENT
	public override void Startup ()
	{
		// Must run before Show, Hide or ShowOrQueue, since they use the queue directly.
		popupQueue = new LinkedList<Popup> ();
		fadingBackground = false;
		_status = TManagerStatus.Started;
	}
	void OnEnable ()
	{
		// Keeps the popup hierarchy and its camera alive across scene loads, so popups are owned
		// by this manager rather than by any one scene.
		DontDestroyOnLoad (V2Container);
		DontDestroyOnLoad (V2Camera);

		// Gives the container its own coroutine host; StartPopupCoroutine uses it, so those
		// coroutines are not stopped by this manager's StopAllCoroutines.
		V2Container.AddComponent<PopupCoroutineRunner>();

		Messenger.AddListener ("SCREEN_NAVIGATING_AWAY", unloadAllPopups);
	}
	void OnDisable ()
	{
		if (V2Camera != null) {
			Destroy (V2Camera.gameObject);
		}
		Destroy (V2Container);

		Messenger.RemoveListener ("SCREEN_NAVIGATING_AWAY", unloadAllPopups);
	}
	public override void Shutdown ()
	{
		_status = TManagerStatus.Shutdown;
	}


	void OnLevelWasLoaded()
	{
		V2Background.gameObject.SetActive (false);
		V2Blocker.SetActive (false);

		// Removes both popup layers from the new scene's main camera, so popups are drawn only by
		// V2Camera.
		Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Popups"));
		Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Disabled Popups"));

		_currentCamera = V2Camera;

		TouchEnabled = true;
	}

	/// <summary>
	/// Runs on SCREEN_NAVIGATING_AWAY. It stops this manager's show, hide, background and auto-hide
	/// coroutines first, so none of them touches a destroyed popup.
	/// </summary>
	public void unloadAllPopups ()
	{
		StopAllCoroutines ();

		//Queue
		if (popupQueue != null) {
			popupQueue.Clear ();
		}
		
		//Visible popups
		foreach (Popup p in V2Container.GetComponentsInChildren<Popup> (true)) {
			// Destroy runs at the end of the frame, so unparenting takes the popup out of
			// visiblePopups at once; inactive popups are included here as well.
			p.transform.SetParent (null); 
			Destroy (p.gameObject);
		}
		
		V2Background.gameObject.SetActive (false);
		V2Blocker.gameObject.SetActive (false);
	}

	#region Generic Popup Management

	public T Add<T> (GameObject obj) where T : Popup
	{
		//de-activate
		obj.SetActive (false);

		// Passing false keeps the prefab's local position and scale inside the container rather
		// than its world position.
		obj.transform.SetParent (V2Container.transform, false);

		//store
		obj.GetComponent<Popup> ().State = Popup.TState.Hidden;

		// Gives null when the popup component is not a T.
		return (obj.GetComponent < Popup> () as T);
	}


	/// <summary>
	/// With no prefab given, it loads Prefabs/Popups/ followed by the type name, for example
	/// Prefabs/Popups/ShopPopup for T = ShopPopup.
	/// </summary>
	public T Load<T> (GameObject prefab = null) where T : Popup, new()
	{
		String name = typeof(T).Name;
		if (prefab == null) {
			prefab = Resources.Load<GameObject> ("Prefabs/Popups/" + name);
		}

		if (prefab == null) {
			Debug.Log (name + " prefab not found");
		}

		GameObject obj = Instantiate (prefab) as GameObject;
		obj.name = name;

		return (this.Add<T> (obj));
	}

	/// <summary>
	/// A non-stackable popup replaces the newest visible non-stackable one instead of going over
	/// it, while stackable popups always go on top.
	/// </summary>
	public void Show (Popup popup)
	{
		//If this popup isn't stackable, hide the topmost one.
		if (!popup.Stackable) {
			Popup top = visiblePopups.LastOrDefault (x => !x.Stackable);
			if (top != null) {
				//Popup is not stackable
				popupQueue.AddFirst(popup);

				//Hide the current popup
				if (top.State != Popup.TState.Hiding) {
					// The new popup is put at the front and the covered one right after it, so the
					// queue reads [new, old, ...]. Once the old popup's hide ends, ShowNextInQueue
					// shows the new one, and the old one comes back after the new one hides.
					// Because the old popup is still in the queue, HideCoroutine keeps it rather
					// than destroying it.
					popupQueue.AddAfter (popupQueue.First, top);
					StartCoroutine (HideCoroutine (top));
				}
				// If the covered popup is already Hiding, only the new popup is queued, and the
				// running hide shows it when it ends.
				return;
			}
		}

		//Otherwise, stack it on top
		StartCoroutine (ShowCoroutine (popup));
	}

	/// <summary>
	/// The popup is still inactive on entry, so visiblePopups does not yet include it when its
	/// depth is worked out.
	/// </summary>
	private IEnumerator ShowCoroutine (Popup popup)
	{
		if (popup.State == Popup.TState.Visible || popup.State == Popup.TState.Showing) {
			Debug.LogWarning ("Trying to show popup that's already visible");
			yield break;
		}
		
		// Each new popup goes 1 unit lower in z than the current top: with the top at z = -2, the
		// new one is placed at -3. The first popup goes at 0.
		popup.transform.localPosition = new Vector3 (0, 0, visiblePopups.Length > 0 ? visiblePopups.Last ().transform.localPosition.z - 1 : 0);
		popup.transform.SetAsLastSibling ();
		popup.gameObject.SetActive (true);

		popup.OnShow ();

		// Runs while the pop animation plays, so the blocker and background move behind the new
		// popup straight away.
		StartCoroutine (ShowBackground ());

		// PopSettle grows from 0.5 to 1.1 in 0.1 s and then settles to 1 in 0.075 s, so
		// OnAfterShow runs about 0.175 s later; the wait of one frame comes before the tween
		// starts.
		if (popup.PopAnimation == Popup.TPopAnimation.PopSettle) {
			popup.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			GoTween popIn = new GoTween (popup.transform, 0.1f, new GoTweenConfig ().scale (new Vector3 (1.1f, 1.1f, 1.1f)).setEaseType (GoEaseType.QuadOut));
			GoTween settle = new GoTween (popup.transform, 0.075f, new GoTweenConfig ().scale (new Vector3 (1f, 1f, 1f)).setEaseType (GoEaseType.QuadIn));

			GoTweenChain popInAnim = new GoTweenChain ();
			popInAnim.append (popIn).append (settle);

			yield return null;

			popInAnim.play ();
			Managers.Audio.PlaySound (popup.ShowSound);
			yield return new WaitForSeconds (popInAnim.duration);

		} else if (popup.PopAnimation == Popup.TPopAnimation.Custom) {
			AbstractGoTween customPopInAnim = popup.PopInAnimation();
			if(customPopInAnim != null) {
				yield return null;
				
				customPopInAnim.play ();
				Managers.Audio.PlaySound (popup.ShowSound);
				yield return new WaitForSeconds (customPopInAnim.duration);
			}
		}

		// Also reached with no wait when the animation is None or a Custom animation returns null.
		popup.OnAfterShow ();
	}

	/// <summary>
	/// Shows the front of the queue only when nothing is visible; with an empty queue it broadcasts
	/// POPUP_HIDDEN instead.
	/// </summary>
	void ShowNextInQueue ()
	{
		if (popupQueue.Count == 0) {
			Messenger.Broadcast ("POPUP_HIDDEN");
			return;
		} else if (visiblePopups.Length > 0) {
			return;
		}

		Popup next = popupQueue.First ();
		popupQueue.RemoveFirst ();
		
		Show (next);
	}
	
	/// <summary>
	/// Adds the popup to the back of the queue, so it waits behind all queued popups and behind
	/// anything already visible.
	/// </summary>
	public void ShowOrQueue (Popup popup)
	{
		popupQueue.AddLast (popup);
		ShowNextInQueue ();
	}
	/// <summary>
	/// Puts the popup at the front, so it is the next to show once the visible popups are gone.
	/// </summary>
	public void ShowNext (Popup popup)
	{
		popupQueue.AddFirst (popup);
		ShowNextInQueue ();
	}

	/// <summary>
	/// Takes the popup out of the queue first, so HideCoroutine is free to destroy it and
	/// ShowNextInQueue cannot show it again.
	/// </summary>
	public void Hide (Popup popup)
	{
		popupQueue.Remove (popup);
		// A popup that was created but never shown is destroyed at once; HideCoroutine then
		// returns early on its Hidden state.
		if (popup.State == Popup.TState.Hidden && !popup.DontDestroyOnHide) {
			Destroy(popup.gameObject);
		}

		StartCoroutine (HideCoroutine (popup));
	}

	private IEnumerator HideCoroutine (Popup popup)
	{
		// Only Visible or Showing popups go on; this stops a second hide from running the exit
		// animation twice.
		if (popup.State == Popup.TState.Hidden || popup.State == Popup.TState.Hiding) {
			Debug.LogWarning("Trying to hide popup that's already hidden");
			yield break;
		}
		
		popup.OnBeforeHide ();

		if (popup.PopAnimation == Popup.TPopAnimation.PopSettle) {
			GoTweenChain popOut = new GoTweenChain ();
			GoTween scaleUp = new GoTween (popup.transform, 0.075f, new GoTweenConfig ().scale (new Vector3 (1.1f, 1.1f, 1.1f)).setEaseType (GoEaseType.QuadIn));
			GoTween scaleDown = new GoTween (popup.transform, 0.1f, new GoTweenConfig ().scale (new Vector3 (0.5f, 0.5f, 0.5f)).setEaseType (GoEaseType.QuadOut));
			popOut.append (scaleUp).append (scaleDown);

			yield return null;

			popOut.play ();
			Managers.Audio.PlaySound (popup.HideSound);
			yield return new WaitForSeconds (popOut.duration);
		} else if (popup.PopAnimation == Popup.TPopAnimation.Custom) {
			AbstractGoTween customPopOutAnim = popup.PopOutAnimation();
			if(customPopOutAnim != null) {
				yield return null;
				
				customPopOutAnim.play ();
				Managers.Audio.PlaySound (popup.HideSound);
				yield return new WaitForSeconds (customPopOutAnim.duration);
			}
		} else {
			//TPopAnimation.None
		}

		// Moving it to first sibling and deactivating it removes it from visiblePopups, so the
		// next popup in sibling order becomes the top.
		popup.transform.SetAsFirstSibling ();
		popup.gameObject.SetActive (false);

		popup.OnHide ();
		
		// Popups still in the queue, such as one covered by a non-stackable popup, are kept so
		// they can be shown again later.
		if (!popup.DontDestroyOnHide && !popupQueue.Contains(popup)) {
			Destroy (popup.gameObject);
		}

		// The background is updated before the next queued popup is shown, so with an empty queue
		// and no popups it fades out.
		StartCoroutine (ShowBackground ());
		ShowNextInQueue ();
	}

	/// <summary>
	/// Does nothing unless the top popup can close and both the manager and that popup accept
	/// touch, so Escape cannot close a locked popup.
	/// </summary>
	public void HideTopPopup ()
	{
		if (!popupIsOpen) {
			Debug.LogWarning ("Trying to hide popup when none are visible");
			return;
		}
		
		//Only hide the popup if it can be closed and both it and the popup manager are touch-enabled
		if(visiblePopups.Last().CanClose && TouchEnabled && visiblePopups.Last().IsTouchEnabled) {
			visiblePopups.Last().Hide();
		}
	}

	/// <summary>
	/// Applies the same close checks to each visible popup separately, so popups that refuse stay
	/// open.
	/// </summary>
	public void HideAllPopups ()
	{
		if (!popupIsOpen) {
			Debug.LogWarning ("Trying to hide popup when none are visible");
			return;
		}
		
		foreach (Popup popup in visiblePopups) {
			if(popup.CanClose && TouchEnabled && popup.IsTouchEnabled) {
				popup.Hide();
			}
		}
	}

	//Handle display of background for popups
	private IEnumerator ShowBackground ()
	{
		// If nothing is visible but popups are queued, the background is left as it is, so a
		// queued popup appears without a fade between popups.
		if (visiblePopups.Length == 0) {
			if (popupQueue.Count == 0) {
				yield return StartCoroutine (HideBackground ());
			}
		} else {
			Popup popup = visiblePopups.LastOrDefault ();
			// The blocker and background sit 0.02 further along z than the top popup, so they stay
			// between it and the popups below.
			V2Blocker.transform.localPosition = new Vector3 (0, 0, popup.transform.localPosition.z + 0.02f);
			V2Blocker.gameObject.SetActive (true);

			V2Background.transform.localPosition = new Vector3 (0, 0, popup.transform.localPosition.z + 0.02f);
			
			String oldBackgroundTexture = V2Background.CurrentSprite.name;
			// A popup with an empty BackgroundPattern uses the tiled sprite named solid_pattern.
			String newBackgroundTexture = popup.BackgroundPattern == string.Empty ? "solid_pattern" : popup.BackgroundPattern;
			Boolean backgroundTextureChanged = newBackgroundTexture != oldBackgroundTexture;

			// The background is redrawn only when it is hidden, still tweening, tinted another
			// colour or using another sprite; otherwise this coroutine changes nothing more.
			if (V2Background.gameObject.activeSelf == false || Go.tweensWithTarget (V2Background).Count > 0 || (V2Background.color != popup.Background) || backgroundTextureChanged) {
				//Find the last popup with a background.
				popup = visiblePopups.LastOrDefault (x => x.Background != Color.clear);
				
				if (popup != null) {
					// When the background is already showing, the colour tweens over 0.1 s from
					// its current colour instead of fading in from clear.
					if (V2Background.gameObject.activeSelf) {
						Go.killAllTweensWithTarget (V2Background);
						
						if (backgroundTextureChanged) {
							// When leaving solid_pattern, the sprite changes first and is then
							// tinted; in the other order the colour goes first and the sprite
							// changes after 0.1 s.
							if (oldBackgroundTexture == "solid_pattern") {
								V2Background.SetSprite(newBackgroundTexture);
								V2Background.Build();
								
								Go.addTween (new GoTween (V2Background, 0.1f, new GoTweenConfig ().colorProp ("color", popup.Background)));
								yield return new WaitForSeconds (0.1f);
							}
							else {
								Go.addTween (new GoTween (V2Background, 0.1f, new GoTweenConfig ().colorProp ("color", popup.Background)));
								yield return new WaitForSeconds (0.1f);
								
								V2Background.SetSprite(newBackgroundTexture);
								V2Background.Build();
							}
						}
						else {
							Go.addTween (new GoTween (V2Background, 0.1f, new GoTweenConfig ().colorProp ("color", popup.Background)));
							yield return new WaitForSeconds (0.1f);
						}
					} else {
						// From hidden, it starts clear and is then activated, so it fades in from
						// nothing over 0.1 s.
						V2Background.SetSprite(newBackgroundTexture);
						V2Background.Build();
							
						V2Background.color = Color.clear;
						V2Background.gameObject.SetActive (true);
			
						Go.addTween (new GoTween (V2Background, 0.1f, new GoTweenConfig ().colorProp ("color", popup.Background)));
						yield return new WaitForSeconds (0.1f);
					}
				} else {
					// No visible popup has a background colour, so the top popup's colour is set
					// at once with no tween.
					popup = visiblePopups.LastOrDefault ();
					
					V2Background.SetSprite(newBackgroundTexture);
					V2Background.Build();
					
					V2Background.color = popup.Background;
					V2Background.gameObject.SetActive (true);
				}
			}
		}
	}

	/// <summary>
	/// Fades the background to clear over 0.1 s, and the tween's completion callback turns off both
	/// the background and the blocker.
	/// </summary>
	private IEnumerator HideBackground ()
	{
		if (V2Background.gameObject.activeSelf) {
			Go.killAllTweensWithTarget (V2Background);
			Go.addTween (new GoTween (V2Background, 0.1f, new GoTweenConfig ().colorProp ("color", Color.clear), x => {
				V2Background.gameObject.SetActive (false);
				V2Blocker.SetActive (false);
			}));

			yield return new WaitForSeconds (0.1f);
		}
		else {
			// With the background already off, only the blocker that stops input needs turning
			// off.
			V2Blocker.SetActive (false);
		}
	}
	#endregion
	
	#region Composed Popups
	/// <summary>
	/// Loads, fills in and shows a message popup; with a duration of 4, it hides itself 4 s after
	/// this call.
	/// </summary>
	public MessagePopup Message (string Message, Action<Popup> OnShow = null, Action<Popup> OnHide = null, float duration = 4f)
	{
		MessagePopup popup = Load<MessagePopup> (prefab:MessagePopupPrefab);
		popup.Init (Message);
		
		popup.setOnShow (OnShow);
		popup.setOnHide (OnHide);
		
		popup.Show ();

		// A duration of zero or less keeps the message open until something hides it.
		if (duration > 0) {
			StartCoroutine (AutoHidePopup (popup, duration));
		}

		return popup;
	}

	/// <summary>
	/// Like Message but with no auto-hide.
	/// </summary>
	public LoadingPopup Loading (string Message, Action<Popup> OnShow = null, Action<Popup> OnHide = null)
	{
		LoadingPopup popup = Load<LoadingPopup> (prefab:LoadingPopupPrefab);
		popup.Init (Message);
		
		popup.setOnShow (OnShow);
		popup.setOnHide (OnHide);
		
		popup.Show ();
		
		return popup;
	}

	#endregion

	#region Managed popup types
	/// <summary>
	/// Only sets the cached popup up again through Init, and does not show it here.
	/// </summary>
	public ShopPopup Shop (int tab = 0, string clickSource = "shop", string originSource = "home_screen")
	{
		// Unity's null check is also true once the cached popup has been destroyed, so a new one
		// is loaded then.
		if (_shopPopup == null) {
			_shopPopup = Managers.Popup.Load<ShopPopup> (ShopPopupPrefab);
		}
		
		_shopPopup.Init(tab, clickSource, originSource);
		return _shopPopup;
	}
	#endregion

	#region Common coroutines
	public IEnumerator AutoHidePopup (Popup popup, float delay)
	{
		yield return new WaitForSeconds (delay);
		// The popup can be destroyed while waiting; a destroyed Unity object compares equal to
		// null.
		if (popup != null)
			popup.Hide ();
	}

	/// <summary>
	/// Runs the coroutine on the container's runner, which persists across scenes and is stopped
	/// only by StopAllPopupCoroutines or by destroying the container.
	/// </summary>
	public void StartPopupCoroutine (IEnumerator coroutine)
	{
		V2Container.GetComponent<PopupCoroutineRunner> ().StartCoroutine (coroutine);
	}

	public void StopAllPopupCoroutines ()
	{
		V2Container.GetComponent<PopupCoroutineRunner> ().StopAllCoroutines ();
	}
	#endregion
}

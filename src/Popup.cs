/*
 * Base class for popups. It holds display settings and a lifecycle state, and it routes Show, Hide
 * and queueing to Managers.Popup. The lifecycle hooks set State, switch touch input by moving the
 * object between the enabled and disabled popup layers, and invoke an optional callback. Each
 * setOn method stores a single callback, replacing any earlier one.
 */
using UnityEngine;

using System;

using CardBabies;
using CardBabies.Utils;

public abstract class Popup : MonoBehaviour {
	public enum TPopAnimation {None, PopSettle, Custom};

	public enum TState {Hidden, Visible, Hiding, Showing};

	public const string ENABLED_LAYER = "Popups";
	public const string DISABLED_LAYER = "Disabled Popups";

	public bool Stackable = false;

	public bool 		CanClose = true;
	public TPopAnimation PopAnimation { get; protected set; }
	public Color        Background { get; set; }
	public string       BackgroundPattern { get; set; }
	public string       ShowSound { get; protected set; }
	public string       HideSound { get; protected set; }
	public bool			DontDestroyOnHide { get; set; }

	public TState 		State { get ; set; }

	/// <summary>
	/// Reads the GameObject's own active flag, independent of State.
	/// </summary>
	public bool IsVisible {
		get {
			return this.gameObject.activeSelf;
		}
	}

	public bool IsHidden {
		get {
			return !this.IsVisible;
		}
	}

	/// <summary>
	/// Touch counts as enabled only while the object is on the Popups layer; setting it moves the
	/// object to one of the two layers.
	/// </summary>
	public bool IsTouchEnabled {
		get {
			return this.gameObject.layer == LayerMask.NameToLayer(ENABLED_LAYER);
		}
		set {
			ScreenUtil.SetLayer(this.gameObject, value ? ENABLED_LAYER : DISABLED_LAYER);
		}
	}

	private System.Action<Popup> _OnShow;
	private System.Action<Popup> _OnAfterShow;
	private System.Action<Popup> _OnHide;
	private System.Action<Popup> _OnBeforeHide;

	protected Popup() {}

	/// <summary>
	/// Deactivates the object and resets the defaults: pop-settle animation, black background at
	/// 0.8 alpha, empty pattern, and open and close sounds. Subclasses call this at the start of
	/// their own Init.
	/// </summary>
	public virtual Popup Init() {
		this.gameObject.SetActive(false);

		this.PopAnimation = TPopAnimation.PopSettle;
		this.Background = new Color(0, 0, 0, 0.8f);
		this.BackgroundPattern = string.Empty;
		this.ShowSound = "UI/cardbabies_popup_open";
		this.HideSound = "UI/cardbabies_popup_close";
		return this;
	}

	/// <summary>
	/// These default to no tween; subclasses can override them to supply one.
	/// </summary>
	public virtual AbstractGoTween PopInAnimation() {return null;}
	public virtual AbstractGoTween PopOutAnimation() {return null;}

	public virtual void Show() {
		Managers.Popup.Show(this);
	}

	public void ShowOrQueue() {
		Managers.Popup.ShowOrQueue(this);
	}

	public void ShowNext() {
		Managers.Popup.ShowNext(this);
	}

	public virtual void Hide() {
		Managers.Popup.Hide(this);
	}

	public virtual void OnShow() {
		this.State = TState.Showing;

		if (_OnShow != null) {
			_OnShow(this);
		}
	}

	public virtual void OnAfterShow() {
		// Touch is enabled only once showing finishes, and it is disabled again as soon as hiding
		// starts.
		this.IsTouchEnabled = true;
		this.State = TState.Visible;

		if (_OnAfterShow != null) {
			_OnAfterShow(this);
		}
	}

	public virtual void OnBeforeHide() {
		this.IsTouchEnabled = false;
		this.State = TState.Hiding;

		if (_OnBeforeHide != null) {
			_OnBeforeHide(this);
		}
	}

	public virtual void OnHide() {
		this.State = TState.Hidden;

		if (_OnHide != null) {
			_OnHide(this);
		}
	}

	public void setOnShow(System.Action<Popup> callback) {
		_OnShow = callback;
	}

	public void setOnHide(System.Action<Popup> callback) {
		_OnHide = callback;
	}

	public void setOnAfterShow(System.Action<Popup> callback) {
		_OnAfterShow = callback;
	}

	public void setOnBeforeHide(System.Action<Popup> callback) {
		_OnBeforeHide = callback;
	}
}

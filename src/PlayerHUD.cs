/*
 * Keeps the player's name, level, XP bar and leader portrait up to date. It subscribes to player
 * and deck update messages in Awake and removes those listeners in OnDestroy. Start draws the
 * first values without animation, and taps open the profile popup unless the owner set another
 * action.
 */
using UnityEngine;
using TMPro;
using CardBabies.Utils;
using CardBabies.Data;
using System;

public class PlayerHUD : MonoBehaviour {

	public TextMeshPro NameText;
	public tk2dSprite Portrait;
	public TextMeshPro LevelText;
	public XPProgressBar ProgressBar;
    public GameObject PlayerProfilePrefab;

    private Action _OnTap;

	void Awake()
	{
		Messenger.AddListener("PLAYER_DATA_UPDATED", updatePlayerHUD);
		Messenger.AddListener("DECK_UPDATED", updateLeaderPortrait);
	}
	
	void OnDestroy()
	{
		Messenger.RemoveListener("PLAYER_DATA_UPDATED", updatePlayerHUD);
		Messenger.RemoveListener("DECK_UPDATED", updateLeaderPortrait);
	}

    // Use this for initialization
    void Start ()
	{
		// The first fill has no animation so the bar does not slide up from empty.
		updatePlayerHUD(false);
		updateLeaderPortrait();
	}

    public void SetOnTap(Action onTap)
    {
        _OnTap = onTap;
    }

    public void OnTap()
    {
		// A tap action set by the owner replaces the default profile popup.
		if (_OnTap != null)
			_OnTap();
		else
		{
			Managers.Popup.Load<PlayerProfilePopup>(PlayerProfilePrefab).Init(0).Show();
		}
    }

	void updatePlayerHUD()
	{
		// Gives the message listener a parameterless form that always animates.
		updatePlayerHUD(true);
	}

	void updatePlayerHUD(bool animate)
	{
		NameText.text = Managers.Player.PlayerName;
        LevelText.text = Managers.Player.Level.ToString();
        // A coroutine cannot start on an inactive object, so when hidden the bar values are set
        // directly.
        if (gameObject.activeInHierarchy && animate) {
			StartCoroutine(ProgressBar.ValueTo(Managers.Player.Level, Managers.Player.XP));
		} else {
			ProgressBar.Level = Managers.Player.Level;
			ProgressBar.XP = Managers.Player.XP;
		}
	}

	void updateLeaderPortrait()
	{
		// The portrait follows the commander of the current deck, so it changes whenever the deck
		// update message is sent.
		Card leader = Managers.Card.GetCardByID(Managers.Deck.CurrentDeckCommander.CardID);
		ScreenUtil.SetSprite(Portrait, leader.LeaderPictureHUD, leader.BundleID, "LeadersBosses");
	}
}

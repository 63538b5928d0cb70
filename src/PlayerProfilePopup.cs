/*
 * Shows a player's profile: name, level and XP, PvP wins and progress, discovery counts, top deck
 * skills, cards per rarity, leader card and guild. Init picks the data source: the local managers
 * when UserID is 0 or the current player's ID, otherwise an asynchronous profile request. Both
 * paths fill the four cached data fields and call OnPlayerUpdate, which swaps the loading
 * indicator for the content and fills every widget. For the local player the leader card opens a
 * reused leader selector whose hide callback refreshes the card.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;

using UnityEngine;


public class PlayerProfilePopup : Popup {
	public GameObject Loading;
	public GameObject Content;

	public TextMeshPro PlayerName;

	public TextMeshPro LevelText;
	public XPProgressBar LevelProgressBar;

	public tk2dSprite[] TopSkills;
	public TextMeshPro PvPWinsText;
	public PvPXPProgressBar PvPXPProgressBar;
	public TextMeshPro CombosDiscoveredText;
	public TextMeshPro CardsCollectedText;
	public TextMeshPro PlayerIdText;
	public LeaderCard PlayerLeader;

	public GameObject GuildInfo;

	public List<TextMeshPro> RarityCountTexts;

	private ServiceUserData _userData;
	private ServicePVPPlayerData _pvpData;
	private ServiceCardData _commanderData;
	private ServiceGuildData _guildData;

	/// <summary>
	/// True for the local player's own profile; decides the data source and whether the leader card
	/// is clickable.
	/// </summary>
	private bool IsPlayer;

	private LeaderSelectPopup _leaderSelectPopup;

	public PlayerProfilePopup() {}

	/// <summary>
	/// The leader selector is kept alive across hides, so it is destroyed together with this popup.
	/// </summary>
	void OnDestroy() {
		if (_leaderSelectPopup != null) {
			GameObject.Destroy(_leaderSelectPopup.gameObject);
		}
	}

	public PlayerProfilePopup Init (int UserID = 0) {
		base.Init();
		IsPlayer = UserID == 0 || UserID == Managers.Player.UserID;

		Loading.SetActive(true);
		Content.SetActive(false);

		// Load LeaderSelect popup if needed
		if (_leaderSelectPopup == null) {
			_leaderSelectPopup = Managers.Popup.Load<LeaderSelectPopup>().Init();
			_leaderSelectPopup.DontDestroyOnHide = true;
			_leaderSelectPopup.setOnHide( (Popup a) => {
				updateLeaderCard();
			});
		}

		if (IsPlayer) {
			_userData = Managers.Player.UserData;
			_pvpData = Managers.Arena.PlayerPvPData;
			_commanderData = Managers.Deck.CurrentDeckCommander;
			_guildData = Managers.Guild.Guild;
			OnPlayerUpdate();
		} else {
			Managers.Player.GetPlayerProfile(UserID, (GetUserProfileResponse x) => {
				// On a failed response nothing is filled, so the loading indicator stays visible.
				if (x.Response.Result) {
					_userData = x.UserData;
					_pvpData = x.PVPData;
					_commanderData = x.CommanderData;
					_guildData = x.GuildData;
					OnPlayerUpdate();
				}
			});
		}
		return this;
	}

	private void OnPlayerUpdate() {
		Loading.SetActive(false);
		Content.SetActive(true);
		this.PlayerName.text = _userData.Name;

		// LEVEL & PROGRESS BAR
		LevelProgressBar.Level = _userData.Level;
		LevelProgressBar.XP = _userData.XP;

		// PVP STATS
		this.PvPWinsText.text = _pvpData.WinCount.ToString();
		this.PvPXPProgressBar.Init(_pvpData.Level, _pvpData.Points);

		this.CombosDiscoveredText.text = _userData.DiscoveredCombos.ToString();
		this.CardsCollectedText.text = _userData.DiscoveredCards.ToString();

		// DECK INFO
		for (var i = 0; i < this.TopSkills.Length; i++) {
			// Slots past the number of top skills hide their parent object; for example, 2 skills
			// and 3 slots leaves the third slot hidden.
			if (i < _userData.TopDeckSkills.Count) {
				this.TopSkills[i].SetSprite(
					Managers.Card.getSkillIcon(_userData.TopDeckSkills.ElementAt(i).Key)
					);
				this.TopSkills[i].transform.parent.gameObject.SetActive(true);
			} else {
				this.TopSkills[i].transform.parent.gameObject.SetActive(false);
			}
		}
		// Shows discovered combos against the total combo count, for example 12/40.
		this.CombosDiscoveredText.text 	= _userData.DiscoveredCombos  + "/" + Managers.Card.ComboCardCount;
		this.CardsCollectedText.text 	= _userData.DiscoveredCards.ToString();

		if (IsPlayer) {
			// The local player's card comes from the current deck commander and is clickable;
			// other players' cards get no click handler.
			PlayerLeader.Init(Managers.Deck.CurrentDeckCommander.BaseCard, Managers.Deck.CurrentDeckCommander.Level);
			PlayerLeader.SetOnClick(() => ShowLeaderSelectPopup());
		} else {
			PlayerLeader.Init(_commanderData.BaseCard, _commanderData.Level);
			PlayerLeader.SetOnClick(null);
		}

		// Card Rarity Counts
		for (var i = 0; i < this.RarityCountTexts.Count; i++) {
			int cardCount = 0;
			// Text index i shows rarity i + 1; a rarity missing from the dictionary shows 0
			// because TryGetValue sets the out value to its default.
			_userData.CardsByRarity.TryGetValue(i + 1, out cardCount);
			this.RarityCountTexts[i].text = cardCount.ToString();
		}

		this.PlayerIdText.text 	= "Player ID: " + _userData.UserID;

		// The Text and Badge children receive the guild name and icon; with no guild the whole
		// block is hidden.
		if (_guildData == null) {
			GuildInfo.SetActive(false);
		} else {
			GuildInfo.SetActive(true);
			GuildInfo.transform.FindChild("Text").GetComponent<TextMeshPro>().text = _guildData.Name;
			GuildInfo.transform.FindChild("Badge").GetComponent<tk2dSprite>().SetSprite(Managers.Guild.GetIcon(_guildData.Icon).Name);
		}
	}

	#region Leader Select Popup
	public void ShowLeaderSelectPopup() {
		this._leaderSelectPopup.Show();
	}

	private void updateLeaderCard() {
		// Runs when the leader selector hides and re-reads the deck commander, so the card shows
		// whatever was chosen.
		ServiceDeckCardData commander = Managers.Deck.CurrentDeckCommander;
		var card = Managers.Card.GetCardByID(commander.CardID);

		this.PlayerLeader.Init(card, commander.Level);
	}
	#endregion Leader Select Popup

	public void OnGuildClick() {
		// Does nothing when the viewed player has no guild.
		if (_guildData != null) {
			Managers.Popup.Load<GuildDetailsPopup>().Init(_guildData.GuildID).Show();
		}
	}
}

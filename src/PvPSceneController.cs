/*
 * Runs the arena screen. Awake requests an arena opponent, offsets the HUD on screens narrower
 * than 3:2, builds the fight and leaderboard popups once and keeps them alive across hides, and
 * subscribes to the two screen messages that OnDestroy removes. Start fills the level progress bar
 * and previews the next commander reward above the player's level. After SCREEN_LOADED,
 * StartRoutine shows achievements, then an optional shop or fight prompt, and broadcasts
 * SCENE_READY. The remaining public methods are button handlers that open popups.
 */
using UnityEngine;
using System.Collections;
using CardBabies;
using CardBabies.Data;
using System.Linq;
using System.Collections.Generic;

public class PvPSceneController : MonoBehaviour {
	// PUBLIC MEMBERS
	public tk2dCameraAnchor CenterHUDContainer;
	public GameObject FightPopupPrefab;
	public GameObject PlayerProfilePopupPrefab;
	public GameObject LeaderboardPopupPrefab;

	public PvPReward NextRewardLeader;

	public tk2dUIProgressBar PvPTierProgressBar;
	public PVPTierBar PvPTierIcons;

	public PvPXPProgressBar PvPProgressBar;
	
	public GuildChatButton guildChatButton;
	
	public GameObject EventButton;
	
	// PRIVATE MEMBERS
	private PvPOpponentPopup _fightPopup = null;
	/// <summary>
	/// Both popups are created once in Awake with DontDestroyOnHide, so ShowFightPopup and
	/// ShowLeaderboardPopup always reuse the same instances.
	/// </summary>
	private PvPLeaderboardPopup _leaderboardPopup = null;

	
	/// <summary>
	/// Proxy for the screen manager's touch flag, which is switched off for the length of
	/// StartRoutine.
	/// </summary>
	private bool touchEnabled {
		get { return Managers.Screen.TouchEnabled; }
		set { Managers.Screen.TouchEnabled = value; }
	}
	
	void Awake() {
        Managers.Arena.GetArenaOpponent();

		var aspectRatio = (float)Screen.width / (float)Screen.height;
		if (aspectRatio < 1.5f) {
			CenterHUDContainer.AnchorOffsetPixels = new Vector2(60, 0);
		} else {
			CenterHUDContainer.AnchorOffsetPixels = Vector2.zero;
		}
		
		_fightPopup = Managers.Popup.Load<PvPOpponentPopup>(FightPopupPrefab).Init();
		_fightPopup.DontDestroyOnHide = true;
		// Fight goes straight to combat with the default fade.
		_fightPopup.setOnFight(() => {
			Managers.Screen.NavigateTo(TScreen.Combat);
		});
		_leaderboardPopup = Managers.Popup.Load<PvPLeaderboardPopup>(LeaderboardPopupPrefab).Init();
		_leaderboardPopup.DontDestroyOnHide = true;

		Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);
		Messenger.AddListener("BACK_BUTTON_PRESSED", GoBack);
	}
	
	void Start() {
		
		var playerPvpData = Managers.Arena.PlayerPvPData;
	PvPProgressBar.Init(playerPvpData.Level, playerPvpData.Points);
		
		guildChatButton.SetOnAction(ShowGuildChatPopup);

		EventButton.SetActive(Managers.Events.CurrentEvent != null && Managers.Events.CurrentEvent.Action == 1);
		
		// get commanders that can be earned, order by pvp level, find the first one locked player can't get
		var commanders = Managers.Card.GetAttainableCommanderCards();
		// Sorting by PVPLevelReq makes the loop pick the lowest requirement strictly above the
		// player's level. For example, requirements 2, 5 and 9 at level 5 pick 9. If no commander
		// is above, NextRewardLeader is left as it is.
		commanders = commanders.OrderBy(x => Managers.Card.GetCommanderUnlockData(x.ID).PVPLevelReq).ToList();
		foreach (var card in commanders) {
			var commanderReward = Managers.Card.GetCommanderUnlockData(card.ID);
			if (commanderReward.PVPLevelReq > playerPvpData.Level) {
				NextRewardLeader.initialize(commanderReward);
				NextRewardLeader.Leader.IsLocked = false;
				break;
			}
		}
	}
	
	void OnDestroy() {
		Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);
		Messenger.RemoveListener("BACK_BUTTON_PRESSED", GoBack);
	}
	
	void OnScreenLoaded() {
		StartCoroutine(StartRoutine());
	}
	
	/// <summary>
	/// Touch stays off while achievement popups play. It is restored whatever POPUP_PROMPT holds,
	/// including values that match no case.
	/// </summary>
	IEnumerator StartRoutine() {
		touchEnabled = false;

		// check for new achievements
		yield return StartCoroutine(Managers.Achievement.ShowCompletedAchievements());
		
		// check for pop-ups to play
		if (Managers.Screen.ScreenParams.ContainsKey("POPUP_PROMPT")) {
			switch (Managers.Screen.ScreenParams["POPUP_PROMPT"]) {
				case "SHOP_PROMPT":
					// This suggestion popup is built and shown here.
					var popup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Shop");
					popup.setOnAction(x => {
						Managers.Popup.Load<ShopPopup>().Init(0, "shop", "home_screen").ShowOrQueue();
					});
					popup.Show();
					Managers.Player.SessionEventAdd("SHOP_PROMPT");
					break;
				// Reopens the kept fight popup instead of building a new one.
				case "PVP_FIGHT_PROMPT":
					ShowFightPopup();
					break;
			}
		}
	
		touchEnabled = true;
		
		Messenger.Broadcast("SCENE_READY");
	}
	
	public void GoBack() {
		Managers.Screen.NavigateTo(TScreen.Home);
	}
	
	public void ShowGuildChatPopup() {
		KongregateAPI api = KongregateAPI.GetAPI();
		api.Mobile.OpenKongregateWindow("guild_chat");
	}
	
	public void ShowComingSoonPopup() {
		Managers.Popup.Load<CallToActionPopup>().Init("Coming Soon!", "This feature is coming soon...", "OK").Show();
	}
	
	public void ShowFightPopup() {
		_fightPopup.Show();
	}
	
	public void ShowPlayerProfilePopup() {
		var popup = Managers.Popup.Load<PlayerProfilePopup>(PlayerProfilePopupPrefab).Init(0);
		popup.Show();
	}
	
	public void ShowLeaderboardRankings() {
		ShowLeaderboardPopup((int)PvPLeaderboardPopup.eTabType.Rankings);
	}
	
	public void ShowLeaderboardMilestones() {
		ShowLeaderboardPopup((int)PvPLeaderboardPopup.eTabType.Milestones);
	}
		
	/// <summary>
	/// The popup is shown before the tab is selected. tabIndex is an eTabType value cast to int.
	/// </summary>
	public void ShowLeaderboardPopup(int tabIndex) {
		_leaderboardPopup.Show();
		_leaderboardPopup.ShowTab(tabIndex);
	}
	
	public void ShowQuestsPopup() {
		Managers.Achievement.ShowQuestsPopup();
	}

	public void ShowShopPopup() {
		var popup = Managers.Popup.Shop(0, "prompt", "pvp_screen");
		popup.Show();
	}
	
	public void ShowEventPopup() {	
		EventInfoPopup popup = Managers.Popup.Load<EventInfoPopup>().Init();
		popup.Show();
	}
}

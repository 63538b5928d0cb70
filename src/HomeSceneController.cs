/*
 * Runs the home screen. Start registers the messenger listeners, shows the UI only once the intro
 * tutorial is complete, wires the guild buttons, prebuilds reusable options and items popups, and
 * picks the menu characters. After SCREEN_LOADED, a coroutine shows completed achievements, claims
 * any finished event's rewards and optionally opens the shop. It then re-enables touch and
 * broadcasts SCENE_READY. Many of the public button handlers first call TrackFirstClick, which
 * sends one navigation analytics event per install.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using CardBabies.Data;

public class HomeSceneController : MonoBehaviour 
{
    public const int INTRO_TUTORIAL_ID = 1;	
	public const int FIRST_COMBAT_TUTORIAL_ID = 2;	
    
    public GameObject UIContainer;
    public GuildButton guildButton;
    public GuildChatButton guildChatButton;

    public GameObject OptionsPopupPrefab;
    public GameObject ItemsPopupPrefab;
    public GameObject EventNewsPopupPrefab;
	public GameObject GuildPopupPrefab;
    public GameObject JoinGuildPopupPrefab;
    
    public MainMenuCharacter Character1;
    public MainMenuCharacter Character2;
    
    bool showEventNewsPopup;

    /// <summary>
    /// Cached popup instances. Those created with DontDestroyOnHide set are reused across repeated
    /// Show calls instead of being loaded again.
    /// </summary>
    EventNewsPopup _eventNewsPopup;
    OptionsPopup _optionsPopup;
    ItemsPopup _itemsPopup;
    JoinGuildPopup _joinGuildPopup;
    GuildPopup _guildPopup;

    public bool touchEnabled
    {
        get {
            return Managers.Screen.TouchEnabled;
        }
        set {
            Managers.Screen.TouchEnabled = value;
        }
    }
    
    void Start () 
    {
		Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);
        Messenger.AddListener("BACK_BUTTON_PRESSED", ShowExitPopup);
        Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
		Messenger.AddListener("DISPLAY_SHOP", GoToShop);
		
		// Until the intro tutorial is complete, the home UI stays hidden.
		UIContainer.SetActive(Managers.Tutorial.IsTutorialComplete(INTRO_TUTORIAL_ID));		
		
		// If the first combat tutorial has finished but tutorial 2 is not yet marked complete, it
		// is completed here and the HomeScreen scene opening is reported to the tutorial manager.
		if (Managers.Tutorial.IsFirstCombatTutorialComplete() && !Managers.Tutorial.IsTutorialComplete(FIRST_COMBAT_TUTORIAL_ID))
		{
			Managers.Tutorial.AutoCompleteTutorial(FIRST_COMBAT_TUTORIAL_ID);
			Managers.Tutorial.EventTriggered("sceneOpen", "HomeScreen");
		}

        KongregateAPI api = KongregateAPI.GetAPI();
        if (api != null && api.IsReady())
        {
            api.Mobile.ButtonHide();
        }
        
        guildButton.SetOnAction(ShowGuildPopup);
        guildButton.SetOnNoGuildAction(ShowJoinGuildPopup);
        guildChatButton.SetOnAction(ShowGuildChatPopup);
		
		// Both popups are loaded once per screen visit and kept. ShowItemsPopup repeats Init(-1)
		// before every Show.
		_optionsPopup = Managers.Popup.Load<OptionsPopup>(OptionsPopupPrefab).Init(false);
        _optionsPopup.DontDestroyOnHide = true;
        _itemsPopup = Managers.Popup.Load<ItemsPopup>(ItemsPopupPrefab).Init(-1);
        _itemsPopup.DontDestroyOnHide = true;
        
        LoadCharacters();
    }

	void OnDestroy()
	{
        Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);
        Messenger.RemoveListener("BACK_BUTTON_PRESSED", ShowExitPopup);
        Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
		Messenger.RemoveListener("DISPLAY_SHOP", GoToShop);
		
	}
	
	private void OnScreenLoaded()
	{
		StartCoroutine(StartRoutine());
	}

	IEnumerator StartRoutine()
	{
        touchEnabled = false;
        yield return StartCoroutine(Managers.Achievement.ShowCompletedAchievements());
        int EventID = Managers.Events.EventWithUnclaimedRewards();
        if (EventID > 0)
		{
			ClaimEventRewardsResponse response = null;
			// The claim call is yielded as a coroutine, and its callback stores the response. The
			// reveal popup is built only if the claim reports success.
			yield return Managers.Events.ClaimEventRewards(EventID, r => response = r);
			yield return null; // pause between claiming and popup
			if (response.Response.Result)
			{
				string title = "Event Reward";
				string message = "You earned a reward for the event!";
				
				List<int> cardIDs = new List<int>();
				List<int> cardLevels = new List<int>();
				foreach (var reward in response.rewards)
				{
					cardIDs.Add(reward.ID);
					cardLevels.Add(reward.Level);
				}

				Managers.Popup.Load<RevealCardsPopup>().Init(title, message, cardIDs).Show();
			}
        }
        yield return null;
        
        if (showEventNewsPopup)
        {
            ShowEventPopup();
            showEventNewsPopup = false;
        }
        
        yield return null;
        
        // A DISPLAY_SHOP screen parameter opens the shop only after the earlier steps of this
        // routine have run. The DISPLAY_SHOP message opens it directly through the listener.
        if (Managers.Screen.ScreenParams.ContainsKey("DISPLAY_SHOP"))
		{
			GoToShop();
        }
        
        touchEnabled = true;
        Messenger.Broadcast("SCENE_READY");
    }

    /// <summary>
    /// Tries up to 50 random entries. An entry is skipped if either of its characters needs a
    /// bundle ID above zero that is not cached; for example, bundle IDs 0 and 7 with 7 not cached
    /// cause a retry. The first accepted entry sets up both characters, and if all 50 tries fail
    /// neither character is initialised.
    /// </summary>
    void LoadCharacters()
    {
        List<ServiceMenuCharacterData> characters = Managers.Player.ConfigData.MenuCharacters;
        for(int i = 0; i < 50; i++)
        {
            int charNum = UnityEngine.Random.Range(0, characters.Count);
            if (characters[charNum].Character1_BundleID > 0 && !Managers.Assets.isBundleCached(characters[charNum].Character1_BundleID))
                continue;
            if (characters[charNum].Character2_BundleID > 0 && !Managers.Assets.isBundleCached(characters[charNum].Character2_BundleID))
                continue;
            
            Debug.Log("Menu characters: " + characters[charNum].Character1 + ", " + characters[charNum].Character2);
            
            Character1.Init(characters[charNum].Character1, characters[charNum].Character1_BundleID, false);
            Character2.Init(characters[charNum].Character2, characters[charNum].Character2_BundleID, true);
            
            break;
        }
    }

    private void OnTutorialAction(TutorialAction action)
    {        
        switch(action.Name)
        {
            case "showCoppaCompliance":
                ShowCOPPACompliancePopup();
                break;
            case "openShop":
                GoToShop();
                break;
            case "showQuestsPrompt":
                Managers.Mission.ActivateTutorialMissions();
                break;
            case "openQuests":
                ShowQuestsPopup();
                break;
            default:
                // do nothing, this action isn't intended for this screen.
                break;
        }
    }

	/// <summary>
	/// While tutorial missions are active, the current tutorial mission starts directly with touch
	/// disabled. Success moves to Combat, and failure re-enables touch on this screen.
	/// </summary>
	public void OnAdventureClick()
	{	
		TrackFirstClick("pve_screen");	
		if (Managers.Mission.TutorialMissionsActive) // Launch tutorial mission directly
		{
			touchEnabled = false;
            Managers.Mission.StartMission(Managers.Mission.CurrentTutorialMissionID, x => 
			{
				if (x.Response.Result)
				{
					Managers.Screen.NavigateTo(TScreen.Combat);
				}
				else
				{
					touchEnabled = true;
				}
			});
		}
		else
		{
			GoToMap();
		}
    }

	public void GoToMap() { Managers.Screen.NavigateTo(TScreen.Map); }
	public void GoToEditDeck() { TrackFirstClick("edit_deck");Managers.Screen.NavigateTo(TScreen.EditDeck); }
	public void GoToPvP() { TrackFirstClick("pvp_screen");Managers.Screen.NavigateTo(TScreen.PvP); }
	public void GoToShop() { TrackFirstClick("shop");Popup popup = Managers.Popup.Shop(0,"shop","home_screen"); popup.Show(); }
	public void GoToUpgrade() { TrackFirstClick("upgrade");Managers.Screen.NavigateTo(TScreen.Upgrade); }
	public void GoToResearch() { TrackFirstClick("research");Managers.Screen.NavigateTo(TScreen.Research); }
    
    public void ShowOptionsPopup() 
    {
		TrackFirstClick("options");
		_optionsPopup.Show(); 
	}
    public void ShowQuestsPopup()
    {
        TrackFirstClick("quest");
        Managers.Achievement.ShowQuestsPopup();
    }
	public void ShowItemsPopup()
    {
        // The same cached instance is re-initialised before each Show.
        _itemsPopup.Init(-1);
        _itemsPopup.Show();
    }
    public void ShowEventPopup()
    {
        _eventNewsPopup.Show();
    }
    public void ShowGuildPopup()
    {
        TrackFirstClick("guild");
        // Loaded on first use and kept for later opens.
        if (_guildPopup == null)
        {
            _guildPopup = Managers.Popup.Load<GuildPopup>(GuildPopupPrefab).Init();
            _guildPopup.DontDestroyOnHide = true;
        }
        _guildPopup.Show();
    }
    public void ShowJoinGuildPopup()
    {
        if (_joinGuildPopup == null)
        {
            _joinGuildPopup = Managers.Popup.Load<JoinGuildPopup>(JoinGuildPopupPrefab);
            _joinGuildPopup.Init();
            // After a join, the message says created or joined depending on PlayerIsLeader and
            // leads into ShowGuildPopup. Clearing DontDestroyOnHide means this popup is no longer
            // kept once it next hides.
            _joinGuildPopup.setOnJoinAction(() => {
                if (Managers.Guild.PlayerIsLeader)
					Managers.Popup.Message("You successfully created the guild " + Managers.Guild.Guild.Name + "!", null, x => ShowGuildPopup(), 4f);
                else
					Managers.Popup.Message("You successfully joined the guild " + Managers.Guild.Guild.Name + "!", null, x => ShowGuildPopup(), 4f);
				Managers.Achievement.recordGuildJoined();
                _joinGuildPopup.DontDestroyOnHide = false;
            });
            _joinGuildPopup.DontDestroyOnHide = true;
        }
        _joinGuildPopup.Show();
        
    }
    public void ShowGuildChatPopup()
    {
        KongregateAPI api = KongregateAPI.GetAPI();
        if (api != null && api.IsReady())
        {
            api.Mobile.OpenKongregateWindow("guild_chat");
        }
    }

	public void ShowKongPopup()
	{
		TrackFirstClick("kong_panel");
		KongregateAPI api = KongregateAPI.GetAPI();
        if (api != null && api.IsReady())
        {
            api.Mobile.OpenKongregateWindow();
        }
	}

    public void ShowCOPPACompliancePopup()
    {
        var popup = Managers.Popup.Load<COPPACompliancePopup>().Init("game_load");
		
		// The tutorial only learns about the popup closing if a tutorial was active when the popup
		// opened.
		if (Managers.Tutorial.IsActive)
		{
			popup.setOnHide(a => {
				Managers.Tutorial.EventTriggered("coppaComplianceComplete");
			});
		}
        
        popup.Show();
    }
    
    public void ShowComingSoonPopup()
    {
        var popup = Managers.Popup.Load<CallToActionPopup>().Init("Coming Soon!", "This feature is coming soon...", "OK");
        popup.Show();
    }
    
    public void ShowExitPopup()
    {
        Popup popup = Managers.Popup.Load<CallToActionPopup>();
		(popup as CallToActionPopup).Init("Quit Game?", "Are you sure you want to quit?", "Yes, Quit");
		(popup as CallToActionPopup).setOnAction(x => Application.Quit());
        popup.Show();
    }

    private void showSaleItem(ServiceStoreItemData item)
    {
		Popup popup = Managers.Popup.Load<SaleItemPopup>().Init(item, "home_screen");
		popup.Show();
    }


	/// <summary>
	/// The PlayerPrefs flag tutorial_click limits this to one analytics event. While a tutorial is
	/// active or TutorialSetting is 1, the method returns without setting the flag, so the first
	/// tap afterwards is still counted. For example, a first tap on Upgrade sends nav_element_name
	/// "upgrade", and later taps send nothing.
	/// </summary>
	protected void TrackFirstClick(string clickTarget)
	{
		bool firstClick = PlayerPrefs.GetInt("tutorial_click", 0) == 1;
		if (firstClick || Managers.Tutorial.IsActive || Managers.Player.TutorialSetting == 1)
			return;

		PlayerPrefs.SetInt("tutorial_click", 1);
		Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object>{
				{ "nav_element_name", clickTarget },
				{ "origin", "tutorial_end" },
				{ "result", "navigation" }
		});
	}
}

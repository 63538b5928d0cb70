/*
 * Runs the map screen for the current event. Start binds the nodes in MapNodes, in order, to the
 * missions of the event's first campaign and gives each node a tap handler. When SCREEN_LOADED
 * arrives, a coroutine shows completed achievements and claims milestone rewards. It then sets the
 * lock and highlight state of each node, plays the unlock tween for a newly unlocked mission,
 * shows any post-battle suggestion popup and broadcasts SCENE_READY. Tapping an unlocked node
 * opens a boss popup, which either plays speech or starts the mission and navigates to combat.
 * Update ends the screen if the event expires.
 */
using UnityEngine;
using CardBabies.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using static DorvaDex.AbstractManagers;

public class EventMapSceneController : MonoBehaviour
{
    public TMPro.TextMeshPro CampaignNameText;
	public GameObject UIContainer;
	/// <summary>
	/// Index order matters. Start gives node i the i-th mission of the campaign, and StartRoutine
	/// sets each node's PreviousNode to the node one index earlier.
	/// </summary>
	public MapNodeView[] MapNodes;
	
	public GameObject BossSelectPopupPrefab;

	public const string PARAM_POPUP = "Popup";
	public const string PARAM_ARENA_POPUP = "ArenaPopup";
	public const string PARAM_RESEARCH_POPUP = "ResearchPopup";
	public const string PARAM_UPGRADE_POPUP = "UpgradePopup";
	public const string PARAM_SHOP_POPUP = "ShopPopup";
	public const string PARAM_SHOP_PROMPT = "ShopPrompt";
	public const string PARAM_EDIT_DECK_POPUP = "EditDeckPopup";
	public const string PARAM_OUTRO = "Outro";

	public bool touchEnabled
	{
		get{
			return Managers.Screen.TouchEnabled;
		}
		set{
			Managers.Screen.TouchEnabled = value;
		}
	}
	
	void Start()
	{	
		// StartRoutine reads the MissionID values that Start writes below, so it depends on Start
		// having run before SCREEN_LOADED arrives. Both listeners are removed again in OnDestroy.
		Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);
		Messenger.AddListener("BACK_BUTTON_PRESSED", GoBack);

		CurrentEvent = Managers.Events.CurrentEvent;
		
		int idx = 0;
		// Only the first campaign of the event is mapped. With 12 missions and 10 nodes, the loop
		// breaks after the tenth mission, so the last two missions get no node.
		foreach (Mission mission in Managers.Mission.CampaignMissions(CurrentEvent.Campaigns[0]))
		{
			MapNodes[idx].CampaignID = Managers.Events.CurrentEvent.Campaigns[0];
			MapNodes[idx].MissionID = mission.ID;
			MapNodes[idx].IsFirstMissionInCampaign = (idx==0);
			Card card = Managers.Card.GetCardByID(mission.CommanderID);
			MapNodes[idx].Picture = card.LeaderPictureNode;
			
			// The handler uses the IDs the node passes back rather than idx. A null
			// UnlockedMissionData means the mission is not yet playable, and the message then
			// depends on whether the whole campaign is locked.
			MapNodes[idx].SetOnAction((missionID, campaignID) => 
			{
				ServiceMissionData missionData = Managers.Mission.UnlockedMissionData(missionID);
				
                if (missionData != null)
                {
                    ShowMissionPopup(missionID);
                }
                else
                {
                    string message = Managers.Mission.IsCampaignLocked(campaignID) ? "Complete previous campaigns to unlock this location." : "Complete previous missions to unlock this mission.";

                    Managers.Popup.Message(message, x => touchEnabled = false, x => touchEnabled = true, 4);
                }
            });

			// Pre-increment and then compare: with 10 nodes, idx reaches 10 after the tenth
			// mission and the loop stops before MapNodes[10] is read.
			if (++idx >= MapNodes.Length)
			{
				break;
            }
        }
        
        ShowCampaignTitle(CurrentEvent.Campaigns[0]);
    }

    /// <summary>
    /// Input stays off from the moment the boss popup starts hiding. The half-second wait lets the
    /// hide finish, and the speech callback reopens a fresh popup for the same mission before touch
    /// is re-enabled.
    /// </summary>
    IEnumerator AutoCloseMissionPopupAndPlayMissionCutscene(BossSelectPopup popup, Mission m, bool showIntro, bool showOutro)
	{
		touchEnabled = false;
		popup.Hide();
		yield return new WaitForSeconds(0.5f);
		PlayMissionCutscene(m, showIntro, showOutro, () => {
			ShowMissionPopup(m.ID);
			touchEnabled = true;
		});
	}
	
	void Update()
	{
		// check if event has ended		
		if (CurrentEvent != null && !CurrentEvent.Permanent && CurrentEvent.EndTime <= GameTime.seconds)
		{
			CurrentEvent = null;
			var popup = Managers.Popup.Load<CallToActionPopup>().Init("Event Over", "This event is over now.\nRewards will be given out shortly.", "OK");
			popup.setOnHide(x => NavigateTo(TScreen.Home));
			popup.setOnAction(x => x.Hide());
			popup.ShowOrQueue();
		}
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("BACK_BUTTON_PRESSED", GoBack);
		Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);
	}
	
	private void OnScreenLoaded()
	{
		StartCoroutine(StartRoutine());
	}
	
	IEnumerator StartRoutine()
	{		
		touchEnabled = false;
		yield return StartCoroutine(Managers.Achievement.ShowCompletedAchievements());
		// The wait flag is raised before the request and lowered either when the claim reports
		// failure or after the reveal popup has finished its rewards. The loop below polls it once
		// per frame.
		bool wait = false;
		
		if (Managers.Events.HasUnclaimedMilestoneRewards(CurrentEvent.EventID))
		{	
			wait = true;
			Managers.Events.ClaimMilestoneRewards(CurrentEvent.EventID, (response) =>
			{
				if (!response.Response.Result) {
					wait = false;
					return;
				}

				string title = "Event Milestone Reward";
				string message = "You earned a milestone reward!";
				List<int> cardIDs = new List<int>();
				List<int> cardLevels = new List<int>();
				foreach (var reward in response.rewards)
				{
					cardIDs.Add(reward.ID);
					cardLevels.Add(reward.Level);
				}
				var popup = Managers.Popup.Load<RevealCardsPopup>().Init(title, message, cardIDs);
				popup.setOnAfterRewards(a => wait = false);
				popup.Show();
			});
		}
		
		while (wait)
		{
			yield return null;
		}
		
		Dictionary<int, MapNodeView> nodeDict = new Dictionary<int, MapNodeView>();
		int lastMissionID = 0;
		for (int i = 0; i < MapNodes.Length; ++i)
		{
			// Only the first node for each MissionID is kept, for example nodes that never got a
			// mission in Start and keep the same default.
			if (!nodeDict.ContainsKey(MapNodes[i].MissionID)) nodeDict.Add(MapNodes[i].MissionID, MapNodes[i]);
			if (i > 0)
			{
				MapNodes[i].PreviousNode = MapNodes[i - 1];
			}
			Mission mission = Managers.Mission.GetMission(MapNodes[i].MissionID);
            
			ServiceMissionData missionData = Managers.Mission.UnlockedMissionData(MapNodes[i].MissionID);
			MapNodes[i].IsHighlighted = false;
			if (missionData == null)
			{
				MapNodes[i].IsLocked = true;
			}
			else
			{
				// An unlocked mission is still shown locked if it is the mission that has just
				// been unlocked, because the block below plays UnlockTween on that node. For
				// example, with missions 101, 102 and 103 where 102 has just been unlocked: 101 is
				// open and sets lastMissionID to 101, 102 stays locked for now, and 103 has no
				// data, so it is locked.
				MapNodes[i].IsLocked = MapNodes[i].MissionID == Managers.Mission.UnlockedMissionID;
				if (!MapNodes[i].IsLocked)
					lastMissionID = (MapNodes[i].MissionID);
			}
		}
		
		// The node of the previously recorded LastMissionID is preferred. Otherwise the last open
		// node in array order is used.
		MapNodeView highlightedNode = nodeDict.ContainsKey(Managers.Mission.LastMissionID) ? nodeDict[Managers.Mission.LastMissionID] : nodeDict[lastMissionID];
		// The just-unlocked node takes the highlight and is tweened open. It is then stored as
		// LastMissionID, so the next visit highlights it without replaying the tween.
		if (nodeDict.ContainsKey(Managers.Mission.UnlockedMissionID))
		{
			yield return new WaitForSeconds(0.5f);
			highlightedNode = nodeDict[Managers.Mission.UnlockedMissionID];
			var unlockTween = highlightedNode.UnlockTween();
			unlockTween.play();
			yield return new WaitForSeconds(unlockTween.duration);
			Managers.Mission.LastMissionID = Managers.Mission.UnlockedMissionID;
        }
        
        Popup suggestionPopup = null;
		// The POPUP_PROMPT screen parameter selects the suggestion popup. Unknown values leave
		// suggestionPopup null, and a popup built here is shown only after the highlight is set.
		if (Managers.Screen.ScreenParams.ContainsKey("POPUP_PROMPT"))
		{
			switch(Managers.Screen.ScreenParams["POPUP_PROMPT"])
			{
				case "SHOP_PROMPT":
					suggestionPopup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Shop", false);
                    (suggestionPopup as PostBattleSuggestionPopup).setOnAction(x => {
						var shopPopup = Managers.Popup.Load<ShopPopup>().Init(0, "shop", "home_screen");
						shopPopup.ShowOrQueue();
                    });
                    break;
                case "RESEARCH_PROMPT":
					suggestionPopup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Research", false);
                    (suggestionPopup as PostBattleSuggestionPopup).setOnAction(x => NavigateTo(TScreen.Research));
                    break;
                case "UPGRADE_PROMPT":
					suggestionPopup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Upgrade", false);
                    (suggestionPopup as PostBattleSuggestionPopup).setOnAction(x => NavigateTo(TScreen.Upgrade));
                    break;
				case "ARENA_PROMPT":
					suggestionPopup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Arena", false);
                    (suggestionPopup as PostBattleSuggestionPopup).setOnAction(x => NavigateTo(TScreen.PvP));
                    break;
            }
        }

        // Clearing this means the unlock tween for a mission plays only once.
        Managers.Mission.UnlockedMissionID = 0;
		
		highlightedNode.IsHighlighted = true;
		if (suggestionPopup != null)
		{
			suggestionPopup.Show();
		}
		
		touchEnabled = true;
		Messenger.Broadcast("SCENE_READY");
    }
    
    void ShowMissionPopup(int missionID)
    {
        var popup = Managers.Popup.Load<BossSelectPopup>(BossSelectPopupPrefab).Init(missionID);
        popup.setOnPlayCutscene((m, showIntro, showOutro) => 
        {
            StartCoroutine(AutoCloseMissionPopupAndPlayMissionCutscene(popup, m, showIntro, showOutro));
        });
        
        popup.setOnStartBattle((id) => 
        {
            // The hide callback is attached before Hide is called, so the intro check and
            // StartMission run only after the boss popup has hidden. An unseen intro without
            // speech is marked seen straight away.
            popup.setOnHide((p) => {
                touchEnabled = false;
                if (Managers.Mission.IsUnseenMissionIntro(id))
                {
                    Mission m = Managers.Mission.GetMission(id);
                    if (m.IntroSpeech != null)
                    {
                        ShowMissionIntroPopup(m);
                    }
                    else
                    {
                        Managers.Mission.MarkSeenMissionIntro(id);
                        StartMission(id);
                    }
                }
                else 
                {
                    StartMission(id);
                }
            });
            
            popup.Hide();
        });
        popup.Show();
    }

    void ShowMissionIntroPopup(Mission m)
    {
        CharacterSpeechPopup popup = Managers.Popup.Load<CharacterSpeechPopup>().Init(m.IntroSpeech.Lines, true);
        popup.setOnShow(x => {
            UIContainer.SetActive(false);
            touchEnabled = false;
        });
        popup.setOnAction(()=>
        {
            Managers.Mission.MarkSeenMissionIntro(m.ID);
            StartMission(m.ID);
        });
        popup.Show();
    }

    /// <summary>
    /// The first popup shows the intro lines when showIntro is true and the outro lines otherwise.
    /// Only when both flags are true does the outro follow in a second popup. UIContainer is hidden
    /// when the first popup shows and restored when the last popup hides, just before the callback
    /// runs.
    /// </summary>
    void PlayMissionCutscene(Mission m, bool showIntro, bool showOutro, Action callback = null)
    {
        CharacterSpeechPopup introPopup = Managers.Popup.Load<CharacterSpeechPopup>().Init(showIntro ? m.IntroSpeech.Lines : m.OutroSpeech.Lines);
        introPopup.setOnShow(x => {
            UIContainer.SetActive(false);
        });
        introPopup.setOnHide(x => 
        {
            if (showIntro && showOutro) {
                CharacterSpeechPopup outroPopup = Managers.Popup.Load<CharacterSpeechPopup>().Init(m.OutroSpeech.Lines);
                outroPopup.setOnHide(y => 
                {
                    UIContainer.SetActive(true);
                    callback?.Invoke();
                });
                outroPopup.Show();
            }
            else
            {
                UIContainer.SetActive(true);
                callback?.Invoke();

            }
        });
        introPopup.Show();
    }
    
    private void StartMission(int missionID)
    {
        Managers.Mission.StartMission(missionID, (response) =>
        {
            NavigateTo(TScreen.Combat);
        });
    }
    
    public void GoBack()
    {
        Managers.Screen.NavigateTo(TScreen.Home);
	}
    
    public void GoToShop()
    {
        var popup = Managers.Popup.Load<ShopPopup>().Init(0, "shop", "home_screen");
        popup.Show();
    }
    
    public void ShowInfoPopup()
    {
        var popup = Managers.Popup.Load<EventInfoPopup>().Init();
        popup.Show();
    }
    
    public void ShowComingSoonPopup()
    {
        var popup = Managers.Popup.Load<CallToActionPopup>().Init("Coming Soon!", "This feature is coming soon...", "OK");
        popup.Show();
    }

    void NavigateTo(TScreen screen, Dictionary<string, string> screenParams = null)
    {
        Managers.Screen.NavigateTo(screen, screenParams);
    }

	void ShowCampaignTitle(int campaignID)
    {
        CardBabies.Data.Campaign currentCampaign = Managers.Mission.GetCampaign(campaignID);
        CampaignNameText.text = currentCampaign.Name;
    }

    ServiceEventData CurrentEvent;
}

/*
 * Drives the campaign map screen. Start drops campaigns for which IsLTECampaign is true, picks the
 * campaign to show, wires up the map scroller, the shared mission popup and three message
 * listeners, and OnDestroy removes those same listeners. When SCREEN_LOADED arrives, StartRoutine
 * blocks touch, plays node unlocks and achievements, shows at most one post-battle prompt, clears
 * the one-shot unlock and mastery values, and broadcasts SCENE_READY. Tapping an unlocked node
 * opens BossSelectPopup. Starting a battle asks the mission manager to start the mission, keeps
 * the current map pieces across the scene load, slides the HUD away and enters combat without a
 * fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardBabies;
using CardBabies.Data;

public class MapSceneController : MonoBehaviour {
	/// <summary>
	/// Keys into Managers.Screen.ScreenParams. Start parses the campaign key with int.TryParse.
	/// </summary>
	public const string PARAM_OUTRO = "PARAM_OUTRO";
	public const string PARAM_CAMPAIGN_ID = "PARAM_CAMPAIGN_ID";

	// PUBLIC
	public tk2dCameraAnchor CenterHUDContainer;
	public GameObject UIContainer;
	public LTEButton LimitedEventButton;
	public MapScroller Scroller;

	/// <summary>
	/// Optional. StartMission tweens it to local position (0,-2,0) only when it is assigned.
	/// </summary>
	public Transform Vortex;
	public GuildChatButton guildChatButton;
	/// <summary>
	/// A single scene instance that Start registers and keeps alive on hide, so every mission tap
	/// reuses it through Init.
	/// </summary>
	public BossSelectPopup BossSelectPopup;
	
	/// <summary>
	/// Proxy for the screen manager's touch flag, so writing it affects input for the whole screen
	/// and not just this controller.
	/// </summary>
	public bool touchEnabled {
		get { return Managers.Screen.TouchEnabled; }
		set { Managers.Screen.TouchEnabled = value; }
	}
	
	void Start() {
		// Screens narrower than 3:2 get the centre HUD offset by 60 pixels on x. For example, 4:3
		// gives 1.33 and is offset, while 16:9 gives 1.78 and uses no offset.
		var aspectRatio = (float)Screen.width / (float)Screen.height;
		if (aspectRatio < 1.5f) {
			CenterHUDContainer.AnchorOffsetPixels = new Vector2(60, 0);
		} else {
			CenterHUDContainer.AnchorOffsetPixels = Vector2.zero;
		}

		LimitedEventButton.SetOnTap( () => {
			NavigateTo(TScreen.EventMap);	
		});

		// Event campaigns are left out here, so both the scroller and campaigns[0] below see only
		// regular campaigns.
		var campaigns =
			Managers.Mission.GetCampaigns().FindAll((x) => { return !Managers.Mission.IsLTECampaign(x.ID); });
		// Check playerpref for last mission
		var campaignId = Managers.Mission.CurrentCampaignID;
		// A campaign ID passed in the screen params overrides the stored current campaign. A
		// missing key or a non-numeric value keeps the stored one.
		int outCampaignId;
		if (Managers.Screen.ScreenParams.ContainsKey(PARAM_CAMPAIGN_ID) &&
		    int.TryParse(Managers.Screen.ScreenParams[PARAM_CAMPAIGN_ID], out outCampaignId))
		{
			campaignId = outCampaignId;
		}

		// After a mission unlock, the stored current campaign moves to whichever regular campaign
		// contains that mission. The local campaignId chosen above is left as it is.
		if (Managers.Mission.UnlockedMissionID > 0) {
			Campaign nextCampaignMap = campaigns.Find(x => x.Missions.Contains(Managers.Mission.UnlockedMissionID));
			if (nextCampaignMap != null) {
				Managers.Mission.CurrentCampaignID = nextCampaignMap.ID;
			}
		}

		// Initialize MapScroller
		Scroller.Init(campaigns, campaignId, Managers.Mission.UnlockedMissionID, Managers.Mission.IncreasedMissionMastery);
		// Missions that have unlocked data open the popup. Otherwise the message says whether the
		// whole campaign or only the mission is still locked.
		Scroller.SetOnMapNodeTap((missionID, campaignID) => {
			ServiceMissionData missionData = Managers.Mission.UnlockedMissionData(missionID);
			if (missionData != null) {
				ShowMissionPopup(missionID);
			} else {
				string result = Managers.Mission.IsCampaignLocked(campaignID) ? "Complete previous campaigns to unlock this location." : "Complete previous missions to unlock this mission.";
				Managers.Popup.Message(result);
			}
		});

		// Registers the scene popup with the popup manager and initialises it on the first mission
		// of the first campaign. This needs at least one regular campaign that has at least one
		// mission.
		Managers.Popup.Add<BossSelectPopup>(BossSelectPopup.gameObject).Init(campaigns[0].Missions[0]);
		// Kept after hiding so that ShowMissionPopup and the auto routines can reinitialise the
		// same instance.
		BossSelectPopup.DontDestroyOnHide = true;
		// A cutscene request closes the popup, plays the speech, and then reopens the popup on the
		// same mission.
		BossSelectPopup.setOnPlayCutscene((m, showIntro, showOutro) => {
			StartCoroutine(AutoCloseMissionPopupAndPlayMissionCutscene(m, showIntro, showOutro));
		});


		guildChatButton.SetOnAction(ShowGuildChatPopup);
		
		// These subscriptions go through a static messenger, so each one is paired with a removal
		// in OnDestroy.
		Messenger.AddListener("BACK_BUTTON_PRESSED", GoBack);
		Messenger<int>.AddListener("MAP_SCROLL_TO_CAMPAIGN", GoToCampaign);
		Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);		
	}
	
	void OnDestroy() {
		Messenger.RemoveListener("BACK_BUTTON_PRESSED", GoBack);
		Messenger<int>.RemoveListener("MAP_SCROLL_TO_CAMPAIGN", GoToCampaign);
		Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);		
	}
	
	void OnScreenLoaded() {
		StartCoroutine(StartRoutine());
	}
	
	/// <summary>
	/// Each step waits for the previous one, so unlock animations, achievement popups and the
	/// prompt never overlap. Touch stays off until all of them are done.
	/// </summary>
	IEnumerator StartRoutine() {
		// disable ui input
		touchEnabled = false;

		// unlock sequence for new nodes
		yield return StartCoroutine(Scroller.UnlockRoutine());
		
		// check for new achievements
		yield return StartCoroutine(Managers.Achievement.ShowCompletedAchievements());

		Popup popup = null;
		// The rate-us popup takes priority over the requested suggestion whenever CheckRateUsPopup
		// returns one. A prompt value that is not listed shows nothing.
		if (Managers.Screen.ScreenParams.ContainsKey("POPUP_PROMPT")) {
			popup = CheckRateUsPopup();
			if (popup == null) {
				switch (Managers.Screen.ScreenParams["POPUP_PROMPT"]) {
					case "SHOP_PROMPT":
						// Each case builds a suggestion popup whose action leads to the named
						// feature, and records the prompt name as a session event.
						popup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Shop");
						((PostBattleSuggestionPopup)popup).setOnAction(x => {
							Managers.Popup.Load<ShopPopup>().Init(0, "shop", "home_screen").ShowOrQueue();
						});
						Managers.Player.SessionEventAdd("SHOP_PROMPT");
						break;
					case "RESEARCH_PROMPT":
						popup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Research");
						((PostBattleSuggestionPopup)popup).setOnAction(x => {
							NavigateTo(TScreen.Research);
						});
						Managers.Player.SessionEventAdd("RESEARCH_PROMPT");
						break;
					case "UPGRADE_PROMPT":
						popup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Upgrade");
						((PostBattleSuggestionPopup)popup).setOnAction(x => {
							NavigateTo(TScreen.Upgrade);
						});
						Managers.Player.SessionEventAdd("UPGRADE_PROMPT");
						break;
					case "ARENA_PROMPT":
						popup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Arena");
						((PostBattleSuggestionPopup)popup).setOnAction(x => {
							NavigateTo(TScreen.PvP);
						});
						Managers.Player.SessionEventAdd("ARENA_PROMPT");
						break;
					case "EDIT_DECK_PROMPT":
						popup = Managers.Popup.Load<PostBattleSuggestionPopup>().Init("Edit Deck");
						((PostBattleSuggestionPopup)popup).setOnAction(x => {
							NavigateTo(TScreen.EditDeck);
						});
						Managers.Player.SessionEventAdd("EDIT_DECK_PROMPT");
						break;
				}
			}
		}
	
		if (popup != null) {
			popup.Show();
		}
		
		// cleanup temp vars
		if (Managers.Mission.UnlockedMissionID != 0) {
			Managers.Mission.LastMissionID = Managers.Mission.UnlockedMissionID;
		}
		
		Managers.Mission.UnlockedMissionID = 0;
		Managers.Mission.IncreasedMissionMastery = 0;
		
		// enable ui input
		touchEnabled = true;
		
		// Tells listeners that the map is ready and touch is back on.
		Messenger.Broadcast("SCENE_READY");
	}

	/// <summary>
	/// Returns a rate-us popup only when every gate passes: it has not been offered this session,
	/// it is enabled in config, skip_review is not 1, the shown count is not above ReviewMaxCount,
	/// wins reach ReviewTriggerThreshold, level reaches ReviewMinLevel, and, if
	/// ReviewResearchRequired is set, both testbed tutorials are complete. It records
	/// RATE_US_PROMPT so the popup is offered at most once per session. The caller shows it.
	/// </summary>
	public Popup CheckRateUsPopup() {
		if (Managers.Player.SessionEventExists("RATE_US_PROMPT")) {
			return null;
		}

		if (!Managers.Player.ConfigData.ReviewEnabled) {
			return null;
		}
		
		if (PlayerPrefs.GetInt("skip_review") == 1) {
			return null;
		}
		
		var numReviewsShown = PlayerPrefs.GetInt("num_review_shown");
		// The comparison is strictly greater, so with ReviewMaxCount 3 a stored count of 3 still
		// passes and 4 does not.
		if (numReviewsShown > Managers.Player.ConfigData.ReviewMaxCount) {
			return null;
		}

		var numWins = PlayerPrefs.GetInt("review_wins");
		bool achieveWinTrigger = (numWins >= Managers.Player.ConfigData.ReviewTriggerThreshold);
		
		// Completion flags are stored per stage under TutorialComplete_ plus the stage's integer
		// value. A missing key reads as 0, which counts as not complete.
		bool completedTestbedTraining = PlayerPrefs.GetInt("TutorialComplete_" + (int)TutorialManager.Stage.TESTBED_INTRO) == 1;
		bool completedTestbedAdvanced = PlayerPrefs.GetInt("TutorialComplete_" + (int)TutorialManager.Stage.TESTBED_ADVANCED) == 1;
		bool researchTutorialComplete = !Managers.Player.ConfigData.ReviewResearchRequired || (completedTestbedTraining && completedTestbedAdvanced);
	
		bool playerLevel = Managers.Player.Level >= Managers.Player.ConfigData.ReviewMinLevel;
			
		if (achieveWinTrigger && researchTutorialComplete && playerLevel) {
			Managers.Player.SessionEventAdd("RATE_US_PROMPT");
			return Managers.Popup.Load<RateUs5StarPopup>().Init();
		}

		return null;
	}
	
	/// <summary>
	/// Opens the guild_chat window through the platform SDK.
	/// </summary>
	public void ShowGuildChatPopup() {
		KongregateAPI api = KongregateAPI.GetAPI();
		api.Mobile.OpenKongregateWindow("guild_chat");
	}
	
	/// <summary>
	/// Reopens the shared popup on LastMissionID after half a second. When a mission has just been
	/// unlocked, it hides the popup again three seconds later. Touch stays off until the routine
	/// ends.
	/// </summary>
	IEnumerator AutoOpenMissionPopup() {
		if (BossSelectPopup == null) {
			yield break;
		}
		
		touchEnabled = false;
		BossSelectPopup.Init(Managers.Mission.LastMissionID);

		// Start battle hides the popup first and begins the battle only from the hide callback, so
		// the mission starts after the popup has gone.
		BossSelectPopup.setOnStartBattle(id => {
			BossSelectPopup.setOnHide(popup => {
				OnStartBattle(id);
			});
			BossSelectPopup.Hide();
		});

		yield return new WaitForSeconds(0.5f);

		BossSelectPopup.Show();
		
		if (Managers.Mission.UnlockedMissionID != 0) {
			// auto close popup after 3 seconds
			yield return new WaitForSeconds(3f);
			BossSelectPopup.Hide();
		}
			
		touchEnabled = true;
	}
	
	/// <summary>
	/// Hides the popup and waits 0.5 s before the speech starts. Touch comes back only in the
	/// cutscene callback, after the popup has been reopened.
	/// </summary>
	IEnumerator AutoCloseMissionPopupAndPlayMissionCutscene(Mission m, bool showIntro, bool showOutro) {
		touchEnabled = false;
		BossSelectPopup.Hide();
		yield return new WaitForSeconds(0.5f);
		
		PlayMissionCutscene(m, showIntro, showOutro, () => {
			ShowMissionPopup(m.ID);
			
			// enable input
			touchEnabled = true;
		});
	}
	
	/// <summary>
	/// Reinitialises the shared popup for the given mission and wires its start and hide handlers
	/// the same way as AutoOpenMissionPopup. It does nothing when the popup reference is missing.
	/// </summary>
	void ShowMissionPopup(int missionID) {
		if (BossSelectPopup == null) { return; }
		BossSelectPopup.Init(missionID);
		
		BossSelectPopup.setOnStartBattle(id => {
			BossSelectPopup.setOnHide(popup => {
				OnStartBattle(id);
			});
			BossSelectPopup.Hide();
		});	
		BossSelectPopup.Show();
	}

	/// <summary>
	/// Stores the campaign the scroller is showing, which Start reads as the default campaign on
	/// the next visit.
	/// </summary>
	void OnStartBattle(int missionID) {
		touchEnabled = false;
		Managers.Mission.CurrentCampaignID = Scroller.CurrentCampaignID;
		StartMission(missionID);
	}
	
	/// <summary>
	/// Hides the map UI while the intro speech is up. Closing the speech marks the intro as seen
	/// and starts the mission directly.
	/// </summary>
	void ShowMissionIntroPopup(Mission m) {		
		CharacterSpeechPopup intro = Managers.Popup.Load<CharacterSpeechPopup>().Init(m.IntroSpeech.Lines, true);
		intro.setOnShow(a => {
			touchEnabled = false;
			UIContainer.SetActive(false);
		});
		intro.setOnAction(() => {
			Managers.Mission.MarkSeenMissionIntro(m.ID);
			StartMission(m.ID);
		});
		intro.Show();
	}
	
	/// <summary>
	/// The flags give three cases: (true,false) shows the intro only, (false,any) shows the outro
	/// only, and (true,true) shows the intro and then the outro. The map UI comes back, followed by
	/// the callback, when the last speech popup hides.
	/// </summary>
	void PlayMissionCutscene(Mission m, bool showIntro, bool showOutro, System.Action callback = null) {
		CharacterSpeechPopup intro = Managers.Popup.Load<CharacterSpeechPopup>().Init(showIntro ? m.IntroSpeech.Lines : m.OutroSpeech.Lines, false);
		intro.setOnShow(a => {
			UIContainer.SetActive(false);
		});
		intro.setOnHide(a => {
			if (showIntro && showOutro) {
				CharacterSpeechPopup outro = Managers.Popup.Load<CharacterSpeechPopup>().Init(m.OutroSpeech.Lines, false);
				outro.setOnHide(b => {
					UIContainer.SetActive(true);

					if (callback != null) {
						callback();
					}
				});
				outro.Show();
			} else {
				UIContainer.SetActive(true);
				
				if (callback != null) {
					callback();
				}
			}
		});
		intro.Show();
	}
	
	/// <summary>
	/// Everything after the mission manager's response runs inside its callback. The current
	/// campaign view, background and sky are kept across the scene load, and the nodes, HUD anchors
	/// and neighbouring campaigns animate away together before combat loads.
	/// </summary>
	void StartMission(int missionID) {		
		touchEnabled = false;

		Managers.Mission.StartMission(missionID, response => {
			var campaignView = Scroller.CurrentCampaignView;
			// Unparenting comes first because DontDestroyOnLoad only applies to root objects.
			campaignView.transform.SetParent(null);
			Object.DontDestroyOnLoad(campaignView.gameObject);
			
			var mapBackground = Scroller.CurrentBackground;
			mapBackground.transform.SetParent(null);
			Object.DontDestroyOnLoad(mapBackground.gameObject);

			var sky = Scroller.CurrentSky;
			sky.transform.SetParent(null);
			Object.DontDestroyOnLoad(sky.gameObject);
			
			// Every tween is inserted at time 0, so they all run at once and the flow completes
			// when the longest one ends.
			GoTweenFlow gtf = new GoTweenFlow();
			gtf.autoRemoveOnComplete = true;
		
			foreach (var node in campaignView.Nodes) {
				if (node.gameObject.activeSelf) {
					gtf.insert(0f, node.FadeOutTween());
				}
			}
									
			if (Vortex != null) {
				GoTween vortexTween = new GoTween(Vortex, 0.2f, new GoTweenConfig().localPosition(new Vector3(0, -2, 0)).setEaseType(GoEaseType.QuadIn));
				gtf.insert(0f, vortexTween);
			}


			// Each HUD anchor is pushed 400 pixels past its own edge: left anchors go to x -400,
			// right anchors to x +400, upper centre to y +400 and lower centre to y -400.
			// FindChild needs these exact child names under UIContainer.
			var upperLeft = UIContainer.transform.FindChild("UpperLeft").GetComponent<tk2dCameraAnchor>();
			GoTween upperLeftTween = new GoTween(upperLeft, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(-400f, 0)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, upperLeftTween);
			
			var upperRight = UIContainer.transform.FindChild("UpperRight").GetComponent<tk2dCameraAnchor>();
			GoTween upperRightTween = new GoTween(upperRight, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(400f, 0)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, upperRightTween);			
			
			var upperCenter = UIContainer.transform.FindChild("UpperCenter").GetComponent<tk2dCameraAnchor>();
			GoTween upperCenterTween = new GoTween(upperCenter, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(0, 400f)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, upperCenterTween);		
			

			var middleLeft = UIContainer.transform.FindChild("MiddleLeft").GetComponent<tk2dCameraAnchor>();
			GoTween middleLeftTween = new GoTween(middleLeft, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(-400f, 0)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, middleLeftTween);
			
			var middleRight = UIContainer.transform.FindChild("MiddleRight").GetComponent<tk2dCameraAnchor>();
			GoTween middleRightTween = new GoTween(middleRight, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(400f, 0)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, middleRightTween);
			
			
			var lowerLeft = UIContainer.transform.FindChild("LowerLeft").GetComponent<tk2dCameraAnchor>();
			GoTween lowerLeftTween = new GoTween(lowerLeft, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(-400f, 0)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, lowerLeftTween);
			
			var lowerRight = UIContainer.transform.FindChild("LowerRight").GetComponent<tk2dCameraAnchor>();
			GoTween lowerRightTween = new GoTween(lowerRight, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(400f, 0)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, lowerRightTween);

			var lowerCenter = UIContainer.transform.FindChild("LowerCenter").GetComponent<tk2dCameraAnchor>();
			GoTween lowerCenterTween = new GoTween(lowerCenter, 0.2f, new GoTweenConfig().vector2Prop("AnchorOffsetPixels", new Vector2(0, -400f)).setEaseType(GoEaseType.QuadIn));
			gtf.insert(0f, lowerCenterTween);


			// Neighbouring campaign views, when present, slide 2 units outward, left for the
			// previous view and right for the next.
			if (Scroller.PrevCampaignView) {
				GoTween previousCampaignTween = new GoTween(Scroller.PrevCampaignView.transform, 0.2f, new GoTweenConfig().localPosition(new Vector3(-2f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn));
				gtf.insert(0f, previousCampaignTween);
			}

			if (Scroller.NextCampaignView) {
				GoTween nextCampaignTween = new GoTween(Scroller.NextCampaignView.transform, 0.2f, new GoTweenConfig().localPosition(new Vector3(2f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn));
				gtf.insert(0f, nextCampaignTween);
			}
					
			// Combat is entered with fadeOut false, which keeps the current campaign's asset
			// bundle listed in keepBundleIDs.
			gtf.setOnCompleteHandler(a => {
				NavigateTo(TScreen.Combat, false);
			});
			gtf.play();
		});
	}
	
	/// <summary>
	/// With a fade, the screen manager navigates normally. Without one, the current campaign's
	/// bundle ID is placed in keepBundleIDs before calling NavigateTo with the extra true argument.
	/// </summary>
	void NavigateTo(TScreen screen, bool fadeOut = true) {
		if (fadeOut) {
			Managers.Screen.NavigateTo(screen);
		} else {
			Managers.Assets.keepBundleIDs = new int[]{Scroller.CurrentCampaignView.campaign.BundleID};
			Managers.Screen.NavigateTo(screen, true);
		}
	}
	
	/// <summary>
	/// Handler for the MAP_SCROLL_TO_CAMPAIGN message.
	/// </summary>
	void GoToCampaign(int campaignID) {
		Scroller.GoToCampaign(campaignID);
	}
	
	/// <summary>
	/// Touch is off for the scroll and comes back only in the scroller's completion callback, so
	/// taps cannot start a second scroll partway through.
	/// </summary>
	public void GoToPreviousCampaign() {
		touchEnabled = false;
		Scroller.ScrollToPreviousCampaign(() => {
			touchEnabled = true;
		});	
	}
	
	public void GoToNextCampaign() {
		touchEnabled = false;
		Scroller.ScrollToNextCampaign(() => {
			touchEnabled = true;
		});	
	}
	
	/// <summary>
	/// The chapter list opens at the scroller's current unlocked campaign index. Choosing an entry
	/// jumps the scroller to that index and closes the list.
	/// </summary>
	public void ShowChapterSelectPopup() {
		var popup = Managers.Popup.Load<ChapterSelectPopup>().Init(Scroller.Campaigns, Scroller.CurrentUnlockedCampaignIndex);
		
		popup.SetOnAction(index => {
			Scroller.GoToIndex(index);
			popup.Hide();
		});
		popup.Show();
	}

	public void ShowQuestsPopup() {
		Managers.Achievement.ShowQuestsPopup();
	}
		
	/// <summary>
	/// Also serves as the BACK_BUTTON_PRESSED handler and always returns to Home.
	/// </summary>
	public void GoBack() {
		Managers.Screen.NavigateTo(TScreen.Home);
	}
}

/*
 * Holds one quest from the server and routes the player to it. Map fills the fields from JSON,
 * reads a campaign requirement only for mission quests, and parses sub-quests and speech lines as
 * nested lists. GoToQuest uses Type to choose a target screen, or to broadcast a message instead,
 * and navigates only when that screen differs from the current one.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;

public class ServiceAchievementData : ServiceData {
	/// <summary>
	/// Type codes checked in Map and GoToQuest; a type not listed here leaves GoToQuest on the
	/// current screen.
	/// </summary>
	public const int QUEST_TYPE_MISSION = 1;
	public const int QUEST_TYPE_PVP = 2;
	public const int QUEST_TYPE_UPGRADE = 3;
	public const int QUEST_TYPE_RESEARCH = 4;
	public const int QUEST_TYPE_FUSION = 5;
	public const int QUEST_TYPE_RECYCLE = 6;
	public const int QUEST_TYPE_COMBO = 8;
	public const int QUEST_TYPE_STORE = 11;
	public const int QUEST_TYPE_COMBAT = 12;
	public const int QUEST_TYPE_MULTIQUEST = 13;
	public const int QUEST_TYPE_UPGRADE_HERO = 15;
	public const int STATUS_OPEN = 0;
	public const int STATUS_READY = 1;
	public const int STATUS_COMPLETE = 2;

	public ServiceAchievementData() { }

	public ServiceAchievementData( JSONObject json ) {
		Map( json );
	}

	public int ID { get; set; }

	public int AchievementID { get; set; }

	public string Name { get; set; }

	public string Desc { get; set; }
	public string StartFlavorText { get; set; }
	public string FinishFlavorText { get; set; }

	public string Icon { get; set; }
	public int BundleID { get; set; }
	public string Narrator { get; set; }
	public int Difficulty { get; set; }

	public int Type { get; set; }
	public int Order { get; set; }
	public int Progress { get; set; }
	public int MaxProgress { get; set; }
	public int Status { get; set; }
	public bool IsLocked { get; set; }

	public ServiceRewardData Reward { get; set; }

	public List<ServiceSpeechData> SpeechList { get; set; }
	public List<ServiceAchievementData> SubQuests { get; set; }
	public ServiceAchievementRequirementData Requirement { get; set; }

	public override void Map( JSONObject json ) {
		base.Map( json );

		AchievementID = json.ToJSONInt( "id", 0 );
		ID = AchievementID;
		Status = json.ToJSONInt( "status", STATUS_OPEN );
		Name = json.ToJSONString( "name", string.Empty );
		Desc = json.ToJSONString( "desc", string.Empty );
		Icon = json.ToJSONString( "icon", string.Empty );
		BundleID = json.ToJSONInt( "asset_bundle", 0 );
		Narrator = json.ToJSONString( "narrator", "Peter" );
		StartFlavorText = json.ToJSONString( "start_flavor_text", "Hey, can you help me out with something?" );
		FinishFlavorText = json.ToJSONString( "finish_flavor_text", "Good job! That wasn't that hard, was it?" );
		Difficulty = json.ToJSONInt( "difficulty", 1 );
		Type = json.ToJSONInt( "type", 0 );
		Order = json.ToJSONInt( "order", 0 );

		Progress = json.ToJSONInt( "progress", 0 );
		MaxProgress = json.ToJSONInt( "max_progress", 0 );

		// Any locked value of 1 or more locks the quest.
		IsLocked = json.ToJSONInt( "locked", 0 ) >= 1;

		// Load requirements
		if ( json.HasField( "req" ) ) {
			// Requirement is set only for a mission quest whose req holds a campaign. Otherwise it
			// stays null, and GoToQuest sends no campaign parameter.
			JSONObject reqs = json.GetField( "req" );
			JSONObject campaign;
			switch ( Type ) {
				case QUEST_TYPE_MISSION:
					if ( reqs.HasField( "campaign" ) ) {
						campaign = reqs.GetField( "campaign" );
						Requirement = new ServiceAchievementRequirementData();
						Requirement.CampaignID = campaign.ToJSONInt( "id", 0 );
					}
					break;
				default:
					break;
			}
		}

		// Reward is never null: when rewards is missing, an empty ServiceRewardData is used.
		if ( json.HasField( "rewards" ) ) {
			Reward = new ServiceRewardData( json.GetField( "rewards" ) );
		} else {
			Reward = new ServiceRewardData();
		}

		// SubQuests and SpeechList are assigned only when their fields exist; otherwise they keep
		// their earlier values.
		if( json.HasField("sub_quests") ){
			SubQuests = json.ToJSONList<ServiceAchievementData>( "sub_quests" );
		}

		if( json.HasField("speech")) {
			SpeechList = json.ToJSONList<ServiceSpeechData>( "speech" );
		}

	}

	/// <summary>
	/// Clears the first-quest prompt flag and broadcasts the setting change before routing.
	/// Example: a PvP quest opened from Home navigates to PvP, while the same quest opened on PvP
	/// does nothing more.
	/// </summary>
	public void GoToQuest() {
		PlayerPrefs.SetInt( "showFirstQuestPrompt", 0 );
		Messenger.Broadcast( "PLAYER_SETTING_UPDATED" );

		// Because routing starts from the current screen, any case that sets no screen, such as a
		// multi-quest, causes no navigation.
		TScreen questScreen = Managers.Screen.CurrentScreen;
		Dictionary<string, string> StaticData = new Dictionary<string, string>();
        
		// Handle special case:
		switch ( Type ) {
			case QUEST_TYPE_MULTIQUEST:
				Messenger<int>.Broadcast( "DISPLAY_MULTI_QUEST", AchievementID );
				break;
			// Mission
			case QUEST_TYPE_MISSION:
			case QUEST_TYPE_COMBO:
				// Fight tutorial quest
				if ( Managers.Mission.TutorialMissionsActive == true ) {
					// During the tutorial, mission and combo quests start the current tutorial
					// mission and go to Combat only if the reply's result is true.
					Managers.Mission.StartMission( Managers.Mission.CurrentTutorialMissionID, ( StartMissionResponse x ) => {
						if ( x.Response.Result ) {
							NavigateTo( TScreen.Combat );
						}
					} );
					return; // ONLY THING STOPPING THIS QUEST FROM GOING ON TO MAP IS THIS RETURN;
				}
				// Outside the tutorial they open the map, with the campaign ID passed as text when
				// a requirement exists.
				questScreen = TScreen.Map;
				if ( Requirement != null ) {
					StaticData.Add( "PARAM_CAMPAIGN_ID", Requirement.CampaignID.ToString() );
				}
				break;
			case QUEST_TYPE_PVP:
			case QUEST_TYPE_COMBAT:
				questScreen = TScreen.PvP;
				break;
			case QUEST_TYPE_UPGRADE:
			case QUEST_TYPE_FUSION:
				questScreen = TScreen.Upgrade;
				break;
			case QUEST_TYPE_STORE:
				if ( Managers.Screen.CurrentScreen != TScreen.Home ) { // Check to make sure that we are on the right screen
					questScreen = TScreen.Home;
					StaticData.Add( "DISPLAY_SHOP", "1" );
				} else { // If we are on the right screen, then we need to fire the shop open message for the homescreen
					Messenger.Broadcast( "DISPLAY_SHOP" );
				}
				break;
			// Navigation to upgrade crafting screen
			case QUEST_TYPE_RECYCLE:
				questScreen = TScreen.Upgrade;
				break;
			case QUEST_TYPE_RESEARCH:
				questScreen = TScreen.Research;
				break;
			case QUEST_TYPE_UPGRADE_HERO:
				questScreen = TScreen.PvP;
				break;
		}

		// If the target is already showing, the only extra step happens on the map, where a
		// parseable campaign ID scrolls the map to that campaign.
		if ( questScreen != Managers.Screen.CurrentScreen ) {
			NavigateTo( questScreen, StaticData );
		} else {
			int campaignID;
			if ( Managers.Screen.CurrentScreen == TScreen.Map &&
				StaticData.ContainsKey( "PARAM_CAMPAIGN_ID" ) &&
				int.TryParse( StaticData[ "PARAM_CAMPAIGN_ID" ], out campaignID ) ) {
				Messenger<int>.Broadcast( "MAP_SCROLL_TO_CAMPAIGN", campaignID );
			}
		}
    }

    /// <summary>
    /// Every quest navigation passes false for both trailing flags of the screen manager's
    /// NavigateTo.
    /// </summary>
    void NavigateTo( TScreen nextScreen, Dictionary<string, string> screenParams = null ){
		Managers.Screen.NavigateTo( nextScreen, screenParams, false, false );
    }

	/// <summary>
	/// Map fills this by hand with just the campaign ID.
	/// </summary>
	public class ServiceAchievementRequirementData : ServiceData {
		public ServiceAchievementRequirementData() { }

		public int CampaignID { get; set; }
	}
}

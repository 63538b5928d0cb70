//! Tutorial events
/*!
 * This class defines a list of events that can happen during tutorials and are triggered using the TutorialManager::EventTriggered method
 */
public class TutorialEvents
{
	//!Used triggered by the TriggerAreaListener behavior when a tap happens
	public const string TAP = "tap";
	//! Used to trigger the start of an action
	/*! After this event triggers, the TutorialManager will look for the "TutorialActions#SPAWN_UI" action as described in the json file.*/
	public const string SCENE_OPEN = "sceneOpen";
	//! Used to mark the successful end of a tutorial
	public const string TUTORIAL_COMPLETE = "turorialComplete";
	//! Used when the player successfully completes the COPPA compliance popup
	public const string COPPA_COMPLIANCE_COMPLETE = "coppaComplianceComplete";
	//! Is sent when the player has entered their name
	public const string NAME_ENTERED = "nameEntered";
	//! Is sent when the player has selected their leader
	public const string LEADER_SELECTED = "leaderSelected";
	//! Is sent by the CombatSceneSequence class when it isTransitioning.It triggers at the start of every turn during Combat 
	public const string PLAYER_TURN = "playerTurn";
	//! Can be sent to indicate that the player's hand of cards has been displayed. This event is used when the player is first shown a hand during a mission, then again at the start of each turn
	public const string HAND_SHOWN = "handShown";
	//! Can be sent to indicate that a card has been selected
	public const string CARD_SELECTED = "cardSelected";
	//! Can be sent to indicate that the player's current card has hit some target
	public const string CARD_HIT = "cardHit";
	//! is sent when the combat animations start after the card hit the enemy hero
	public const string HERO_HIT = "heroHit";
	//! Is sent when the analytics for the game have been sent
	public const string COMBAT_COMPLETE = "combatComplete";
	//! Can be sent to indicate that the rewards screen has been closed
	public const string REWARDS_SCREEN_CLOSED = "rewardsScreenClosed";
	//! Is sent when the player has opened their quest scroll in HomeScreen
	public const string QUESTS_OPENED = "questsOpened";
	//! Can be sent to indicate that the research view has been displayed to the player
	public const string RESEARCH_OPENED = "researchOpened";
	//! Is sent when 2 new cards have been tagged with tutorial markers
	public const string RESEARCH_CARDS_TAGGED = "researchCardsTagged";
	//! Can be sent when a new card has been selected and moves to the research panel
	public const string RESEARCH_CARD_1_SELECTED = "researchCard1Selected";
	//! Tells the tutorial to make card 2 to add to research pannel highlightable
	public const string RESEARCH_CARD_2_HIGHLIGHTABLE = "researchCard2Highlightable";
	//! Can be sent when a new card has been selected and moves to the research panel
	public const string RESEARCH_CARD_2_SELECTED = "researchCard2Selected";
	//! Can be sent when the player has clicked the research button and is being taken to the progress screen
	public const string RESEARCH_STARTED = "researchStarted";
	//! Can be sent when popup displaying that research was started appears
	public const string RESEARCH_IN_PROGRESS = "researchInProgress";
	//! Can be sent when the player has clicked on the magnifying glass to see the progress report 
	public const string RESEARCH_PROGRESS_OPEN = "researchProgressOpened";
	//! Can be gired to indicate that research is finished playing
	public const string RESEARCH_FINISHED = "researchFinished";
	//! Trigger to show the shop
	public const string SHOP_OPENED = "shopOpened";
	//! User clicked on buy item. Comes from the shop item event
	public const string SHOP_ITEM_PURCHASED = "shopItemPurchased";
	//! User clicked on Ok for the reward popup. Comes from the shop item event
	public const string CARD_PACK_OPENED = "cardPackOpened";
	//! User clicked on select card
	public const string CARD_TO_UPGRADE_SELECTED = "cardToUpgradeSelected";
	//! Upgrade started
	public const string UPGRADE_STARTED = "upgradeStarted";
	//! Card upgraded
	public const string CARD_UPGRADED = "cardUpgraded";
	//! Player has reached a certain card level and should be shown the free upgrade
	public const string TRIGGER_RECYCLE_TUTORIAL = "triggerRecycleTutorial";
	//! Force persistent assistant to show up
	public const string FREE_UPGRADE_CARD_SHOWN = "freeUpgradeCardShown";
	//! Player selected the free upgrade card, should be shown how to add to inventory
	public const string FREE_UPGRADE_CARD_RECEIVED = "freeUpgradeCardReceived";
	//! Current upgraded card reached max level
	public const string CARD_REACHED_MAX_LEVEL = "cardReachedMaxLevel";
	/// <summary>
	/// Can be sent to indicate that the inventory has been opened.
	/// </summary>
	public const string INVENTORY_OPENED = "inventoryOpened";
    //! Player has played a skill card
    public const string SKILL_PLAYED = "skillPlayed";
    //! Player has found a card info icon
    public const string CARD_INFO_SHOWN = "cardInfoShown";
    //! Player has started a mission
    public const string MISSION_STARTED = "missionStarted";
    //! Player has completed IP intro
    public const string IP_INTRO_SHOWN = "IPIntroShown";
}

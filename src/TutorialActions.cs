/**
 * This class defines the list of actions supported by the tutorial
 */
public class TutorialActions
{
	//! This action is used to show the COPPA compliance 
	public const string SHOW_COPPA_COMPLIANCE = "showCoppaCompliance";
	//! Can be used to flag when the player should choose their leader
	public const string SELECT_LEADER = "selectLeader";
	//! Can be used to flag when the player should enter their name
	public const string ENTER_NAME = "enterName";
	//! Starts a mission based on the param defined. This action is used at the turn select screen
	public const string START_MISSION = "startMission";
	//! Sets the hand prefab visible and tells it to update the cards. This also sets the ModalActiveCardPopup to animate in.
	public const string SHOW_HAND = "showHand";
	//! Sets the hand drag prefab visible. This is the arrow dragger that tells the player how to combat
	public const string SHOW_DRAG_HINT = "showDragHint";
	//! Sets the current card selected before uncovering the next
	/*! It takes the standard first argument (the object that flags the selection) plus a "tutorialAnchor, which is the selected card after uncovering
	\note You need to make sure the last card is also highlighted with an anchor, before calling this action */
	public const string SELECT_CARD = "selectCard";	
	//! Issues the input required to play the current card (the selected one) automatically
	public const string PLAY_SELECTED_CARD = "playSelectedCard";
	//! Pauses the current combat at the card selection stage
	public const string PAUSE_COMBAT = "pauseCombat";
	//! Resumes combat once it was paused
	public const string RESUME_COMBAT = "resumeCombat";
	//! Make the popup to go home darker
	public const string TAP_VICTORY = "tapVictory";
	//! This action tells the tutorial assistant to signal the user that they should go open their quest scroll
	public const string SHOW_QUESTS_PROMPT = "showQuestsPrompt";
	//! This action will launch the quests window
	public const string OPEN_QUESTS = "openQuests";
	//! Tells the assistant to tell the user to do their task 
	/*! User must be in the quests window or this action will do nothing */
	public const string GO_TO_QUEST = "goToQuest";
	//! This action launches the research window 
	public const string OPEN_RESEARCH = "openResearch";
	//! Searches the cards in the research screen that have no research in them and will tag 2 of them.
	public const string TAG_RESEARCH_CARDS = "tagResearchCards";
	//! Sets the card to be clickable by the user and telss the tutorial assistant to point at it.
	public const string SELECT_RESEARCH_CARD_1 = "selectResearchCard1";
	//! Sets the card to be clickable by the user and telss the tutorial assistant to point at it.
	public const string SET_RESEARCH_CARD_2_HIGHLIGHTABLE = "setResearchCard2Highlightable";
	/// <summary>
	/// Sets the second research card to be clickable and points the assistant at it.
	/// </summary>
	public const string SELECT_RESEARCH_CARD_2 = "selectResearchCard2";
	//! Will startup research for the currently selected card
	public const string START_RESEARCH = "startResearch";
	//! Will start the research progress screen to open up.  This is during research setup or in progress
	public const string OPEN_RESEARCH_PROGRESS = "openResearchProgress";
	//! Will finish research on the current card
	public const string FINISH_RESEARCH = "finishResearch";
	//! Will open the specified tap of the shop.
	public const string OPEN_SHOP = "openShop";
	//! Will pay for the item that is being viewed
	public const string BUY_ITEM = "buyItem";
	//! Verifies the card tapped is a recycle card, else return false. If it is recycle card, set selected to true
	public const string SELECT_CARD_TO_UPGRADE = "selectCardToUpgrade";
	//! Verifies that a card is being recycked and sends recycle command. 
	public const string UPGRADE_CARD = "upgradeCard";
	/// <summary>
	/// Shows the free upgrade card to the player.
	/// </summary>
	public const string SHOW_FREE_UPGRADE_CARD = "showFreeUpgradeCard";
	//! Gives the free upgrade card to the player
	public const string GIVE_FREE_UPGRADE_CARD = "giveFreeUpgradeCard"; 
	//! Closes the reward screen and tags the free card for inventory
	public const string PUT_FREE_UPGRADE_CARD_IN_INVENTORY = "putFreeUpgradeCardInInventory";
    //! Sends a subtutorial for card info last card
    public const string SHOW_CARD_INFO = "showCardInfo";
    //! Hides card info last card
    public const string HIDE_CARD_INFO = "hideCardInfo";
    //! Shows the IP tutorial explaining characters and stuff
    public const string SHOW_IP_INTRO = "showIPIntro";
}

/*
 * Drives the combat board's visuals: the player's hand with its two-slot combo picker, both rows
 * of board cards, the leader portraits and health bars, and the animations for dealing, playing,
 * attacking and skill effects. Input handlers move hand cards between the fan and the slots and
 * report each choice through Messenger broadcasts such as COMBAT_CARD_SELECTED and
 * COMBAT_CARD_PLAY, while the public combat coroutines take server action and status data and turn
 * it into Go tweens. Every card object is tracked by UID in allCards, and also in either the hand
 * list or one of the board dictionaries keyed by slot position. Animated coroutines bracket their
 * work with onAnimationStarted and onAnimationComplete, and VIEW_READY is broadcast whenever that
 * counter returns to zero. Battle timing is divided by the player's combat speed setting through
 * CombatWait, CombatTime and CombatGoTween.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using CardBabies.Utils;

/// <summary>
/// Holds no combat rules of its own: every state change it shows comes from data passed to its
/// public methods and coroutines, and user choices leave it only as Messenger broadcasts. Call
/// initialize before any action aimed at a leader or the battleground, because that is where their
/// portraits and the effect container are registered in allCards.
/// </summary>
public class BoardView : MonoBehaviour
{
  /// <summary>
  /// Zoomed by BoardDrop to 1.4 and then settled at 1.25, while its child named Overlay fades to
  /// half-transparent black in the same intro.
  /// </summary>
  public Transform Background;
  /// <summary>
  /// The background, terrain and sky references may be swapped in initialize for matching objects
  /// already in the scene; whichever objects they point to at the end are destroyed in OnDestroy.
  /// </summary>
  public MapBackground mapBackground;
  public MapCampaignView mapIsland;
  public tk2dTiledSprite mapSky;

  /// <summary>
  /// Horizontal scroller for the board rows. Awake sets its visible length from the screen aspect,
  /// UpdateBoardSize sets its content length from the highest occupied slot, and ScrollBoardToX
  /// tweens its content container.
  /// </summary>
  public tk2dUIScrollableArea Scroller;
  /// <summary>
  /// Parent of dealt hand cards; its collider is turned off while the combo picker is open and
  /// turned back on after MinimizeHand's tweens finish.
  /// </summary>
  public Transform CardsInHandContainer;
  /// <summary>
  /// Parent of board cards and of most short-lived effects such as dust, rarity drops and
  /// projectiles; ScrollBoardToCard only scrolls for objects whose direct parent is this container.
  /// </summary>
  public Transform CardsOnBoardContainer;

  /// <summary>
  /// Both panels are pushed off their rest spots in Awake (+2 and -3.5 in x), BoardDrop slides them
  /// back by the opposite amounts, and EndGame pushes them out again.
  /// </summary>
  public Transform RightButtonsPanel;
  public tk2dUIToggleButton AutoPlayButton;
  public tk2dUIUpDownButton SkipButton;
  public tk2dUIUpDownButton SpeedButton;
  /// <summary>
  /// Both icons always show the same text, such as x2, written by updateBattleSpeedButton.
  /// </summary>
  public TextMeshPro SpeedButtonUpIcon;
  public TextMeshPro SpeedButtonDownIcon;
  public Transform StarsPanel;

  /// <summary>
  /// Player-side HUD. PlayerHealth carries a progress bar whose range comes from the leader's base
  /// health, and PlayerDeckCount shows playerNumCardsRemaining as text.
  /// </summary>
  public Transform PlayerSkillsPanel;
  public GameObject PlayerPortrait;
  public LeaderIsland PlayerIslandGuide;
  public GameObject PlayerHealth;
  public GameObject PlayerDeckCount;
  public tk2dSprite PlayerTurnPromt;
  public DeckDisplay PlayerDeckDisplay;
  public GameObject PlayerCommanderMessage;

  /// <summary>
  /// Opponent-side HUD mirroring the player fields; the commander message bubble is shown, resized
  /// and scaled by CommanderMessageSkillTween.
  /// </summary>
  public Transform OpponentSkillsPanel;
  public GameObject OpponentPortrait;
  public LeaderIsland OpponentIslandGuide;
  public GameObject OpponentHealth;
  public GameObject OpponentDeckCount;
  public tk2dSprite OpponentTurnPrompt;
  public DeckDisplay OpponentDeckDisplay;
  public GameObject OpponentCommanderMessage;

  /// <summary>
  /// Hidden during the tutorial; while it is hidden, SurrenderDisabled reports true.
  /// </summary>
  public GameObject OptionsUI;

  /// <summary>
  /// Whether ComboUI is active decides which layout CardInHandPosition, CardInHandRotation and
  /// CardInHandScale return, so it has to be toggled before they are called. The left and right
  /// slots are drop targets in OnCardRelease and tween destinations in MoveCardToSlot.
  /// </summary>
  public GameObject ComboUI;
  public GameObject LeftCardSlot;
  public GameObject RightCardSlot;
  public GameObject ComboCardSlot;
  public GameObject ComboResultCard;

  /// <summary>
  /// PlayUI is the stage where played cards are shown before they land; PlayResultCard also serves
  /// as the spawn point and the world-scale reference for cards moving onto the board.
  /// </summary>
  public GameObject PlayButton;
  public GameObject ClearButton;
  public GameObject PlayUI;
  public GameObject PlayLeftCard;
  public GameObject PlayRightCard;
  public GameObject PlayResultCard;
  /// <summary>
  /// Driven with the states Off, NoCombo and Combo by ResetPlayUI and PlayComboResultCard.
  /// </summary>
  public Animator PlayComboAnimator;

  /// <summary>
  /// Prefabs instantiated per card or per effect; copies of FXLandingDust and FXCardDeath are
  /// destroyed four seconds after they are spawned.
  /// </summary>
  public GameObject CardPrefab;
  public GameObject FXLandingDust;
  public GameObject FXCardDeath;
  public GameObject BoostTextPrefab;
  public GameObject CardInfoPopupPrefab;

  /// <summary>
  /// Registered in allCards under key 0, so battleground actions can target it the same way they
  /// target a card.
  /// </summary>
  public tk2dSprite BGEffectContainer;

  /// <summary>
  /// Deck counts shown on screen: the player's drops by one as each dealt card finishes its flip,
  /// the opponent's by the cards drawn in ShowOpponentDraw.
  /// </summary>
  private int playerNumCardsRemaining;
  private int opponentNumCardsRemaining;

  /// <summary>
  /// Hand cards in fan order. An index in this list is the position passed to the CardInHand layout
  /// helpers, so removing an entry shifts every later card one slot to the left.
  /// </summary>
  private List<GameObject> hand;
  /// <summary>
  /// Board rows keyed by slot position rather than by UID; a card's local x on the board is 2.15
  /// times its key.
  /// </summary>
  private Dictionary<int, GameObject> playerBoard;
  private Dictionary<int, GameObject> oppBoard;
  /// <summary>
  /// Every on-screen card object by UID, plus both leader portraits and, under key 0, the
  /// battleground effect container. Most combat methods index it directly, so an action naming a
  /// UID that is not present throws KeyNotFoundException.
  /// </summary>
  private Dictionary<int, GameObject> allCards;

  /// <summary>
  /// Cards sitting in the left (card1) and right (card2) combo slots, or null while that slot is
  /// empty.
  /// </summary>
  private GameObject card1;
  private GameObject card2;
  /// <summary>
  /// The first card placed into a slot since both slots were last emptied; it supplies the name in
  /// banner messages and decides which card a third pick replaces.
  /// </summary>
  private GameObject firstSelectedCard;

  /// <summary>
  /// Leader UIDs set in initialize. Status and hit code treats negative UIDs as leaders and
  /// compares against these two to pick a side.
  /// </summary>
  private int PlayerUID;
  private int OpponentUID;

  /// <summary>
  /// The hand card currently held down, set in OnCardDown and cleared on release; EnableCardsInHand
  /// leaves it untouched.
  /// </summary>
  public GameObject selectedCard { get; private set; }

  private float scrollerMinPosX;

  /// <summary>
  /// Gates ExpandHand. Setting it also toggles the scroller's input item and puts the skip button
  /// in the opposite state, so skip is usable only while the hand is locked.
  /// </summary>
  public bool HandEnabled
  {
    get
    {
      return _handEnabled;
    }
    set
    {
      _handEnabled = value;
      Scroller.GetComponent<tk2dUIItem>().enabled = _handEnabled;
      DisableSkipButton(_handEnabled);
    }
  }
  private bool _handEnabled;

  /// <summary>
  /// True while the combo picker or the play stage is open, while any popup is open, or while the
  /// options UI is hidden.
  /// </summary>
  public bool SurrenderDisabled
  {
    get
    {
      return ComboUI.activeSelf || PlayUI.activeSelf || Managers.Popup.popupIsOpen || !OptionsUI.activeSelf;
    }
  }

  /// <summary>
  /// True when no bracketed animation is pending, which is the same moment VIEW_READY is broadcast.
  /// </summary>
  public bool isReady
  {
    get
    {
      return _animationCount == 0;
    }
  }
  /// <summary>
  /// Raised by onAnimationStarted and lowered by onAnimationComplete. Every start needs exactly one
  /// matching completion, otherwise isReady stays false and VIEW_READY never fires.
  /// </summary>
  private int _animationCount;

  /// <summary>
  /// One popup instance, loaded in Awake and kept alive on hide, reused for every card inspection
  /// and for the skills tutorial.
  /// </summary>
  private CardInfoPopup cardInfoPopup;

  /// <summary>
  /// Depths used relative to cards at z 0: effects at -2, floating status text at -2.5 and an
  /// attacking card at -3, which keeps these three layers in a fixed depth order.
  /// </summary>
  const float CARD_EFFECT_Z = -2.0f;
  const float CARD_EFFECT_STATUS_Z = -2.5f;
  const float CARD_ATTACK_Z = -3.0f;

  /// <summary>
  /// Tag shared by every battle-speed tween so OnPlayerSettingsUpdated can find them again with
  /// Go.tweensWithId.
  /// </summary>
  const int BATTLE_SPEED_CONTROLLED_TWEEN_ID = 8888;
  /// <summary>
  /// A GoTween that plays at the player's combat speed by setting its own timeScale, tagged with
  /// the shared id so a later speed change can still reach it.
  /// </summary>
  class CombatGoTween : GoTween
  {
    public CombatGoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null) : base(target, duration, config, onComplete)
    {
      // NOTE: Use timeScale to control battle speed since GoEvaluator freezes when Time.timeScale = 0
      // Anims that don't use 'CombatGoTween' will play at normal speed 
      timeScale = (float)Managers.Player.CombatSpeedSetting;

      id = BATTLE_SPEED_CONTROLLED_TWEEN_ID;
    }

    /// <summary>
    /// Matches an effect's Animator speed to the combat speed; objects without an Animator are left
    /// as they are.
    /// </summary>
    public static void ApplySpeed(GameObject obj)
    {
      if (obj.GetComponent<Animator>() != null)
      {
        obj.GetComponent<Animator>().speed = (float)Managers.Player.CombatSpeedSetting;
      }
    }

    /// <summary>
    /// Applies the same speed and id to a tween built elsewhere, such as a flow or chain, and
    /// returns it so the call can be chained with play.
    /// </summary>
    public static AbstractGoTween UpdateTween(AbstractGoTween tween)
    {
      tween.timeScale = (float)Managers.Player.CombatSpeedSetting;
      tween.id = BATTLE_SPEED_CONTROLLED_TWEEN_ID;
      return tween;
    }
  }

  /// <summary>
  /// When true, the play, draw and action coroutines skip their visuals but still do the
  /// bookkeeping on hand, board rows, deck counts and statuses.
  /// </summary>
  public bool skipActions = false;

  /// <summary>
  /// The card and skill index the skills tutorial will point at; set in ShowCardPlay and cleared
  /// once the info popup has finished showing.
  /// </summary>
  private CardViewFull tutorialCard;
  private int tutorialSkillIndex = -1;

  /// <summary>
  /// Builds the empty card collections, configures the shared info popup and the tutorial and
  /// settings state, and must finish before any combat call touches the collections.
  /// </summary>
  void Awake()
  {
    hand = new List<GameObject>();
    allCards = new Dictionary<int, GameObject>();
    playerBoard = new Dictionary<int, GameObject>();
    oppBoard = new Dictionary<int, GameObject>();
    selectedCard = null;

    card1 = null;
    card2 = null;
    firstSelectedCard = null;

    // Pushes the button and star panels off their rest spots; BoardDrop later moves them back by
    // -2 and +3.5.
    RightButtonsPanel.localPosition += new Vector3(2f, 0, 0);
    StarsPanel.localPosition += new Vector3(-3.5f, 0, 0);

    scrollerMinPosX = 0;

    // Loaded once and flagged to survive hiding so it can be reused; level and combo count are
    // hidden for in-combat inspection.
    cardInfoPopup = Managers.Popup.Load<CardInfoPopup>(CardInfoPopupPrefab);
    cardInfoPopup.DontDestroyOnHide = true;
    cardInfoPopup.ShowLevel = false;
    cardInfoPopup.ShowComboCount = false;

    ComboResultCard.GetComponent<CardViewFull>().V2 = true;
    PlayResultCard.GetComponent<CardViewFull>().V2 = true;

    // Lets the player inspect the combo result card; dealt hand cards and landed board cards get
    // the same click handler elsewhere.
    ComboResultCard.GetComponent<tk2dUIItem>().OnClickUIItem += OnCardClick;

    // Removed again in OnDestroy, so a destroyed view is not called when settings change.
    Messenger.AddListener("PLAYER_SETTING_UPDATED", OnPlayerSettingsUpdated);

    // In the tutorial the combo panel, left slot and play button become highlightable, the options
    // are hidden and auto combo is forced on.
    if (Managers.Tutorial.IsActive)
    {
      Managers.Tutorial.SetHighlightable(ComboUI.transform.FindChild("PlayCardsPanel").gameObject);
      Managers.Tutorial.SetHighlightable(LeftCardSlot);
      Managers.Tutorial.SetHighlightable(PlayButton);

      OptionsUI.SetActive(false);

      Managers.Player.AutoComboSetting = true;
    }
    else
    {
      // Outside the tutorial, options show unless tutorial missions are active, and always show in
      // PvP.
      OptionsUI.SetActive(!Managers.Mission.TutorialMissionsActive || Managers.Combat.CombatData.IsPVP);
    }

    AutoPlayButton.IsOn = Managers.Player.AutoPilotSetting;
    updateBattleSpeedButton(Managers.Player.CombatSpeedSetting);

    OpponentCommanderMessage.SetActive(false);
    PlayerCommanderMessage.SetActive(false);

    // Visible length grows with the aspect ratio: a 16:9 screen gives 1.778 * 6.75 - 5.5, about
    // 6.5 units.
    Scroller.VisibleAreaLength = (Camera.main.aspect * 6.75f) - 5.5f;
  }

  /// <summary>
  /// Unregisters the settings listener and destroys the map pieces, including any that initialize
  /// adopted from elsewhere in the scene.
  /// </summary>
  void OnDestroy()
  {
    Messenger.RemoveListener("PLAYER_SETTING_UPDATED", OnPlayerSettingsUpdated);
    
    Destroy(mapIsland.gameObject);
    Destroy(mapBackground.gameObject);
    Destroy(mapSky.gameObject);
  }

  /// <summary>
  /// Fills both leader HUDs and island guides, picks the map visuals and registers the leader
  /// portraits and battleground container in allCards. A non-null campaign drives background and
  /// terrain, otherwise the image names and bundle id do. skyImage is used unless a root-level sky
  /// already exists, and in that case it must be a non-empty string.
  /// </summary>
  public void initialize(ServiceCombatCardMapData playerModel, ServiceCombatCardMapData opponentModel, 
    int playerDeckSize, int opponentDeckSize,
    CardBabies.Data.Campaign campaign, int terrainBundleID = 0, string terrainImage = null, string backgroundImage = null, string skyImage = null)
  {
    updateSkillsDisplay(PlayerSkillsPanel, playerModel.BaseStats.Skills);
    updateSkillsDisplay(OpponentSkillsPanel, opponentModel.BaseStats.Skills);

    PlayerPortrait.GetComponent<LeaderPortrait>().initialize(playerModel);
    // Health bars start full, with their maximum taken from base health.
    PlayerHealth.GetComponent<tk2dUIProgressBar>().MaxValue = playerModel.BaseStats.Health;
    PlayerHealth.GetComponent<tk2dUIProgressBar>().Value = playerModel.BaseStats.Health;
    PlayerDeckCount.GetComponent<TextMeshPro>().text = playerDeckSize.ToString();
    PlayerTurnPromt.SetSprite("turn_arrow_off");

    OpponentPortrait.GetComponent<LeaderPortrait>().initialize(opponentModel);
    OpponentHealth.GetComponent<tk2dUIProgressBar>().MaxValue = opponentModel.BaseStats.Health;
    OpponentHealth.GetComponent<tk2dUIProgressBar>().Value = opponentModel.BaseStats.Health;
    OpponentDeckCount.GetComponent<TextMeshPro>().text = opponentDeckSize.ToString();
    OpponentTurnPrompt.SetSprite("turn_arrow_off");

    // Seeds the counters that DealCards and ShowOpponentDraw decrement.
    playerNumCardsRemaining = playerDeckSize;
    opponentNumCardsRemaining = opponentDeckSize;

    PlayerDeckDisplay.Initialize(playerDeckSize, playerModel.BaseCard.Type);
    OpponentDeckDisplay.Initialize(opponentDeckSize, opponentModel.BaseCard.Type);

    PlayerIslandGuide.Init(Managers.Card.GetCardByID(playerModel.CardID), playerModel.Level);
    Bounds guideBounds = PlayerIslandGuide.Portrait.GetBounds();
    Bounds portraitBounds = PlayerPortrait.GetComponent<LeaderPortrait>().portrait.GetBounds();
    // Offsets each island guide so its portrait centre lines up with the leader portrait centre,
    // pushes it back to z 10 and then hides it.
    PlayerIslandGuide.transform.localPosition = new Vector3(portraitBounds.center.x - guideBounds.center.x, portraitBounds.center.y - guideBounds.center.y, 10.0f);
    PlayerIslandGuide.gameObject.SetActive(false);

    OpponentIslandGuide.Init(Managers.Card.GetCardByID(opponentModel.CardID), opponentModel.Level);
    guideBounds = OpponentIslandGuide.Portrait.GetBounds();
    portraitBounds = OpponentPortrait.GetComponent<LeaderPortrait>().portrait.GetBounds();
    OpponentIslandGuide.transform.localPosition = new Vector3(portraitBounds.center.x - guideBounds.center.x, portraitBounds.center.y - guideBounds.center.y, 10.0f);
    OpponentIslandGuide.gameObject.SetActive(false);

    // Swap objects if Background Selection Modal previously changed the background

    // Prior object is the only background object that is not THIS instance
    MapBackground preSelectedBG =
      (from x in GameObject.FindObjectsOfType<MapBackground>()
       where x != mapBackground
       select x)
      .FirstOrDefault();
    // An adopted object moves under this view's parent with its local values kept, takes the
    // replaced object's local position, and becomes the field that OnDestroy will later destroy.
    if (preSelectedBG != null)
    {
      preSelectedBG.transform.SetParent(mapBackground.transform.parent, false);
      preSelectedBG.transform.localPosition = mapBackground.transform.localPosition;
      Destroy(mapBackground.gameObject);
      mapBackground = preSelectedBG;
    }
    // Otherwise we run a normal set
    else if (campaign != null)
    {
      // Without an adopted object, a campaign sets the background; failing that, the explicit
      // background name and bundle id do.
      mapBackground.Init(campaign);
    }
    else
    {
      mapBackground.Init(backgroundImage, terrainBundleID);
    }

    // Prior object is the only terrain object that is not THIS instance

    MapCampaignView preSelectedTerrain =
      (from x in GameObject.FindObjectsOfType<MapCampaignView>()
       where x != mapIsland
       select x)
      .FirstOrDefault();
    // Terrain follows the same adoption rule as the background.
    if (preSelectedTerrain != null)
    {
      preSelectedTerrain.transform.SetParent(mapIsland.transform.parent, false);
      preSelectedTerrain.transform.localPosition = mapIsland.transform.localPosition;
      Destroy(mapIsland.gameObject);
      mapIsland = preSelectedTerrain;
    }
    // Otherwise we run a normal set
    else if (campaign != null)
    {
      mapIsland.Initialize(campaign);
    }
    else
    {
      mapIsland.Initialize(terrainImage, terrainBundleID);
    }

    // Map nodes are hidden and the terrain view's IsLocked flag is cleared for combat display.
    mapIsland.HideNodes();
    mapIsland.IsLocked = false;

    // Prior object is the only sky object that is not THIS instance
    tk2dTiledSprite preSelectedSky =
      (from x in GameObject.FindObjectsOfType<tk2dTiledSprite>()
       where x != mapSky && x.transform.parent == null
       select x)
      .FirstOrDefault();
    // Only a tiled sprite at the scene root counts as an adopted sky, so tiled sprites nested
    // anywhere else are ignored.
    if (preSelectedSky != null)
    {
      preSelectedSky.transform.SetParent(mapSky.transform.parent, false);
      preSelectedSky.transform.localPosition = mapSky.transform.localPosition;
      Destroy(mapSky.gameObject);
      mapSky = preSelectedSky;
    }
    // Otherwise we run a normal set
    else
    {
      // Lowercases the first letter to build the sprite name: a skyImage of Sunset becomes
      // sky_sunset.
      ScreenUtil.SetSprite(mapSky, "sky_" + skyImage.Substring(0, 1).ToLower() + skyImage.Substring(1), terrainBundleID, "Islands");
    }

    // Set uids of the leaders

    PlayerUID = playerModel.CardUID;
    OpponentUID = opponentModel.CardUID;

    // Removing first lets these Adds succeed when the keys are already present, since
    // Dictionary.Add throws on a duplicate key.
    allCards.Remove(OpponentUID);
    allCards.Remove(PlayerUID);
    allCards.Add(OpponentUID, OpponentPortrait);
    allCards.Add(PlayerUID, PlayerPortrait);

    // Key 0 is reserved for the battleground container, and PlayCard also uses 0 to mean an empty
    // slot.
    allCards.Add(0, BGEffectContainer.gameObject);
  }

  /// <summary>
  /// Rescales only tweens carrying the battle-speed id that are still running or paused; tweens
  /// created later read the setting when they are built.
  /// </summary>
  void OnPlayerSettingsUpdated()
  {
    List<AbstractGoTween> tweens = Go.tweensWithId(BATTLE_SPEED_CONTROLLED_TWEEN_ID);
    if (tweens != null)
    {
      foreach (AbstractGoTween tween in tweens)
      {
        if (tween.state == GoTweenState.Running || tween.state == GoTweenState.Paused)
        {
          // NOTE: Use timeScale to control battle speed since GoEvaluator freezes when Time.timeScale = 0
          tween.timeScale = (float)Managers.Player.CombatSpeedSetting;
        }
      }
    }
  }

  /// <summary>
  /// Hides all three skill icons, then shows one per skill, filling Skill1, Skill2 and Skill3 in
  /// order. The panel has only those three children, so the loop expects at most three skills.
  /// </summary>
  void updateSkillsDisplay(Transform skillsPanel, List<ServiceSkillData> skills)
  {
    skillsPanel.FindChild("Skill1").gameObject.SetActive(false);
    skillsPanel.FindChild("Skill2").gameObject.SetActive(false);
    skillsPanel.FindChild("Skill3").gameObject.SetActive(false);

    // Reverses the caller's list in place: the last skill lands in Skill1, and the list stays
    // reversed afterwards.
    skills.Reverse();
    int i = 0;
    foreach (ServiceSkillData skill in skills)
    {
      i ++;
      Transform skillIcon = skillsPanel.FindChild("Skill" + i);
      skillIcon.gameObject.SetActive(true);
      ScreenUtil.SetSprite(skillIcon.FindChild("Image").GetComponent<tk2dSprite>(), Managers.Card.getSkillIcon(skill.SkillID), "placeholderSkillIcon");
      skillIcon.FindChild("Modifier").gameObject.SetActive(skill.HasModifier);
    }
  }

  /// <summary>
  /// Shows up to two battleground effect icons. The container and both holders start hidden. Two
  /// effects pick the two-slot frame, the first alone picks the one-slot frame, and a second effect
  /// without a first leaves everything hidden.
  /// </summary>
  public void updateBGEffects(ServiceCombatBattlegroundEffectData effect1, ServiceCombatBattlegroundEffectData effect2)
  {
    BGEffectContainer.gameObject.SetActive(false);

    Transform eff1Holder = BGEffectContainer.transform.FindChild("BGEffect1");
    eff1Holder.gameObject.SetActive(false);
    Transform eff2Holder = BGEffectContainer.transform.FindChild("BGEffect2");
    eff2Holder.gameObject.SetActive(false);

    if (effect1 && effect2)
    {
      BGEffectContainer.gameObject.SetActive(true);
      BGEffectContainer.SetSprite("BGE_BattleHud_x2");

      eff1Holder.gameObject.SetActive(true);
      tk2dSprite icon = eff1Holder.FindChild("Icon1").GetComponent<tk2dSprite>();
      ScreenUtil.SetSprite(icon, effect1.Icon, "strikeSkillIcon");

      eff2Holder.gameObject.SetActive(true);
      icon = eff2Holder.FindChild("Icon2").GetComponent<tk2dSprite>();
      ScreenUtil.SetSprite(icon, effect2.Icon, "strikeSkillIcon");
    }
    else if (effect1)
    {
      BGEffectContainer.gameObject.SetActive(true);
      BGEffectContainer.SetSprite("BGE_BattleHud_x1");

      eff1Holder.gameObject.SetActive(true);
      tk2dSprite icon = eff1Holder.FindChild("Icon1").GetComponent<tk2dSprite>();
      ScreenUtil.SetSprite(icon, effect1.Icon, "strikeSkillIcon");
    }
  }

  /// <summary>
  /// Opens the info popup on the card chosen by the skills tutorial. If the popup is already
  /// visible, the same setup waits in its hide handler so it runs only after the current view
  /// closes.
  /// </summary>
  public void ShowCardInfoForSkillsTutorial()
  {
    if (cardInfoPopup.IsVisible)
    {
      cardInfoPopup.setOnHide((Popup a) =>
      {
        cardInfoPopup.Init(tutorialCard.CardData, tutorialCard, null, null);
        SetUpCardInfoPopupForSkillsTutorialOnShow();
        SetUpCardInfoPopupForSkillsTutorialOnHide();
        cardInfoPopup.ShowOrQueue();
      });
    }
    else
    {
      cardInfoPopup.Init(tutorialCard.CardData, tutorialCard, null, null);
      SetUpCardInfoPopupForSkillsTutorialOnShow();
      SetUpCardInfoPopupForSkillsTutorialOnHide();
      cardInfoPopup.ShowOrQueue();
    }
  }

  /// <summary>
  /// Locks the popup for the tutorial (no touch, no details, clear background) and makes the chosen
  /// skill icon highlightable.
  /// </summary>
  private void SetUpCardInfoPopupForSkillsTutorialOnShow()
  {
    cardInfoPopup.IsTouchEnabled = false;
    cardInfoPopup.SetCardSkillHighlightableForTutorial(tutorialSkillIndex);
    cardInfoPopup.ShowDetails = false;
    cardInfoPopup.Background = Color.clear;

    // The tutorial fields are cleared only after the popup already holds the card, and the step
    // event fires once the icon can be seen.
    cardInfoPopup.setOnAfterShow((Popup a) =>
    {
      // Once the popup is done animating in, the player can see the skill icon
      // that the tutorial wants to reference and that's when the step event needs to be triggered
      tutorialCard = null;
      tutorialSkillIndex = -1;
      Managers.Tutorial.EventTriggered("cardInfoShown", null);
    });
  }

  /// <summary>
  /// Installs the handlers that undo the tutorial setup when the popup closes.
  /// </summary>
  private void SetUpCardInfoPopupForSkillsTutorialOnHide()
  {
    cardInfoPopup.setOnBeforeHide((Popup a) =>
    {
      // Every skill icon gets the name Icon back before the popup hides.
      foreach (tk2dSprite skillIcon in cardInfoPopup.Card.SkillIcons)
      {
        skillIcon.gameObject.name = "Icon";
      }
    });

    cardInfoPopup.setOnHide((Popup a) =>
    {
      // Completes the animation unit that ShowCardPlay left open when it started a skill tutorial,
      // letting the counter reach zero and VIEW_READY fire.
      onAnimationComplete();
      cardInfoPopup.IsTouchEnabled = true;
      cardInfoPopup.ShowDetails = true;
      cardInfoPopup.Background = new Color(0, 0, 0, 0.8f);
      // Both handlers are cleared so later ordinary inspections do not rerun the tutorial steps.
      cardInfoPopup.setOnAfterShow(null);
      cardInfoPopup.setOnHide(null);
    });
  }

  /// <summary>
  /// Hiding runs the handlers installed above, which restore the popup and finish the pending
  /// animation.
  /// </summary>
  public void HideCardInfoForSkillsTutorial()
  {
    cardInfoPopup.Hide();
  }

  /// <summary>
  /// Instantiates a card view from CardPrefab in the in-hand state, named Card followed by its UID;
  /// callers add it to the collections themselves.
  /// </summary>
  GameObject CreateCard(ServiceCardData data)
  {
    CardViewFull cardView = GameObject.Instantiate(CardPrefab).GetComponent<CardViewFull>();
    cardView.initialize(data, CardView.CardStatus.inHand);
    cardView.V2 = true;
    cardView.name = "Card " + data.CardUID;

    return cardView.gameObject;
  }

  /// <summary>
  /// Removes a card from whichever board row, hand and allCards hold it, then destroys its object.
  /// An unknown UID only logs a warning.
  /// </summary>
  void DestroyCard(int UID)
  {
    if (!allCards.ContainsKey(UID))
    {
      Debug.LogWarning("DestroyCard on a card that's not in allCards dictionary: UID=" + UID);
      return;
    }

    GameObject card = allCards[UID];

    // Board rows are keyed by slot, so the slot is found by searching for the object among the
    // values.
    if (playerBoard.ContainsValue(card))
    {
      playerBoard.Remove(playerBoard.Where(x => x.Value == card).First().Key);
    }

    if (oppBoard.ContainsValue(card))
    {
      oppBoard.Remove(oppBoard.Where(x => x.Value == card).First().Key);
    }

    if (hand.Contains(card))
    {
      hand.Remove(card);
    }

    allCards.Remove(UID);
    Destroy(card);
  }

  /// <summary>
  /// Finds the allCards entry whose value is this object and removes the card by that UID.
  /// </summary>
  void DestroyCard(GameObject card)
  {
    var kp = allCards.Where(x => x.Value == card).First();

    if (kp.Value == null)
    {
      Debug.LogWarning("DestroyCard on a card that's not in allCards dictionary: " + card.name);
      return;
    }

    DestroyCard(kp.Key);
  }

  /// <summary>
  /// Public removal that quietly ignores UIDs with no card on screen.
  /// </summary>
  public void RemoveCard(int CardUID)
  {
    if (!allCards.ContainsKey(CardUID))
    {
      return; // Card is not on the screen, just return
    }

    DestroyCard(allCards[CardUID]);
  }

  /// <summary>
  /// Sizes the scroll content to the highest occupied slot on either row: with slots up to 3 in
  /// use, (3 + 1) * 2.15 = 8.6 units; an empty row counts as slot 0.
  /// </summary>
  void UpdateBoardSize()
  {
    int maxPosition = Mathf.Max(
      (playerBoard.Count > 0) ? playerBoard.Keys.Max() : 0,
      (oppBoard.Count > 0) ? oppBoard.Keys.Max() : 0);

    Scroller.ContentLength = (maxPosition + 1) * 2.15f;
  }
  
  /// <summary>
  /// Tween-callback form, so it can be passed straight to a Go handler.
  /// </summary>
  void onAnimationStarted(AbstractGoTween tween)
  {
    onAnimationStarted();
  }

  /// <summary>
  /// Opens one unit of pending animation work.
  /// </summary>
  void onAnimationStarted()
  {
    _animationCount ++;
  }

  void onAnimationComplete(AbstractGoTween tween)
  {
    onAnimationComplete();
  }
  
  /// <summary>
  /// Closes one unit; on reaching zero it tells listeners the view is idle.
  /// </summary>
  void onAnimationComplete()
  {
    _animationCount --;

    if (_animationCount == 0) 
    {
      Messenger<MonoBehaviour>.Broadcast("VIEW_READY", this);
    }
  }

  /// <summary>
  /// Press on a hand card: lifts it by -0.5 in z and enlarges it, plays the select sound and
  /// records it as selectedCard. Presses on cards outside the hand are ignored.
  /// </summary>
  void OnCardDown(tk2dUIItem item)
  {
    if (!hand.Contains(item.gameObject))
    {
      return;
    }

    // Target scale is 1.25 times the current layout scale, so 0.625 in the combo picker and 0.5 in
    // the fan.
    GoTween liftCard = new GoTween(item.transform, 0.05f, new GoTweenConfig()
      .position(new Vector3(0, 0, -0.5f), true)
      .scale(CardInHandScale(hand.IndexOf(item.gameObject), -1) * 1.25f, false));
    Go.addTween(liftCard);

    Managers.Audio.PlaySound("Combat/cardbabies_select_card");
    selectedCard = item.gameObject;

    // COMBAT_CARD_PICKED is sent only while both slots are empty.
    if (card1 == null && card2 == null)
      Messenger<int>.Broadcast("COMBAT_CARD_PICKED", item.GetComponent<CardView>().cardUID);
  }

  /// <summary>
  /// Release on a hand card decides where it goes. A slotted card returns to the hand unless the
  /// info popup is open; an unslotted card goes to whichever slot collider contains its drop point,
  /// or back to the hand.
  /// </summary>
  void OnCardRelease(tk2dUIItem item)
  {
    if (!hand.Contains(item.gameObject))
    {
      return;
    }

    selectedCard = null;

    if (item.gameObject == card1 || item.gameObject == card2)
    {
      // With the info popup open, the card is re-selected into the slot it already occupies
      // instead of being sent back.
      if (cardInfoPopup.IsVisible)
      {
        StartCoroutine(SelectCard(
          item.GetComponent<CardView>().cardUID,
          (item.gameObject == card1 ? 1 : 2)));
      }
      else
      {
        StartCoroutine(MoveCardToHand(item.gameObject));
      }
    }
    else
    {
      // The drop point takes each slot's own z, so the bounds test effectively compares only x and
      // y.
      Bounds leftBounds = LeftCardSlot.GetComponent<BoxCollider>().bounds;
      Bounds rightBounds = RightCardSlot.GetComponent<BoxCollider>().bounds;

      if (leftBounds.Contains(
        new Vector3(item.transform.position.x, item.transform.position.y, LeftCardSlot.transform.position.z)))
      {
        StartCoroutine(SelectCard(item.GetComponent<CardView>().cardUID, 1));
      }
      else if (rightBounds.Contains(
        new Vector3(item.transform.position.x, item.transform.position.y, RightCardSlot.transform.position.z)))
      {
        StartCoroutine(SelectCard(item.GetComponent<CardView>().cardUID, 2));
      }
      else
      {
        StartCoroutine(MoveCardToHand(item.gameObject));
      }
    }
  }

  /// <summary>
  /// Opens the info popup for a card, adding a banner when the card cannot combo with, or needs
  /// research for, the other chosen card. Ignored during the tutorial.
  /// </summary>
  public void OnCardClick(tk2dUIItem item)
  {
    if (Managers.Tutorial.IsActive)
    {
      return;
    }

    string banner = null;
    string bannerText = null;
    // The other card is the first selected one, or failing that whichever slot is filled.
    GameObject otherSelectedCard = firstSelectedCard;
    if (otherSelectedCard == null)
    {
      otherSelectedCard = (card1 == null ? card2 : card1);
    }

    if (item.GetComponent<CardViewFull>().banner != CardView.Banner.none)
    {
      // Produces "Does not combo with" or "Requires research with", then a new line and the other
      // card's name with a period, or "the other card." when no other card is chosen.
      string bannerTextStart = (item.GetComponent<CardViewFull>().banner == CardView.Banner.noCombo) ? "Does not combo with" : "Requires research with";
      bannerText = bannerTextStart + 
        (otherSelectedCard == null ? "\nthe other card." : "\n" + otherSelectedCard.GetComponent<CardViewFull>().cardName + ".");
      
      switch (item.GetComponent<CardViewFull>().banner)
      {
        case CardView.Banner.noCombo:
          banner = "banner_stop"; 
          break;
        
        case CardView.Banner.needsResearch: 
          banner = "banner_research"; 
          break;
      }
    }

    // The banner sprite is banner_stop or banner_research; text and sprite both stay null for a
    // card without a banner.
    cardInfoPopup.Init(item.GetComponent<CardViewFull>().CardData, item.GetComponent<CardViewFull>(), bannerText, banner).Show();
  }

  /// <summary>
  /// Sends each slotted card back to the hand; once both are gone, ComboUIUpdated resets the
  /// picker.
  /// </summary>
  void ClearComboUI()
  {
    if (card1 != null)
    {
      StartCoroutine(MoveCardToHand(card1));
    }

    if (card2 != null)
    {
      StartCoroutine(MoveCardToHand(card2));
    }
  }

  /// <summary>
  /// Empties both slots in the record only, without moving cards, hides the result card, re-enables
  /// and clears banners on every hand card, and broadcasts COMBAT_CARD_UNSELECTED.
  /// </summary>
  void ResetComboUI()
  {
    card1 = null;
    card2 = null;

    ComboResultCard.SetActive(false);

    EnableAllCardsInHand();
    RemoveAllComboStatusBanners();

    Messenger.Broadcast("COMBAT_CARD_UNSELECTED");
  }

  /// <summary>
  /// Returns the play stage to its Off state with all three display cards fully transparent.
  /// </summary>
  void ResetPlayUI()
  {
    PlayComboAnimator.Play("Off");
    PlayResultCard.GetComponent<CardView>().color = Color.clear;
    PlayLeftCard.GetComponent<CardView>().color = Color.clear;
    PlayRightCard.GetComponent<CardView>().color = Color.clear;
  }

  /// <summary>
  /// Makes every hand card active, clickable and face-up on the Default layer, undoing the state
  /// that dealing and playing change.
  /// </summary>
  void ResetHand()
  {
    foreach (GameObject card in hand)
    {
      card.SetActive(true);
      card.GetComponent<BoxCollider>().enabled = true;
      card.GetComponent<CardViewFull>().showCardFront();
      ScreenUtil.SetLayer(card.gameObject, "Default");
    }
  }

  /// <summary>
  /// Opens the combo picker: spreads the hand flat at 0.5 scale and enables dragging. Does nothing
  /// while the hand is disabled or empty.
  /// </summary>
  public void ExpandHand()
  {
    if (!HandEnabled)
    {
      return;
    }
    
    if (hand.Count == 0)
    {
      return;
    }

    ResetComboUI();
    ResetHand();

    // ComboUI must be active before the layout loop, because the position, rotation and scale
    // helpers read its active state to choose the flat layout. The container collider is turned
    // back on by MinimizeHand.
    ComboUI.SetActive(true);
    CardsInHandContainer.GetComponent<Collider>().enabled = false;

    GoTweenFlow shiftCards = new GoTweenFlow();

    Managers.Audio.PlaySound("Combat/cardbabies_combo_menu");

    for (int i = 0; i < hand.Count; i++)
    {
      // Pending tweens on each card are killed first so an earlier move cannot fight this 0.1 s
      // reposition.
      Go.killAllTweensWithTarget(hand[i].transform);
      GoTween repositionCard = new GoTween(hand[i].transform, 0.1f, new GoTweenConfig()
        .scale(CardInHandScale(i, -1), false)
        .localPosition(CardInHandPosition(i, -1), false)
        .localEulerAngles(CardInHandRotation(i, -1), false)
        .setEaseType(GoEaseType.QuadOut));
      shiftCards.insert(0, repositionCard);
      hand[i].GetComponent<tk2dUIDragItem>().enabled = true;
    }

    // The tutorial step advances only after every card has finished moving.
    if (Managers.Tutorial.IsActive)
    {
      shiftCards.setOnCompleteHandler((AbstractGoTween a) =>
      {
        Managers.Tutorial.EventTriggered("handShown", null);
      });
    }

    shiftCards.play();
  }

  /// <summary>
  /// Closes the picker: clears the slot record, hides ComboUI, tweens the cards back into the fan
  /// and turns dragging off.
  /// </summary>
  public IEnumerator MinimizeHand()
  {
    ResetComboUI();

    // Deactivated before the loop so the helpers return the fanned layout.
    ComboUI.SetActive(false);

    for (int i = 0; i < hand.Count; i++)
    {
      Go.addTween(new GoTween(hand[i].transform, 0.1f, new GoTweenConfig()
        .scale(CardInHandScale(i, -1), false)
        .localPosition(CardInHandPosition(i, -1), false)
        .localEulerAngles(CardInHandRotation(i, -1), false)
        .setEaseType(GoEaseType.QuadOut)));
      hand[i].GetComponent<tk2dUIDragItem>().enabled = false;
    }

    // Waits out the 0.1 s tweens before the container takes touches again.
    yield return new WaitForSeconds(0.1f);
    CardsInHandContainer.GetComponent<Collider>().enabled = true;
  }

  /// <summary>
  /// Puts the hand card with CardUID into a slot, or into the first empty one when slot is 0 (left
  /// if empty, otherwise right). Does nothing when the picker is closed or the card is not in the
  /// hand.
  /// </summary>
  public IEnumerator SelectCard(int CardUID, int slot = 0)
  {
    if (!ComboUI.activeSelf)
    {
      yield break;
    }

    GameObject card = hand.Find(x => x.GetComponent<CardView>().cardUID == CardUID);
    if (card == null)
    {
      yield break;
    }

    if (slot == 0)
    {
      slot = (card1 == null ? 1 : 2);
    }

    // A card carrying a banner is refused: a four-second message names the other card and the card
    // goes back to the hand.
    if (card.GetComponent<CardViewFull>().banner != CardView.Banner.none)
    {
      GameObject otherCard = (slot == 1 ? card2 : card1);
      string msg = (card.GetComponent<CardViewFull>().banner == CardView.Banner.noCombo) ? "Does not combo with " : "Requires research with ";

      msg += (otherCard == null ? "the other card." : otherCard.GetComponent<CardViewFull>().cardName+".");
      Managers.Popup.Message(msg, null, null, 4.0f);
      yield return StartCoroutine(MoveCardToHand(card));
    }
    else
    {
      // Waits for the slot move, then reports the new selection through ComboUIUpdated.
      yield return StartCoroutine(MoveCardToSlot(card, slot));

      if (Managers.Tutorial.IsActive)
      {
        Managers.Tutorial.EventTriggered("cardSelected", null);
      }

      ComboUIUpdated();
    }
  }

  /// <summary>
  /// Clears the card from both slots and from firstSelectedCard, then tweens it to its fan position
  /// over 0.125 s and reports the new selection. A card no longer in the hand is only removed from
  /// the slot record.
  /// </summary>
  IEnumerator MoveCardToHand(GameObject card)
  {
    if (card == card1)
    {
      card1 = null;
    }

    if (card == card2)
    {
      card2 = null;
    }

    if (firstSelectedCard == card)
    {
      firstSelectedCard = null;
    }

    int index = hand.IndexOf(card);
    if (index < 0)
    {
      yield break;
    }

    Vector3 position = CardInHandPosition(index, -1);
    float scale = CardInHandScale(index, -1);

    Go.addTween(new GoTween(card.transform, 0.125f, new GoTweenConfig()
      .localPosition(position, false)
      .scale(scale, false)
      .setEaseType(GoEaseType.QuadOut)));
    
    yield return new WaitForSeconds(0.125f);

    // Runs after every return, so emptying the last slot resets the picker.
    ComboUIUpdated();
  }

  /// <summary>
  /// Places a card in slot 1 (left) or slot 2 (right), first sending any card it displaces back to
  /// the hand; a card moved over from the other slot leaves that slot empty.
  /// </summary>
  IEnumerator MoveCardToSlot(GameObject card, int slot)
  {
    if (slot == 1)
    {
      // With both slots full and this slot holding the first pick, a new card also clears the
      // other slot. Each started return runs up to its first yield at once, clearing its slot and
      // firstSelectedCard, so the new card then becomes the first pick of a fresh pair.
      if (card1 && card2 && card1 == firstSelectedCard && card != card2 && card != card1)
      {
        StartCoroutine(MoveCardToHand(card2));
      }

      // Any other card already in this slot goes back to the hand.
      if (card1 && card1 != card)
      {
        StartCoroutine(MoveCardToHand(card1));
      }

      if (card2 == card)
      {
        card2 = null;
      }

      card1 = card;
    }
    else
    {
      if (card1 && card2 && card2 == firstSelectedCard && card != card1 && card != card2)
      {
        StartCoroutine(MoveCardToHand(card1));
      }

      if (card2 != null && card2 != card)
      {
        StartCoroutine(MoveCardToHand(card2));
      }

      if (card1 == card)
      {
        card1 = null;
      }

      card2 = card;      
    }
    
    // Records the first card placed since the slots were emptied.
    if (firstSelectedCard == null)
    {
      firstSelectedCard = card;
    }

    // Moves in world space to the chosen slot and takes that slot's world scale.
    Vector3 position = (slot == 2) ? RightCardSlot.transform.position : LeftCardSlot.transform.position;
    Vector3 scale = (slot == 2) ? RightCardSlot.transform.lossyScale : LeftCardSlot.transform.lossyScale;

    GoTween repositionCard = new GoTween(card.transform, 0.125f, new GoTweenConfig()
      .position(position, false)
      .scale(scale, false)
      .setEaseType(GoEaseType.QuadOut));
    Go.addTween(repositionCard);

    yield return new WaitForSeconds(0.125f);
  }

  /// <summary>
  /// Broadcasts the current selection: both UIDs when both slots are filled, one UID when only one
  /// is, and a picker reset when neither is.
  /// </summary>
  void ComboUIUpdated()
  {
    if (card1 != null && card2 != null)
    {
      Messenger<int, int>.Broadcast("COMBAT_COMBO_SELECTED", card1.GetComponent<CardView>().cardUID, card2.GetComponent<CardView>().cardUID);
    }
    else
    {
      GameObject card = card1 == null ? card2 : card1;
      if (card != null)
      {
        Messenger<int>.Broadcast("COMBAT_CARD_SELECTED", card.GetComponent<CardView>().cardUID);
      }
      else
      {
        ResetComboUI();
      }
    }
  }

  /// <summary>
  /// Sets a banner on each unslotted hand card: needsResearch for UIDs in unlearnedCardUIDs, else
  /// noCombo for UIDs in invalidCardUIDs, else none. A UID in both lists gets needsResearch.
  /// </summary>
  public void ShowComboStatusBannerForCardsInHand(List<int> unlearnedCardUIDs, List<int> invalidCardUIDs)
  {
    for (int i = 0; i < hand.Count; i++)
    {
      if (hand[i] == card1 || hand[i] == card2)
      {
        continue;
      }

      CardView cardView = hand[i].GetComponent<CardView>();
    
      if (unlearnedCardUIDs.Contains(cardView.cardUID))
      {
        cardView.banner = CardView.Banner.needsResearch;
      }
      else if (invalidCardUIDs.Contains(cardView.cardUID))
      {
        cardView.banner = CardView.Banner.noCombo;
      }
      else
      {
        cardView.banner = CardView.Banner.none;
      }
    }
  }

  /// <summary>
  /// Null hides the result card; otherwise it is filled in the in-slot state and moved to ComboUI's
  /// sorting layer before being shown.
  /// </summary>
  public void DisplayComboResult(ServiceCardData card)
  {
    if (card == null)
    {
      ComboResultCard.SetActive(false);
    }
    else
    {
      ComboResultCard.GetComponent<CardViewFull>().initialize(card, CardView.CardStatus.inSlot);
      ScreenUtil.SetSortingLayer(ComboResultCard, ScreenUtil.GetSortingLayer(ComboUI), true);
      ComboResultCard.SetActive(true);
    }
  }

  public void RemoveAllComboStatusBanners()
  {
    foreach (GameObject card in hand)
    {
      card.GetComponent<CardView>().banner = CardView.Banner.none;
    }
  }

  /// <summary>
  /// Enables hand cards whose UIDs are listed and disables the rest, leaving the pressed card and
  /// both slotted cards as they are.
  /// </summary>
  public void EnableCardsInHand(List<int> cardUIDs)
  {
    for (int i = 0; i < hand.Count; i++)
    {
      if (hand[i] == selectedCard || hand[i] == card1 || hand[i] == card2)
      {
        continue;
      }

      CardView cardView = hand[i].GetComponent<CardView>();

      if (cardUIDs.Contains(cardView.cardUID))
      {
        EnableCard(cardView.gameObject);
      }
      else
      {
        DisableCard(cardView.gameObject);
      }
    }
  }

  /// <summary>
  /// Enabling also turns dragging back on.
  /// </summary>
  void EnableCard(GameObject o)
  {
    o.GetComponent<CardView>().enable();
    o.GetComponent<tk2dUIDragItem>().enabled = true;
  }

  /// <summary>
  /// Only the view is disabled here; the drag item keeps whatever state it had.
  /// </summary>
  void DisableCard(GameObject o)
  {
    o.GetComponent<CardView>().disable();
  }

  public void EnableAllCardsInHand()
  {
    foreach (GameObject card in hand)
    {
      EnableCard(card);
    }
  }

  /// <summary>
  /// Broadcasts COMBAT_CARD_PLAY with each slot's UID, 0 for an empty slot, and false as the third
  /// value; nothing is sent when both slots are empty.
  /// </summary>
  public void PlayCard()
  {
    int UID1 = (card1 ? card1.GetComponent<CardView>().cardUID : 0);
    int UID2 = (card2 ? card2.GetComponent<CardView>().cardUID : 0);

    if (UID1 == 0 && UID2 == 0)
    {
      return;
    }

    Messenger<int, int, bool>.Broadcast("COMBAT_CARD_PLAY", UID1, UID2, false);
  }

  /// <summary>
  /// Empties the slots; blocked during the tutorial.
  /// </summary>
  public void ClearCard()
  {
    if (Managers.Tutorial.IsActive)
    {
      return;
    }

    ClearComboUI();
  }

  /// <summary>
  /// Closes the picker; blocked during the tutorial.
  /// </summary>
  public void CancelCard()
  {
    if (Managers.Tutorial.IsActive)
    {
      return;
    }

    StartCoroutine(MinimizeHand());
  }

  /// <summary>
  /// Divides a wait by combat speed: at speed 2, CombatWait(0.4f) waits 0.2 s.
  /// </summary>
  WaitForSeconds CombatWait(float seconds)
  {
    return new WaitForSeconds(seconds / Managers.Player.CombatSpeedSetting);
  }

  /// <summary>
  /// Same scaling as a number, for durations handed to animations: CombatTime(2) at speed 2 gives
  /// 1.
  /// </summary>
  float CombatTime(float seconds)
  {
    return seconds / Managers.Player.CombatSpeedSetting;
  }

  /// <summary>
  /// Intro animation: after 0.5 s, zooms the background, darkens its overlay and brings the star
  /// panel, button panel and both decks into place, holding the animation count open until the flow
  /// ends.
  /// </summary>
  public IEnumerator BoardDrop()
  {
    onAnimationStarted();

    yield return new WaitForSeconds(0.5f);

    // Timeline: zoom and overlay at 0, both panels at 0.15, both decks at 0.5.
    GoTweenFlow boardDropAnim = new GoTweenFlow();
    boardDropAnim.autoRemoveOnComplete = true;

    GoTweenChain zoomInAnim = new GoTweenChain();
    zoomInAnim.autoRemoveOnComplete = true;
    // Overshoots to 1.4 over 0.5 s, then settles at 1.25 over 0.2 s.
    zoomInAnim.append(new GoTween(Background, 0.5f, new GoTweenConfig()
      .scale(1.4f, false)
      .setEaseType(GoEaseType.QuadIn)));
    zoomInAnim.append(new GoTween(Background, 0.2f, new GoTweenConfig()
      .scale(1.25f, false)
      .setEaseType(GoEaseType.QuadOut)));
    boardDropAnim.insert(0, zoomInAnim);

    tk2dSlicedSprite overlay = Background.FindChild("Overlay").GetComponent<tk2dSlicedSprite>();
    boardDropAnim.insert(0, new GoTween(overlay, 0.5f, new GoTweenConfig()
      .colorProp("color", new Color(0, 0, 0, 0.5f), false)
      .setEaseType(GoEaseType.QuadInOut)));

    GoTweenChain popInAnim = new GoTweenChain();
    popInAnim.autoRemoveOnComplete = true;
    // Moves +3.5 in x, undoing Awake's -3.5, while stretched to 1.35 wide, then returns to normal
    // scale.
    popInAnim.append(new GoTween(StarsPanel, 0.4f, new GoTweenConfig()
      .localPosition(new Vector3(3.5f, 0f, 0f), true)
      .scale(new Vector3(1.35f, 1.0f, 1.0f), false)
      .setEaseType(GoEaseType.QuadIn)));
    popInAnim.append(new GoTween(StarsPanel, 0.2f, new GoTweenConfig()
      .scale(1.0f, false)
      .setEaseType(GoEaseType.QuadOut)));
    boardDropAnim.insert(0.15f, popInAnim);

    GoTweenChain buttonsInAnim = new GoTweenChain();
    buttonsInAnim.autoRemoveOnComplete = true;
    // Moves -2 in x, undoing Awake's +2.
    buttonsInAnim.append(new GoTween(RightButtonsPanel, 0.4f, new GoTweenConfig()
      .localPosition(new Vector3(-2f, 0f, 0f), true)
      .scale(new Vector3(1.35f, 1.0f, 1.0f), false)
      .setEaseType(GoEaseType.QuadIn)));
    buttonsInAnim.append(new GoTween(RightButtonsPanel, 0.2f, new GoTweenConfig()
      .scale(1.0f, false)
      .setEaseType(GoEaseType.QuadOut)));
    boardDropAnim.insert(0.15f, buttonsInAnim);
    
    boardDropAnim.insert(0.5f, PlayerDeckDisplay.DeckDropInTween());
    boardDropAnim.insert(0.5f, OpponentDeckDisplay.DeckDropInTween());

    boardDropAnim.play();

    // Waits the flow's duration in real time rather than through CombatWait.
    yield return new WaitForSeconds(boardDropAnim.duration);

    onAnimationComplete();
  }

  /// <summary>
  /// Lights the player's arrow and dims the opponent's. Starting and completing back to back keeps
  /// the counter balanced and fires VIEW_READY if nothing else is pending.
  /// </summary>
  public IEnumerator ShowPlayerTurnPrompt()
  {
    onAnimationStarted();

    PlayerTurnPromt.SetSprite("turn_arrow_on");
    OpponentTurnPrompt.SetSprite("turn_arrow_off");

    onAnimationComplete();
    yield break;
  }

  public IEnumerator ShowOpponentTurnPrompt()
  {
    onAnimationStarted();

    PlayerTurnPromt.SetSprite("turn_arrow_off");
    OpponentTurnPrompt.SetSprite("turn_arrow_on");

    onAnimationComplete();
    yield break;
  }

  /// <summary>
  /// Board slot to local position: x is 2.15 per slot, y is 1.65 on the opponent row and -1.35 on
  /// the player row, so player slot 2 is (4.3, -1.35, 0).
  /// </summary>
  Vector3 CardOnBoardPosition(int position, bool isOpponent)
  {
    float x = 2.15f * position;
    float y = (isOpponent ? 1.65f : -1.35f);
    float z = 0;

    return new Vector3(x, y, z);
  }

  /// <summary>
  /// Local hand position for index position out of total cards (hand.Count when total is negative).
  /// Cards centre on the middle index; the fan adds a downward arc, the picker lays them flat. An
  /// empty total returns the origin.
  /// </summary>
  Vector3 CardInHandPosition(int position, int total = -1)
  {
    if (total < 0)
    {
      total = hand.Count;
    }

    if (total == 0)
    {
      return Vector3.zero;
    }

    bool inComboMode = ComboUI.activeSelf;
    
    // Offset from the middle index: with 5 cards, positions 0 to 4 become -2 to 2.
    float payloadPosition = (position - ((float)(total - 1) / 2.0f));

    // Picker spacing is 2.04 per card; fan spacing is 3.5 / total, shifted 0.5 right. With 5
    // cards, position 0 sits at x -4.08 in the picker and at -2 * 0.7 + 0.5 = -0.9 in the fan.
    float xAxisWidth = (inComboMode ? (total) * 2.04f : 3.5f);
    float x = (
      inComboMode
      ? (payloadPosition) * xAxisWidth / total
      : (payloadPosition) * xAxisWidth / total + 0.5f);

    // Fan y sags with the square of the offset: position 0 of 5 sits at -1.6 - 4 * 0.05 = -1.8.
    float y = (inComboMode ? 0f : -1.6f - payloadPosition * payloadPosition * 0.05f);
    // Each later card is 0.01 lower in z, so overlaps stack in hand order.
    float z = -position * 0.01f;

    return new Vector3(x, y, z);
  }

  /// <summary>
  /// Fan tilt for a hand index: zero in the picker, otherwise 30 degrees spread across the hand,
  /// left end tilted positive.
  /// </summary>
  Vector3 CardInHandRotation(int position, int total = -1)
  {
    if (total < 0)
    {
      total = hand.Count;
    }

    bool inComboMode = ComboUI.activeSelf;
    
    if (total == 0)
    {
      return Vector3.zero;
    }

    // With 5 cards the step is -6 degrees, giving 12, 6, 0, -6 and -12 for positions 0 to 4.
    float rotationZ = (inComboMode ? 0f : (position - ((float)(total - 1) / 2.0f)) * (-30f / total));

    // If the card's current angle exceeds the target by more than 180, 360 is added so the tween
    // turns the short way: current 348 with target -12 becomes a target of 348.
    if (position < hand.Count)
    {
      if (hand[position].transform.localEulerAngles.z - rotationZ > 180)
      {
        rotationZ += 360;
      }
    }

    return new Vector3(0, 0, rotationZ);
  }

  /// <summary>
  /// Picker cards use 0.5 scale and fan cards 0.4.
  /// </summary>
  float CardInHandScale(int position, int total = -1)
  {
    bool inComboMode = ComboUI.activeSelf;
    return (inComboMode ? 0.5f : 0.4f);
  }

  /// <summary>
  /// Re-lays the hand for totalCount slots, starting one card every 0.1 s of combat time; DealCards
  /// passes a count that includes cards still arriving, so the existing ones make room.
  /// </summary>
  public IEnumerator ShiftCardsInHand(int totalCount = -1)
  {
    if (totalCount < 0)
    {
      totalCount = hand.Count;
    }

    for (int i = 0; i < hand.Count; i++)
    {
      Vector3 updatedPos = CardInHandPosition(i, totalCount);
      Vector3 updatedRot = CardInHandRotation(i, totalCount);
      Go.addTween(new CombatGoTween(hand[i].transform, 0.25f, new GoTweenConfig()
        .localPosition(updatedPos, false)
        .localEulerAngles(updatedRot, false)
        .setEaseType(GoEaseType.QuadInOut)));
      yield return CombatWait(0.1f);
    }
  }

  /// <summary>
  /// Deals new cards into the player's hand: creates each hidden, makes room in the fan, plays the
  /// deck draw, then flies each card in face-down and flips it into place, holding the animation
  /// count open throughout.
  /// </summary>
  public IEnumerator DealCards(List<ServiceCombatCardMapData> cards)
  {
    onAnimationStarted();

    int currentCount = hand.Count;
    int totalCount = hand.Count + cards.Count;
    List<GameObject> newCards = new List<GameObject>();

    // New cards join hand and allCards before any tween so the layout already counts them; they
    // stay inactive, collider off and on the Effects layer until their flight.
    for (int i = 0; i < cards.Count; i++)
    {
      GameObject playerCard = CreateCard(cards[i]);
      playerCard.GetComponent<tk2dUIItem>().OnDownUIItem += OnCardDown;
      playerCard.GetComponent<tk2dUIItem>().OnReleaseUIItem += OnCardRelease;
      playerCard.GetComponent<tk2dUIItem>().OnClickUIItem += OnCardClick;
      Managers.Tutorial.SetHighlightable(playerCard);
      ScreenUtil.SetLayer(playerCard, "Effects");
      playerCard.GetComponent<BoxCollider>().enabled = false;
      playerCard.SetActive(false);

      allCards.Add(playerCard.GetComponent<CardView>().cardUID, playerCard);
      hand.Add(playerCard);
      newCards.Add(playerCard);
    }
    
    // Existing cards shift before any new card appears.
    yield return StartCoroutine(ShiftCardsInHand(totalCount));

    PlayerDeckDisplay.DrawCardsTween(cards.Count, false).play();
    yield return CombatWait(0.4f);

    // Each new card starts 0.35 s of combat time after the previous one.
    for (int i = 0; i < newCards.Count; i++)
    {
      GoTweenFlow dealCardsAnim = new GoTweenFlow();

      GameObject playerCard = newCards[i];
      Vector3 playerCardTargetRot = CardInHandRotation(currentCount + i, totalCount);
      Vector3 playerCardTargetPos = CardsInHandContainer.TransformPoint(CardInHandPosition(currentCount + i, totalCount));
      float playerCardTargetScale = CardInHandScale(currentCount + i, totalCount);
      // Starts off-screen left at x -10, 0.8 further along z than its target, and passes through x
      // 0 on its way.
      Vector3 startPos = new Vector3(-10, 0, playerCardTargetPos.z - 0.8f);
      Vector3 startRot = new Vector3(0, 0, -100);
      Vector3 midPos = new Vector3(0, 0, playerCardTargetPos.z - 0.8f);
      Vector3 midRot = new Vector3(0, 0, 0);

      playerCard.transform.localScale = Vector3.one * 0.5f;
      playerCard.transform.position = startPos;
      playerCard.transform.eulerAngles = startRot;
      playerCard.transform.SetParent(CardsInHandContainer, true);
      playerCard.SetActive(true);
      playerCard.GetComponent<CardViewFull>().showCardBack();

      // Keeps the flip short from an upright card: a target of 348 degrees becomes -12.
      if (playerCardTargetRot.z - midRot.z > 180)
      {
        playerCardTargetRot -= new Vector3(0, 0, 360);
      }

      Vector3[] playerCardSpline = new Vector3[3] {
        startPos, 
        midPos, 
        playerCardTargetPos
      };

      // Per card: a 1.5 s curved flight and a 0.75 s spin upright from -100 both at 0, scaling
      // from 0.5 to fan scale from 0.75 s, and the flip into the fan angle at 0.95 s.
      GoTween movePlayerCard = new GoTween(playerCard.transform, 1.5f, new GoTweenConfig()
        .positionPath(new GoSpline(playerCardSpline), false, GoLookAtType.None)
        .setEaseType(GoEaseType.QuadInOut));

      GoTween rotatePlayerCard = new GoTween(playerCard.transform, 0.75f, new GoTweenConfig()
        .localEulerAngles(midRot, false)
        .setEaseType(GoEaseType.QuadIn));

      GoTween scalePlayerCard = new GoTween(playerCard.transform, 0.75f, new GoTweenConfig()
        .scale(playerCardTargetScale, false)
        .setEaseType(GoEaseType.QuadIn));

      GoTween flipPlayerCard = new GoTween(playerCard.transform, 0.25f, new GoTweenConfig()
        .localEulerAngles(playerCardTargetRot, false)
        .setEaseType(GoEaseType.QuadIn)
        .onComplete((AbstractGoTween x) =>
        {
          Transform t = (x as GoTween).target as Transform;
          t.localEulerAngles = new Vector3(t.localEulerAngles.x, 0f, t.localEulerAngles.z);
          // Once landed the card becomes clickable and the player's deck count drops by one.
          t.GetComponent<BoxCollider>().enabled = true;
          t.GetComponent<CardViewFull>().V2 = true;
          playerNumCardsRemaining --;
          PlayerDeckCount.GetComponent<TextMeshPro>().text = playerNumCardsRemaining.ToString();
          Managers.Audio.PlaySound("Combat/cardbabies_dealing_cards");
        })
        .onBegin((AbstractGoTween x) =>
        {
          // At flip start the card moves to the Default layer and turns face-up at combat speed.
          Transform t = (x as GoTween).target as Transform;
          ScreenUtil.SetLayer(t.gameObject, "Default");
          t.GetComponent<CardViewFull>().flipCard((float)Managers.Player.CombatSpeedSetting);
        }));

      dealCardsAnim.insert(0, movePlayerCard)
               .insert(0, rotatePlayerCard)
               .insert(0.75f, scalePlayerCard)
               .insert(0.95f, flipPlayerCard);

      // The whole flow plays at combat speed.
      CombatGoTween.UpdateTween(dealCardsAnim).play();
  
      yield return CombatWait(0.35f);
    }

    // A final 1.2 s wait lets the last flight finish before ResetHand; skipped when nothing was
    // dealt.
    if (cards.Count > 0)
    {
      yield return CombatWait(1.2f);
    }

    ResetHand();

    onAnimationComplete();
  }

  /// <summary>
  /// Bobs a card 0.1 up and down for 100 half-second ping-pong legs, shows its rarity glow and
  /// plays its card animation, returning after half a second.
  /// </summary>
  IEnumerator HoverCard(GameObject card)
  {
    Go.addTween(new CombatGoTween(card.transform, 0.5f, new GoTweenConfig()
      .localPosition(new Vector3(0, 0.1f, 0f), true)
      .setEaseType(GoEaseType.QuadInOut)
      .setIterations(100, GoLoopType.PingPong)));

    card.GetComponent<CardView>().showRarityGlow();

    card.GetComponent<CardView>().playCardAnimation();

    yield return CombatWait(0.5f);
  }

  /// <summary>
  /// Opponent plays a card: their deck display draws, the card flies face-down from the left to the
  /// play stage, flips and hovers. The opponent deck count drops even when skipActions is set.
  /// </summary>
  IEnumerator ShowOpponentDraw(GameObject playedCard)
  {
    // Cards drawn: 0 for the leader's defense card, 2 for a combo, otherwise 1.
    int numCardsDrawn = 1;
    if (playedCard.GetComponent<CardViewFull>().cardID == OpponentPortrait.GetComponent<LeaderPortrait>().card.DefenseCardID)
    {
      numCardsDrawn = 0;
    }
    else if (playedCard.GetComponent<CardViewFull>().isCombo)
    {
      numCardsDrawn = 2;
    }

    if (!skipActions)
    {
      playedCard.SetActive(false);
      ScreenUtil.SetLayer(playedCard, "Effects");
      playedCard.GetComponent<CardViewFull>().V2 = false;

      if (numCardsDrawn > 0)
      {
        OpponentDeckDisplay.DrawCardsTween(numCardsDrawn, true).play();
      }

      yield return CombatWait(0.4f);

      playedCard.SetActive(true);
      playedCard.GetComponent<CardViewFull>().showCardBack();
      playedCard.transform.SetParent(CardsOnBoardContainer, true);
      playedCard.transform.localScale = Vector3.one * 0.5f;

      // Flight from (-10, 2) through (-1, 1) to the play stage at z -5, spinning from 260 to 360
      // degrees.
      Vector3 startPos = new Vector3(-10, 2f, -4f);
      Vector3 startRot = new Vector3(0, 0, 260);

      Vector3 midPos = new Vector3(-1, 1f, -4f);
      Vector3 midRot = new Vector3(0, 0, 360);
      Vector3 midRot2 = new Vector3(0, 0, 0);

      playedCard.transform.position = startPos;
      playedCard.transform.eulerAngles = startRot;

      Vector3 playedCardTargetRot = new Vector3(0, 0, 0);
      Vector3 playedCardTargetPos = new Vector3(PlayResultCard.transform.position.x, PlayResultCard.transform.position.y, -5f);
      // Converts the stage card's world scale into this container's local scale.
      float playedCardTargetScale = PlayResultCard.transform.lossyScale.x / CardsOnBoardContainer.lossyScale.x;

      Vector3[] playedCardSpline = new Vector3[3] {
        startPos,
        midPos,
        playedCardTargetPos
      };

      GoTween movePlayedCard = new CombatGoTween(playedCard.transform, 1f, new GoTweenConfig()
        .positionPath(new GoSpline(playedCardSpline), false, GoLookAtType.None)
        .scale(playedCardTargetScale, false)
        .setEaseType(GoEaseType.QuadInOut));
      Go.addTween(movePlayedCard);

      GoTween rotatePlayedCard = new CombatGoTween(playedCard.transform, 0.5f, new GoTweenConfig()
        .localEulerAngles(midRot, false)
        .setEaseType(GoEaseType.QuadIn));
      Go.addTween(rotatePlayedCard);

      yield return CombatWait(0.75f);

      Managers.Audio.PlaySound("cardflip_sfx");

      // Snapped to 0, the same angle as 360, before the final 0.25 s uptilt.
      playedCard.transform.eulerAngles = midRot2;
      playedCard.GetComponent<CardViewFull>().V2 = true;
      GoTween uptilt = new CombatGoTween(playedCard.transform, 0.25f, new GoTweenConfig()
        .localEulerAngles(playedCardTargetRot, false)
        .setEaseType(GoEaseType.QuadIn));
      Go.addTween(uptilt);

      playedCard.GetComponent<CardViewFull>().flipCard((float)Managers.Player.CombatSpeedSetting);

      yield return CombatWait(0.25f);

      ScreenUtil.SetLayer(playedCard, "Default");

      yield return StartCoroutine(HoverCard(playedCard));
    }

    opponentNumCardsRemaining -= numCardsDrawn;
    OpponentDeckCount.GetComponent<TextMeshPro>().text = opponentNumCardsRemaining.ToString();
  }

  /// <summary>
  /// Shows a hand card being played, alone or as the combo of UID1 and UID2, on the play stage,
  /// then removes the source cards; the result card stays on the stage for ShowCardPlay to take
  /// over.
  /// </summary>
  public IEnumerator PlayComboResultCard(ServiceCardData card, int UID1 = 0, int UID2 = 0, bool autoplay = false)
  {
    if (!allCards.ContainsKey(card.CardUID))
    {
      yield return null;
    }

    onAnimationStarted();

    ComboUI.SetActive(false);
    ResetPlayUI();
    PlayResultCard.GetComponent<CardView>().initialize(card, CardView.CardStatus.offScreen);
    PlayUI.SetActive(true);

    // Every involved card leaves the hand before MinimizeHand re-lays it.
    if (UID1 != 0 && hand.Contains(allCards[UID1])) hand.Remove(allCards[UID1]);
    if (UID2 != 0 && hand.Contains(allCards[UID2])) hand.Remove(allCards[UID2]);
    if (card.CardUID != 0 && allCards.ContainsKey(card.CardUID) && hand.Contains(allCards[card.CardUID])) hand.Remove(allCards[card.CardUID]);
    StartCoroutine(MinimizeHand());

    if (!skipActions)
    {
      // With no source UIDs, the played card itself becomes the single source.
      if (UID1 == 0 && UID2 == 0 && card.CardUID > 0)
      {
        UID1 = card.CardUID;
      }

      // Single-card path: the card flies to the stage, the NoCombo state plays and the sources are
      // destroyed.
      if (UID1 == 0 || UID2 == 0)
      {
        GameObject C = allCards[card.CardUID];
        C.transform.SetParent(PlayUI.transform, true);
        C.transform.localPosition = new Vector3(
          C.transform.localPosition.x,
          C.transform.localPosition.y,
          -0.02f);

        Vector3 targetPos = PlayResultCard.transform.position;
        float targetScale = C.transform.localScale.x * PlayResultCard.transform.lossyScale.x / C.transform.lossyScale.x;
        // Picks 360 or 0 as the nearest upright angle: a card tilted to 350 goes to 360, one at 12
        // goes to 0.
        float targetZRot = (C.transform.eulerAngles.z > 180 ? 360 : 0);
        Go.addTween(new CombatGoTween(C.transform, 0.25f, new GoTweenConfig()
          .position(targetPos, false)
          .scale(targetScale, false)
          .eulerAngles(new Vector3(0, 0, targetZRot), false)
          .setEaseType(GoEaseType.QuadInOut)));
      
        yield return CombatWait(0.25f);

        PlayComboAnimator.Play("NoCombo");

        if (UID1 != 0)
        {
          DestroyCard(allCards[UID1]);
        }

        if (UID2 != 0)
        {
          DestroyCard(allCards[UID2]);
        }
      }
      else
      {
        // Combo path: both sources fly to the stage's left and right slots, the Combo state plays,
        // the left and right copies tween from clear to white, and the result card is set to white
        // and then tweens to clear over 0.5 s.
        GameObject C1 = allCards[UID1];
        GameObject C2 = allCards[UID2];
        PlayLeftCard.GetComponent<CardView>().initialize(C1.GetComponent<CardView>().CardData, CardView.CardStatus.offScreen);
        PlayRightCard.GetComponent<CardView>().initialize(C2.GetComponent<CardView>().CardData, CardView.CardStatus.offScreen);

        C1.transform.SetParent(PlayUI.transform, true);
        C1.transform.localPosition = new Vector3(
          C1.transform.localPosition.x,
          C1.transform.localPosition.y,
          -0.02f);

        float C1TargetScale = PlayLeftCard.transform.lossyScale.x;
        Vector3 C1TargetPos = PlayLeftCard.transform.position;

        C2.transform.SetParent(PlayUI.transform, true);
        // The right card sits 0.1 lower in z than the left.
        C2.transform.localPosition = new Vector3(
          C2.transform.localPosition.x,
          C2.transform.localPosition.y,
          -0.12f);

        float C2TargetScale = PlayRightCard.transform.lossyScale.x;
        Vector3 C2TargetPos = PlayRightCard.transform.position;

        Go.addTween(new CombatGoTween(C1.transform, 0.25f, new GoTweenConfig()
          .scale(C1TargetScale, false)
          .position(C1TargetPos, false)
          .setEaseType(GoEaseType.QuadInOut)));

        Go.addTween(new CombatGoTween(C2.transform, 0.25f, new GoTweenConfig()
          .scale(C2TargetScale, false)
          .position(C2TargetPos, false)
          .setEaseType(GoEaseType.QuadInOut)));

        yield return CombatWait(0.25f);

        // The animator follows combat speed from this call on.
        PlayComboAnimator.speed = (float)Managers.Player.CombatSpeedSetting;
        PlayComboAnimator.Play("Combo");

        // The real source cards are destroyed once the stage copies are in place.
        DestroyCard(C1);
        DestroyCard(C2);
      
        Managers.Audio.PlaySound("Combat/cardbabies_card_combine");

        yield return CombatWait(0.6667f); // Based on 'Combo' animation time

        Go.addTween(new CombatGoTween(PlayLeftCard.GetComponent<CardView>(), 0.1667f, new GoTweenConfig()
          .colorProp("color", Color.white, false)));

        Go.addTween(new CombatGoTween(PlayRightCard.GetComponent<CardView>(), 0.1667f, new GoTweenConfig()
          .colorProp("color", Color.white, false)));

        yield return CombatWait(0.1667f);

        PlayResultCard.GetComponent<CardView>().color = Color.white;

        Go.addTween(new CombatGoTween(PlayResultCard.GetComponent<CardView>(), 0.5f, new GoTweenConfig()
          .colorProp("color", Color.clear, false)));

        yield return CombatWait(0.5f);
      }

      yield return StartCoroutine(HoverCard(PlayResultCard));
    }
    else
    {
      // The skip path only removes the source cards.
      if (UID1 != 0) DestroyCard(allCards[UID1]);
      if (UID2 != 0) DestroyCard(allCards[UID2]);
    }

    onAnimationComplete();
  }

  /// <summary>
  /// Places a played card on the board: creates its object, picks a slot, brings it in (opponent
  /// through ShowOpponentDraw, player from the play stage), scrolls to it and lands it with rarity
  /// effects. May leave the animation count open for the skills tutorial.
  /// </summary>
  public IEnumerator ShowCardPlay(ServiceCombatCardMapData card, bool IsOpponentCard = false, int position = -1)
  {
    onAnimationStarted();

    GameObject playCard = CreateCard(card);
    playCard.transform.SetParent(CardsOnBoardContainer, true);
    allCards.Remove(card.CardUID);
    allCards.Add(card.CardUID, playCard);

    // Without a position, takes the lowest free slot on that row: with slots 0, 1 and 3 taken, it
    // picks 2.
    if (position < 0)
    {
      position = 0;
      while ((IsOpponentCard ? oppBoard : playerBoard).ContainsKey(position))
      {
        position ++;
      }
    }

    if (IsOpponentCard)
    {
      oppBoard.Add(position, playCard);
      yield return StartCoroutine(ShowOpponentDraw(playCard));
    }
    else
    {
      playerBoard.Add(position, playCard);
      // The player's card appears where the stage result card is, at the same world scale.
      playCard.transform.position = PlayResultCard.transform.position;
      playCard.transform.localScale = playCard.transform.localScale * PlayResultCard.transform.lossyScale.x / playCard.transform.lossyScale.x;

      Managers.Tutorial.SetLastCard(playCard);
    }

    UpdateBoardSize();

    // Stops every tween on this card, including the hover started in ShowOpponentDraw.
    Go.killAllTweensWithTarget(playCard.transform);

    ResetPlayUI();

    PlayUI.SetActive(false);

    yield return StartCoroutine(ScrollBoardToPosition(position));

    Vector3 targetScale = Vector3.one * 0.5f;
    Vector3 targetPos = CardOnBoardPosition(position, IsOpponentCard);

    if (!skipActions)
    {
      // Rises to 1.5 times board scale, 6 units forward in z and upright.
      Go.addTween(new CombatGoTween(playCard.transform, 0.3f, new GoTweenConfig()
        .localPosition(targetPos + new Vector3(0f, 0f, -6), false)
        .scale(targetScale * 1.5f, false)
        .localEulerAngles(new Vector3(0, 0, 0), false)
        .setEaseType(GoEaseType.QuadInOut)));

      yield return CombatWait(0.3f);

      // Rarity below 2 drops straight into place; higher rarities stay raised until the final snap
      // after their effects.
      if (playCard.GetComponent<CardView>().cardRarity < 2)
      {
        Go.addTween(new CombatGoTween(playCard.transform, 0.2f, new GoTweenConfig()
          .scale(targetScale * 1.0f, false)
          .localPosition(targetPos, false)
          .setEaseType(GoEaseType.QuadIn)));

        yield return CombatWait(0.2f);
      }

      playCard.GetComponent<CardView>().isActivated = false;
      playCard.GetComponent<BoxCollider>().enabled = true;
      playCard.GetComponent<tk2dUIItem>().OnClickUIItem += OnCardClick;

      Managers.Audio.PlaySound("Combat/cardbabies_play_card");
      if(playCard.GetComponent<CardView>().cardRarity < 2)
      {          
          Managers.Audio.PlaySound("Combat/Basic_Drop");
      }

      // Rarity 2: a pulse to 1.25, a rare drop effect and a light camera shake.
      if(playCard.GetComponent<CardView>().cardRarity == 2)
      {          
          Managers.Audio.PlaySound("Combat/Rare_Drop");
          Go.addTween(new CombatGoTween(playCard.transform, 0.1f, new GoTweenConfig()
            .scale(targetScale * 1.0f, false)
            .setEaseType(GoEaseType.QuadInOut)));

          yield return CombatWait(0.1f);

          Go.addTween(new CombatGoTween(playCard.transform, 0.4f, new GoTweenConfig()
            .scale(targetScale * 1.25f, false)
            .setEaseType(GoEaseType.QuadInOut)));

          yield return CombatWait(0.4f);

          Go.addTween(new CombatGoTween(playCard.transform, 0.2f, new GoTweenConfig()
            .scale(targetScale * 1.0f, false)
            .setEaseType(GoEaseType.QuadInOut)));

          yield return CombatWait(0.2f);
          GameObject myCardDrop = (GameObject)Instantiate(Resources.Load("Prefabs/rare_cardDrop"));
          Camera.main.GetComponent<CameraShake>().Shake(0.1f, 0.2f);
          myCardDrop.transform.SetParent(CardsOnBoardContainer, false);
          myCardDrop.transform.localPosition = new Vector3(playCard.transform.localPosition.x, playCard.transform.localPosition.y, -0.1f);           
          Destroy(myCardDrop, 4);
      }

      // Rarity 3 adds a twirl and a stronger shake.
      if (playCard.GetComponent<CardView>().cardRarity == 3)
      {
        Managers.Audio.PlaySound("Combat/Super_Rare_Drop");
        Go.addTween(new CombatGoTween(playCard.transform, 0.1f, new GoTweenConfig()
          .scale(targetScale * 1.0f, false)
          .setEaseType(GoEaseType.QuadInOut)));

        yield return CombatWait(0.1f);

        Go.addTween(new CombatGoTween(playCard.transform, 0.4f, new GoTweenConfig()
          .scale(targetScale * 1.25f, false)
          .setEaseType(GoEaseType.QuadInOut)));

        playCard.GetComponent<CardViewFull>().twirlCard((float)Managers.Player.CombatSpeedSetting);

        yield return CombatWait(0.4f);

        Go.addTween(new CombatGoTween(playCard.transform, 0.2f, new GoTweenConfig()
          .scale(targetScale * 1.0f, false)
          .setEaseType(GoEaseType.QuadInOut)));

        yield return CombatWait(0.2f);

        GameObject myCardDrop = (GameObject)Instantiate(Resources.Load("Prefabs/superRare_cardDrop"));
        Camera.main.GetComponent<CameraShake>().Shake(0.2f, 0.2f);
        myCardDrop.transform.SetParent(CardsOnBoardContainer, false);
        myCardDrop.transform.localPosition = new Vector3(playCard.transform.localPosition.x, playCard.transform.localPosition.y, -0.1f);
        Destroy(myCardDrop, 4);
      }

      // Rarity 4 and above grow to 1.5 times and shake hardest.
      if (playCard.GetComponent<CardView>().cardRarity >= 4)
      {
        Managers.Audio.PlaySound("Combat/Epic_Drop");
        Go.addTween(new CombatGoTween(playCard.transform, 0.1f, new GoTweenConfig()
          .scale(targetScale * 1.0f, false)
          .setEaseType(GoEaseType.QuadInOut)));

        yield return CombatWait(0.1f);

        Go.addTween(new CombatGoTween(playCard.transform, 0.4f, new GoTweenConfig()
          .scale(targetScale * 1.5f, false)
          .setEaseType(GoEaseType.QuadInOut)));

        playCard.GetComponent<CardViewFull>().twirlCard((float)Managers.Player.CombatSpeedSetting);

        yield return CombatWait(0.4f);

        Go.addTween(new CombatGoTween(playCard.transform, 0.2f, new GoTweenConfig()
          .scale(targetScale * 1.0f, false)
          .setEaseType(GoEaseType.QuadInOut)));

        yield return CombatWait(0.2f);

        GameObject myCardDrop = (GameObject)Instantiate(Resources.Load("Prefabs/epic_cardDrop"));
        Camera.main.GetComponent<CameraShake>().Shake(0.5f, 0.2f);
        myCardDrop.transform.SetParent(CardsOnBoardContainer, false);
        myCardDrop.transform.localPosition = new Vector3(playCard.transform.localPosition.x, playCard.transform.localPosition.y, -0.1f);
        Destroy(myCardDrop, 4);
      }

      // The leader cheers for cards above rarity 2, read from the server card data rather than the
      // view.
      if (card.Stats.Rarity > 2)
      {
        (IsOpponentCard ? OpponentPortrait : PlayerPortrait).GetComponent<LeaderPortrait>().playAnimation("happy", CombatTime(2));
      }

      playCard.GetComponent<CardView>().showRarityGlow();

      // Dust sits behind the card at z 1, three times size, playing at combat speed.
      GameObject dust = GameObject.Instantiate<GameObject>(FXLandingDust);
      dust.transform.SetParent(CardsOnBoardContainer, false);
      dust.transform.localPosition = new Vector3(playCard.transform.localPosition.x, playCard.transform.localPosition.y, 1);
      dust.transform.localScale = Vector3.one * 3f;
      dust.GetComponent<ParticleSystem>().playbackSpeed = (float)Managers.Player.CombatSpeedSetting;
      Destroy(dust, 4f);

      Go.addTween(new CombatGoTween(playCard.transform, 0.1f, new GoTweenConfig()
        .scale(targetScale, false)
        .setEaseType(GoEaseType.QuadOut)));
      
      yield return CombatWait(0.3f);
    }

    // Exact final placement, which also covers the case where skipActions skipped the tweens.
    playCard.transform.localScale = targetScale;
    playCard.transform.localPosition = targetPos;

    // Trigger Skill Tutorial if necessary

    bool skillTutorialActivated = false;
    // Asks the tutorial about each skill in order; the first one that triggers a step is
    // remembered for the info popup.
    if (playCard.GetComponent<CardViewFull>().CardData.Stats.Skills.Count > 0)
    {
      for (int skillIndex = 0; skillIndex < playCard.GetComponent<CardViewFull>().CardData.Stats.Skills.Count; ++skillIndex)
      {
        string skillID = playCard.GetComponent<CardViewFull>().CardData.Stats.Skills[skillIndex].SkillID;

        if (Managers.Tutorial.EventTriggered("skillPlayed", skillID))
        {
          skillTutorialActivated = true;
          tutorialCard = playCard.GetComponent<CardViewFull>();
          tutorialSkillIndex = skillIndex;
          break;
        }
      }

      // When a tutorial step was triggered, the count stays open and the info popup's hide handler
      // completes it.
      if (!skillTutorialActivated)
      {
        onAnimationComplete();
      }
    }
    else
    {
      onAnimationComplete();
    }
  }

  /// <summary>
  /// Marks each listed card as activated; every UID must be in allCards.
  /// </summary>
  public void activateCards(List<int> cards)
  {
    for (int i = 0; i < cards.Count; i++)
    {
      allCards[cards[i]].GetComponent<CardView>().isActivated = true;
    }
  }
  
  /// <summary>
  /// Tidies both rows, optionally slides each row into consecutive slots from 0, scrolls to the
  /// start and resizes the scroll content.
  /// </summary>
  public IEnumerator ArrangeBoard(bool slideCardsOver = true)
  {
    onAnimationStarted();
    
    removeDeadCardsFromBoard(true);
    removeDeadCardsFromBoard(false);

    // slideCardsLeft opens its own counter unit per non-empty row and closes it when that slide
    // ends.
    if (slideCardsOver)
    {
      slideCardsLeft(true, 0);
      slideCardsLeft(false, 0);
    }

    yield return StartCoroutine(ScrollBoardToPosition(0));

    UpdateBoardSize();
    
    onAnimationComplete();
  }

  /// <summary>
  /// Scrolls so a board card is visible; objects not directly under CardsOnBoardContainer, such as
  /// portraits, are ignored.
  /// </summary>
  IEnumerator ScrollBoardToCard(GameObject card)
  {
    if (card.transform.parent != CardsOnBoardContainer)
    {
      yield break;
    }

    float x = card.transform.localPosition.x;

    yield return StartCoroutine(ScrollBoardToX(x));
  }

  /// <summary>
  /// Uses the player-row x of the slot; both rows share the same x.
  /// </summary>
  IEnumerator ScrollBoardToPosition(int position)
  {
    float x = CardOnBoardPosition(position, false).x;

    yield return StartCoroutine(ScrollBoardToX(x));
  }

  /// <summary>
  /// Scrolls the board by the least distance that brings cardX inside the visible window; nothing
  /// happens while the player is dragging the scroller.
  /// </summary>
  IEnumerator ScrollBoardToX(float cardX)
  {
    if (Scroller.GetComponent<tk2dUIItem>().IsPressed)
    {
      yield break;
    }

    float scrollerOffset = -Scroller.contentContainer.transform.localPosition.x;
    float scrollerLength = Scroller.VisibleAreaLength;
    float deltaX = 0f;

    // The window spans offset to offset + length. With offset 0 and length 6.5, a card at 8.6
    // moves the content by -2.1; with offset 4, a card at 2.15 moves it by +1.85.
    if (cardX > scrollerLength + scrollerOffset)
    {
      deltaX = -(cardX - scrollerLength - scrollerOffset);
    }
    else if (cardX < scrollerOffset)
    {
      deltaX = scrollerOffset - cardX;
    }

    if (deltaX != 0f)
    {
      Go.addTween(new CombatGoTween(Scroller.contentContainer.transform, 0.25f, new GoTweenConfig()
        .localPosition(new Vector3(deltaX, 0f, 0f), true)
        .setEaseType(GoEaseType.QuadInOut)));

      yield return CombatWait(0.25f);
    }
  }

  /// <summary>
  /// End-of-match exit: locks touch, closes popups, fades the hand, slides board cards off to the
  /// left from the highest slot down, then pushes the star and button panels off; touch returns
  /// when it ends.
  /// </summary>
  public IEnumerator EndGame(bool isWinner)
  {
    Managers.Screen.TouchEnabled = false;

    HandEnabled = false;

    if (Managers.Popup.popupIsOpen)
    {
      Managers.Popup.HideAllPopups();
      yield return new WaitForSeconds(0.25f);
    }
    
    // Starts from the leftmost view so every card slides out within the frame.
    yield return StartCoroutine(ScrollBoardToPosition(0));

    GoTweenFlow endGameAnim = new GoTweenFlow();
    endGameAnim.autoRemoveOnComplete = true;

    //Hand cards vanish before sliding off screen
    foreach (GameObject card in hand)
    {
      // Hand cards fade over 0.5 s from time 0.
      card.GetComponent<CardView>().hideRarityGlow();
      endGameAnim.insert(0f, new GoTween(card.GetComponent<Fader>(), 0.5f, new GoTweenConfig()
        .floatProp("alpha", 0.0f, false)));
      endGameAnim.insert(0f, new GoTween(card.GetComponent<CardView>(), 0.5f, new GoTweenConfig()
        .colorProp("color", Color.clear, false)));
    }
    
    //Prepare cards on the screen to slide off the sides
    int maxPosition = Mathf.Max(
      (playerBoard.Count > 0) ? playerBoard.Keys.Max() : 0,
      (oppBoard.Count > 0) ? oppBoard.Keys.Max() : 0);

    float cardSlideDuration = 0.1f; //How long each card takes to move down a slot
    float cardSlideDistance = -1.95f;
    
    // Player cards: the highest slot leaves first, and each lower slot waits 0.1 s more.
    foreach (int position in playerBoard.Keys.ToList<int>())
    {
      GameObject card = playerBoard[position];

      //adjust cards so they don't show underneath other cards
      card.transform.localPosition = new Vector3(
          card.transform.localPosition.x,
          card.transform.localPosition.y,
          card.transform.localPosition.z + -0.01f * (maxPosition - position));

      // With max slot 3, slot 1 gets delay 0.2 and z shifted by -0.02, then walks left one
      // 1.95-unit step per slot below it before a 6-unit exit; slot 0 only exits.
      float delay = cardSlideDuration * (maxPosition - position);//card is this far down the queue to slide
      Vector3 targetScale = new Vector3(card.transform.localScale.x * 0.8f, card.transform.localScale.y, card.transform.localScale.z);
      
      endGameAnim.insert(delay, new GoTween(card.transform, 0.1f, new GoTweenConfig()
          .scale(targetScale, false)
          .setEaseType(GoEaseType.Linear)));

      GoTweenChain cardSlideOutAnim = new GoTweenChain();
      cardSlideOutAnim.autoRemoveOnComplete = true;
    
      cardSlideOutAnim.appendDelay(delay);

      //These cards move one slot down
      for (int i = position; i > 0; i--)
      {
        cardSlideOutAnim.append(new GoTween(card.transform, cardSlideDuration, new GoTweenConfig()
          .localPosition(new Vector3(cardSlideDistance, 0.0f, 0.0f), isRelative: true)
          .setEaseType(GoEaseType.QuadIn)));
      }

      //cards leave the "frame"
      cardSlideOutAnim.append(new GoTween(card.transform, cardSlideDuration * 3f, new GoTweenConfig()
         .localPosition(new Vector3(-6.0f, 0.0f, 0.0f), isRelative: true)
          .setEaseType(GoEaseType.QuadIn)));

      endGameAnim.insert(0, cardSlideOutAnim);
    }

    // The opponent row uses the same delays, but its per-slot steps take 0.125 s.
    foreach (int position in oppBoard.Keys.ToList<int>())
    {
      GameObject card = oppBoard[position];

      //adjust cards so they don't show underneath other cards
      card.transform.localPosition = new Vector3(
          card.transform.localPosition.x,
          card.transform.localPosition.y,
          card.transform.localPosition.z + -0.01f * (maxPosition - position));

      float delay = cardSlideDuration * (maxPosition - position);//card is this far down the queue to slide
      Vector3 targetScale = new Vector3(card.transform.localScale.x * 0.8f, card.transform.localScale.y, card.transform.localScale.z);
      
      endGameAnim.insert(delay, new GoTween(card.transform, 0.1f, new GoTweenConfig()
          .scale(targetScale, false)
          .setEaseType(GoEaseType.Linear)));

      GoTweenChain cardSlideOutAnim = new GoTweenChain();
      cardSlideOutAnim.autoRemoveOnComplete = true;
    
      cardSlideOutAnim.appendDelay(delay);

      //These cards move one slot down
      for (int i = position; i > 0; i--)
      {
        cardSlideOutAnim.append(new GoTween(card.transform, 0.125f, new GoTweenConfig()
          .localPosition(new Vector3(cardSlideDistance, 0.0f, 0.0f), isRelative: true)
          .setEaseType(GoEaseType.QuadIn)));
      }

      //cards leave the "frame"
      cardSlideOutAnim.append(new GoTween(card.transform, cardSlideDuration * 3f, new GoTweenConfig()
         .localPosition(new Vector3(-6.0f, 0.0f, 0.0f), isRelative: true)
          .setEaseType(GoEaseType.QuadIn)));

      endGameAnim.insert(0, cardSlideOutAnim);
    }

    // Panels leave once everything else is done, or at 0.5 s if nothing else was scheduled.
    float animDelay = Mathf.Max(endGameAnim.duration, 0.5f); //Wait for all prior animations to finish 
    
    GoTweenChain popOutAnim = new GoTweenChain();
    popOutAnim.autoRemoveOnComplete = true;
    popOutAnim.append(new GoTween(StarsPanel, 0.1f, new GoTweenConfig()
        .scale(new Vector3(1.1f, 1.0f, 1.0f), false)
        .setEaseType(GoEaseType.QuadOut)));
    // Moves the stars -3.5 back off their rest spot.
    popOutAnim.append(new GoTween(StarsPanel, 0.2f, new GoTweenConfig()
        .localPosition(new Vector3(-3.5f, 0f, 0f), true)
        .scale(1f, false)
        .setEaseType(GoEaseType.QuadIn)));
    endGameAnim.insert(animDelay, popOutAnim);

    GoTweenChain buttonsOutAnim = new GoTweenChain();
    buttonsOutAnim.autoRemoveOnComplete = true;
    buttonsOutAnim.append(new GoTween(RightButtonsPanel, 0.1f, new GoTweenConfig()
        .scale(new Vector3(1.1f, 1.0f, 1.0f), false)
        .setEaseType(GoEaseType.QuadOut)));
    // Moves the buttons +2 back off their rest spot.
    buttonsOutAnim.append(new GoTween(RightButtonsPanel, 0.2f, new GoTweenConfig()
        .localPosition(new Vector3(2.0f, 0f, 0f), true)
        .scale(1f, false)
        .setEaseType(GoEaseType.QuadIn)));
    endGameAnim.insert(animDelay, buttonsOutAnim);

    endGameAnim.play();

    // Plain waits, so the exit plays at normal speed.
    yield return new WaitForSeconds(endGameAnim.duration);

    Managers.Screen.TouchEnabled = true;
  }

  /// <summary>
  /// Plays one combat action chosen by SkillID, then applies its status list. Basic attacks (0) and
  /// counters share a branch, and unlisted skill ids fall back to a generic projectile.
  /// </summary>
  public IEnumerator CardAction(ServiceCombatActionData action, ServiceCombatActionData previousAction)
  {
    onAnimationStarted();

    GoTweenChain actionAnim = new GoTweenChain();

    if (!skipActions)
    {
      switch (action.SkillID)
      {
        case "0":
        case "counter":
          if (action.SkillID == "counter")
          {
            // A counter waits 0.3 s, or 1.6 s when the previous action logged an armored or
            // barrier block on this card.
            float waitDuration = 0.3f;

            if (previousAction != null)
            {
              if (previousAction.CardBlock(action.CardUID, "armored") != null || previousAction.CardBlock(action.CardUID, "barrier") != null)
              {
                waitDuration += 1.3f;
              }
            }

            yield return CombatWait(waitDuration);
          }

          Managers.Audio.PlaySound("Combat/cardbabies_payback");

          if (action.SkillID == "counter")
          {
            yield return StartCoroutine(CounterSkillTween(action));
          }
          else
          {
            yield return StartCoroutine(CardAttackTween(action));
          }

          // Poison follows the hit only if the first target has poison above 0 and a health status
          // above 0; a missing health status counts as dead.
          ServiceCombatStatusData poison = action.CardStatus(action.Targets[0], "poison");
          ServiceCombatStatusData healthStatus = action.CardStatus(action.Targets[0], "health");
          bool poisonTargetIsAlive = (healthStatus != null && healthStatus.StatusValue > 0);
          if (poison != null && poison.StatusValue > 0 && poisonTargetIsAlive)
          {
            yield return CombatWait(0.2f);
            yield return StartCoroutine(PoisonSkillTween(action));
          }
          break;

        case "berserk":
          yield return StartCoroutine(BerserkSkillTween(action));
          break;

        case "rally":
        case "rallyall":
          yield return StartCoroutine(RallySkillTween(action));
          break;

        case "invigorate":
          yield return StartCoroutine(BoostSkillTween(action));
          break;

        case "inspire":
          if (action.Value > 0)
          {
            yield return StartCoroutine(InspireSkillTween(action));
          }

          break;

        case "weaken":
        case "weakenall":
          yield return StartCoroutine(WeakenSkillTween(action));

          break;

        case "strike":
          yield return StartCoroutine(StrikeSkillTween(action));
          break;

        case "shrapnel":
          yield return StartCoroutine(ShrapnelSkillTween(action));
          break;

        case "nimbus":
          yield return StartCoroutine(StrikeSkillTween(action));
          break;

        case "slow":
          yield return StartCoroutine(SlowSkillTween(action));
          break;

        case "fast":
          yield return StartCoroutine(FastSkillTween(action));
          break;
        case "poison":
          yield return StartCoroutine(PoisonSkillTween(action));
          break;
        case "barrier":
        case "barrierall":
          yield return StartCoroutine(BarrierSkillTween(action));
          break;
        case "leech":
          yield return StartCoroutine(LeechSkillTween(action));
          break;
        case "heal":
        case "healall":
          yield return StartCoroutine(HealSkillTween(action));
          break;
        case "outlast":
          yield return StartCoroutine(RecoverSkillTween(action));
          break;
        case "pierce":
          yield return StartCoroutine(PierceSkillTween(action));
          break;
        case "commanderMessage":
          yield return StartCoroutine(CommanderMessageSkillTween(action));
          break;
        default:
          yield return StartCoroutine(PlaceholderSkillTween(action));
          break;
      }
    }

    // Statuses are applied even when skipActions skipped the visuals.
    UpdateCardStatus(action.Status);

    onAnimationComplete();
  }

  /// <summary>
  /// Pushes server statuses to the view. A non-zero CardUID limits the update to that card.
  /// Negative UIDs are leaders and only their health is shown, on the matching bar; other UIDs go
  /// to that card's view.
  /// </summary>
  public void UpdateCardStatus(List<ServiceCombatStatusData> statusData, int CardUID = 0)
  {
    foreach (ServiceCombatStatusData status in statusData)
    {
      if (CardUID != 0 && status.CardUID != CardUID)
      {
        continue;
      }

      if (status.CardUID < 0) //Leaders
      {
        if (status.StatusFlag == "health")
        {
          if (status.CardUID == PlayerUID)
          {
            StartCoroutine(PlayerHealth.GetComponent<tk2dUIProgressBar>().ValueTo(status.StatusValue, 1, 0.1f));
          }
          else if (status.CardUID == OpponentUID)
          {
            StartCoroutine(OpponentHealth.GetComponent<tk2dUIProgressBar>().ValueTo(status.StatusValue, 1, 0.1f));
          }
        }
      }
      else if (allCards[status.CardUID])
      {
        allCards[status.CardUID].GetComponent<CardViewFull>().SetCombatStatus(status.StatusFlag, status.StatusValue);
      }
    }
  }

  /// <summary>
  /// Runs the leader death bump and waits its full length, 0.9 s of real time.
  /// </summary>
  public IEnumerator HeroDeath(int HeroID)
  {
    onAnimationStarted();

    GoTweenChain heroAnim = new GoTweenChain();

    heroAnim.append(HeroDeathTween(HeroID));

    heroAnim.play();

    yield return new WaitForSeconds(heroAnim.duration);

    onAnimationComplete();
  }

  /// <summary>
  /// The leader cheers; the coroutine returns at once.
  /// </summary>
  public IEnumerator HeroVictory(int heroID)
  {
    GameObject hero = (heroID == OpponentUID ? OpponentPortrait : PlayerPortrait);
    hero.GetComponent<LeaderPortrait>().playAnimation("happy", 0f);

    yield break;
  }

  /// <summary>
  /// Grows a card by 1.3 over 0.2 s and shrinks it back; the shrink divides whatever scale the card
  /// reached after the first tween.
  /// </summary>
  IEnumerator PulseCard(GameObject card)
  {
    float pulseScale = 1.3f;

    Go.addTween(new CombatGoTween(card.transform, 0.2f, new GoTweenConfig()
      .scale(card.transform.localScale * pulseScale, false)
      .setEaseType(GoEaseType.QuadOut)));

    yield return CombatWait(0.2f);

    Go.addTween(new CombatGoTween(card.transform, 0.2f, new GoTweenConfig()
      .scale(card.transform.localScale / pulseScale, false)
      .setEaseType(GoEaseType.QuadInOut)));

    yield return CombatWait(0.2f);
  }

  /// <summary>
  /// Builds, without starting, a 0.4 s pulse that scales up and moves to z -0.5 (CARD_EFFECT_Z /
  /// 4), then returns to the scale and position captured at build time.
  /// </summary>
  AbstractGoTween PulseTween(GameObject card, float pulseScale = 1.3f)
  {
    Vector3 origScale = card.transform.localScale;
    Vector3 targetScale = origScale * pulseScale;
    Vector3 origPos = card.transform.localPosition;
    Vector3 targetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, CARD_EFFECT_Z/4f);

    GoTweenChain pulseTween = new GoTweenChain();
    pulseTween.autoRemoveOnComplete = true;

    GoTween expand = new GoTween(card.transform, 0.2f, new GoTweenConfig()
      .scale(targetScale, false)
      .localPosition(targetPos, false)
      .setEaseType(GoEaseType.QuadOut));

    GoTween contract = new GoTween(card.transform, 0.2f, new GoTweenConfig()
      .scale(origScale, false)
      .localPosition(origPos, false)
      .setEaseType(GoEaseType.QuadInOut));

    pulseTween.append(expand)
              .append(contract);

    return pulseTween;
  }

  /// <summary>
  /// Spawns rally sparks just below a card right away; they are destroyed after 4 s.
  /// </summary>
  IEnumerator SparkleCard(GameObject card)
  {
    GameObject sparks = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/RallySkillSparks"));
    sparks.transform.SetParent(card.transform.parent, false);
    sparks.transform.localPosition = new Vector3(
      card.transform.localPosition.x,
      card.transform.localPosition.y - 0.2f,
      -0.1f);
    sparks.GetComponent<ParticleEmitter>().Emit();
    Destroy(sparks, 4);

    yield break;
  }

  /// <summary>
  /// Same sparks as a tween: the instance exists now but is placed and fired when the zero-length
  /// tween completes, which inside a flow is its insertion time.
  /// </summary>
  AbstractGoTween SparkleTween(GameObject card)
  {
    GameObject sourceCardRallySparks = (GameObject)Instantiate(Resources.Load("Prefabs/RallySkillSparks"));

    GoTween sparkle = new GoTween(this.transform, 0f, new GoTweenConfig(), (AbstractGoTween x) =>
    {
      sourceCardRallySparks.transform.SetParent(card.transform.parent, false);
      sourceCardRallySparks.transform.localPosition = new Vector3(
        card.transform.localPosition.x,
        card.transform.localPosition.y - 0.2f,
        -0.1f);
      sourceCardRallySparks.GetComponent<ParticleEmitter>().Emit();
      Destroy(sourceCardRallySparks, 4);
    });

    return sparkle;
  }
  
  /// <summary>
  /// Plays an effect prefab over a card for duration seconds of combat time, then stops its
  /// particles and fades or hides it. A prefab that cannot be loaded does nothing.
  /// </summary>
  IEnumerator CardEffect(GameObject card, string prefabName, float duration)
  {
    GameObject effectPrefab = Resources.Load<GameObject>(prefabName);

    if (effectPrefab == null)
    {
      yield break;
    }

    GameObject effect = (GameObject)Instantiate(effectPrefab);
    CombatGoTween.ApplySpeed(effect);

    effect.transform.SetParent(card.transform.parent, false);
    // World position with -2 added to z.
    effect.transform.position = card.transform.position + new Vector3(0.0f, 0.0f, CARD_EFFECT_Z);

    bool hasParticles = false;

    ParticleSystem[] particleSystems = effect.transform.GetComponentsInChildren<ParticleSystem>();
    for (int i = 0; i < particleSystems.Length; i++)
    {
      particleSystems[i].playbackSpeed = (float)Managers.Player.CombatSpeedSetting;
      hasParticles = true;
    }

    if (effect.GetComponent<ParticleSystem>() != null)
    {
      effect.GetComponent<ParticleSystem>().playbackSpeed = (float)Managers.Player.CombatSpeedSetting;
      hasParticles = true;
    }

    effect.SetActive(true);

    yield return CombatWait(duration);

    for (int i = 0; i < particleSystems.Length; i++)
    {
      particleSystems[i].Stop();
    }

    if (effect.GetComponent<ParticleSystem>() != null)
    {
      effect.GetComponent<ParticleSystem>().Stop();
    }

    // Effects with a Fader fade out over 0.2 s; others are hidden at once.
    if (effect.GetComponent<Fader>() != null)
    {
      Go.addTween(new GoTween(effect.GetComponent<Fader>(), 0.2f, new GoTweenConfig().floatProp("alpha", 0f, false)));
    }
    else
    {
      effect.SetActive(false);
    }

    // If Effect has Particles keep it alive much longer than we should ever need...
    float destroyDelay = (hasParticles ? 4.0f : ((effect.GetComponent<Fader>() != null) ? 0.2f : 0));
    Destroy(effect, destroyDelay);
  }
  
  /// <summary>
  /// Builds a zero-length tween that, when reached, places and starts an effect over the card and
  /// schedules its cleanup. Returns null when the prefab cannot be loaded, so callers must check.
  /// </summary>
  AbstractGoTween CardEffectTween(GameObject card, string prefabName, float duration, string sound = null, string text = null)
  {
    GameObject effectPrefab = Resources.Load<GameObject>(prefabName);

    if (effectPrefab == null)
    {
      return null;
    }
    
    GameObject effect = (GameObject)Instantiate(effectPrefab);
    // Kept inactive until the tween fires.
    effect.SetActive(false);
    CombatGoTween.ApplySpeed(effect);

    GoTween cardEffect = new GoTween(this.transform, 0f, new GoTweenConfig(), (AbstractGoTween x) =>
    {
      effect.transform.SetParent(card.transform.parent, false);
      effect.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, CARD_EFFECT_Z);

      ParticleSystem[] particleSystems = effect.transform.GetComponentsInChildren<ParticleSystem>();
      for (int i = 0; i < particleSystems.Length; i++)
      {
        particleSystems[i].playbackSpeed = (float)Managers.Player.CombatSpeedSetting;
      }

      if (effect.GetComponent<ParticleSystem>() != null)
      {
        effect.GetComponent<ParticleSystem>().playbackSpeed = (float)Managers.Player.CombatSpeedSetting;
      }

      effect.SetActive(true);

      // Optional text goes into the first TextMeshPro child, such as the value shown by the slow
      // effect.
      if (text != null && effect.GetComponentInChildren<TextMeshPro>() != null)
      {
        effect.GetComponentInChildren<TextMeshPro>().text = text;
      }

      // Use coroutine in-case this Tween is ever removed from container since
      // this is only meant to be used in combination with a delay and therefore is no guarantee
      StartCoroutine(EndCardEffect(effect, duration));
    });

    // The sound plays as the tween begins.
    if (sound != null)
    {
      cardEffect.setOnBeginHandler((AbstractGoTween x) =>
      {
        Managers.Audio.PlaySound(sound);
      });
    }

    return cardEffect;
  }

  /// <summary>
  /// Waits the effect duration in combat time, stops particles, fades if possible and destroys
  /// after 4 s with particles, 0.2 s with a Fader, or at once.
  /// </summary>
  IEnumerator EndCardEffect(GameObject effect, float duration)
  {
    yield return CombatWait(duration);
    
    bool hasParticles = false;
    ParticleSystem[] particleSystems = effect.transform.GetComponentsInChildren<ParticleSystem>();
    for (int i = 0; i < particleSystems.Length; i++)
    {
      particleSystems[i].Stop();
      hasParticles = true;
    }

    if (effect.GetComponent<ParticleSystem>() != null)
    {
      effect.GetComponent<ParticleSystem>().Stop();
      hasParticles = true;
    }

    if (effect.GetComponent<Fader>() != null)
    {
      Go.addTween(new GoTween(effect.GetComponent<Fader>(), 0.2f, new GoTweenConfig().floatProp("alpha", 0f, false)));
    }

    // If Effect has Particles keep it alive much longer than we should ever need...
    float destroyDelay = (hasParticles ? 4.0f : ((effect.GetComponent<Fader>() != null) ? 0.2f : 0));
    Destroy(effect, destroyDelay);
  }

  /// <summary>
  /// Builds a curved projectile flight from source to target as a flow at combat speed; nothing
  /// shows until it plays, and the holder object is destroyed 4 s after the flow completes.
  /// </summary>
  AbstractGoTween ProjectileTween(GameObject source, GameObject target, string prefab, bool rotate = false)
  {
    GameObject projectile = new GameObject();
    projectile.name = "Projectile "+source.name+" -> "+target.name;

    GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(prefab));
    CombatGoTween.ApplySpeed(go);

    go.transform.SetParent(projectile.transform, false);
    go.transform.localPosition = Vector3.zero;
    if (rotate)
    {
      go.transform.localEulerAngles = new Vector3(0, -90, 0);
    }
    
    projectile.SetActive(false);

    // Parked hidden on the board until the flow begins.
    projectile.transform.SetParent(CardsOnBoardContainer, true);

    Fader projectileFader = go.GetComponent<Fader>();
    if (projectileFader != null)
    {
      projectileFader.alpha = 0.0f;
    }
    
    GoTweenFlow attack = new GoTweenFlow();

    Vector3 startPos = new Vector3(source.transform.position.x, source.transform.position.y, CARD_EFFECT_Z);
    Vector3 endPos = new Vector3(target.transform.position.x, target.transform.position.y, CARD_EFFECT_Z);

    // The source's side and whether the target is a leader portrait shape the curve.
    bool sourceIsOpponent = oppBoard.ContainsValue(source) || source == OpponentPortrait;
    bool targetIsHero = (target == PlayerPortrait || target == OpponentPortrait);

    float totalLength = (endPos - startPos).magnitude;
    float minSpeed = 5f;
    // Duration is distance / 5 clamped to 0.5 to 1 s: 4.3 units take 0.86 s, 1 unit 0.5 s, 8 units
    // 1 s.
    float duration = Mathf.Min(Mathf.Max(totalLength / minSpeed, 0.5f), 1.0f);

    //The amount that we move towards our target in the X and Y direction
    float deltaX;
    float deltaY;

    //Set deltaX and deltaY such that we always move a bit in BOTH the X
    //and Y directions, so that we have a nice looking curved path instead
    //of just a linear path if our start and end points are diagnoally apart
    if (startPos.y == endPos.y)
    {
      // Same height: the midpoint is halfway across and lifted by half the distance, at least 0.5,
      // upward for an opponent source and downward otherwise. Different heights: a sideways bulge
      // of the same size, halfway up.
      deltaX = (endPos.x - startPos.x) / 2;

      //Increase the height of the path so that it's more visually interesting
      deltaY = (sourceIsOpponent ? Mathf.Max(totalLength * 0.5f, 0.5f) : -Mathf.Max(totalLength * 0.5f, 0.5f));
    }
    else
    {
      deltaX = ((startPos.x > endPos.x) ? Mathf.Max(totalLength * 0.5f, 0.5f) : -Mathf.Max(totalLength * 0.5f, 0.5f));
      deltaY = (endPos.y - startPos.y) / 2;
    }

    Vector3 midPos = new Vector3(startPos.x + deltaX, startPos.y + deltaY, startPos.z);

    PositionPathTweenProperty path;

    // Leader targets use the world positions directly.
    if (targetIsHero)
    {
      Vector3[] splinePoints = new Vector3[3];
      splinePoints[0] = startPos;
      splinePoints[1] = midPos;
      splinePoints[2] = endPos;

      //Use world space for both the spline and spline values
      path = new PositionPathTweenProperty(
        new GoSpline(splinePoints), 
        false, //isLocal
        false, //useLocalSplinePoints
        rotate ? GoLookAtType.NextPathNode : GoLookAtType.None);
    }
    else
    {
      // Card targets convert the points into the board container's local space.
      Vector3[] splinePoints = new Vector3[3];
      splinePoints[0] = projectile.transform.parent.InverseTransformPoint(startPos);
      splinePoints[1] = projectile.transform.parent.InverseTransformPoint(midPos);
      splinePoints[2] = projectile.transform.parent.InverseTransformPoint(endPos);

      //The cards are already in the right space (parented), we can use local space of that parent
      path = new PositionPathTweenProperty(
        new GoSpline(splinePoints), 
        false, //isLocal
        true, //useLocalSplinePoints
        rotate ? GoLookAtType.NextPathNode : GoLookAtType.None);
    }

    GoTween fireProjectile = new GoTween(projectile.transform, duration, new GoTweenConfig()
      .addTweenProperty(path)
      .setEaseType(GoEaseType.QuadIn));

    // Grows from 0.4 to full size over the first half of the flight.
    Vector3 startScale = new Vector3(0.4f, 0.4f, 0.4f);
    Vector3 endScale = new Vector3(1f, 1f, 1f);
    GoTween twist = new GoTween(projectile.transform, duration / 2, new GoTweenConfig()
      .scale(endScale, false)
      .setEaseType(GoEaseType.QuadIn));

    GoTween fadeOutProjectile = (projectileFader == null ? null :
      new GoTween(projectileFader, 0.2f, new GoTweenConfig()
      .floatProp("alpha", 0f, false)));

    attack.insert(0, fireProjectile)
          .insert(0, twist);

    if (fadeOutProjectile != null)
    {
      attack.insert(duration, fadeOutProjectile);
    }

    // On begin, particles take the combat speed and the holder appears beside the target at its
    // start scale.
    attack.setOnBeginHandler((AbstractGoTween a) =>
    {
      ParticleSystem[] particleSystems = go.transform.GetComponentsInChildren<ParticleSystem>();
      for (int i = 0; i < particleSystems.Length; i++)
      {
        particleSystems[i].playbackSpeed = (float)Managers.Player.CombatSpeedSetting;
      }

      projectile.SetActive(true);

      if (projectileFader != null)
      {
        projectileFader.alpha = 1.0f;
      }

      projectile.transform.SetParent(target.transform.parent);
      projectile.transform.localScale = startScale;
      projectile.transform.localPosition = startPos;
    });

    // On completion particles stop, and the holder is hidden unless a fade-out is already handling
    // it.
    attack.setOnCompleteHandler((AbstractGoTween a) =>
    {
      if (fadeOutProjectile == null)
      {
        projectile.gameObject.SetActive(false);
      }

      ParticleSystem[] particleSystems = go.transform.GetComponentsInChildren<ParticleSystem>();
      for (int i = 0; i < particleSystems.Length; i++)
      {
        particleSystems[i].Stop();
      }

      // Don't use a PostTweenCallback since this tween is not guaranteed to be in the container and if it isn't then the Destroy won't happen
      Destroy(projectile, 4f);
    });

    return CombatGoTween.UpdateTween(attack);
  }

  /// <summary>
  /// Builds a floating label that rises or sinks 0.8, holds 0.6 s, fades over 0.4 s and is then
  /// destroyed. If a label with the same name is already under the board container, an empty chain
  /// is returned, so repeats for one target, icon, text and skill show once.
  /// </summary>
  AbstractGoTween TextFloatTween(GameObject target, string image, string text, Color color, bool goUp, string skillId)
  {
    string name = "BoostDisplay (" + target.name + ") " + image + " " + text + " (" + skillId +")";
    if (CardsOnBoardContainer.FindChild(name) != null)
    {
      return new GoTweenChain();
    }

    GoTweenChain seqTween = new GoTweenChain();

    GameObject rallyText = (GameObject)Instantiate(Resources.Load("Prefabs/AttackBoostDisplay"));
    rallyText.name = name;
    // A null or empty image hides the icon.
    if (image == null || image == string.Empty)
    {
      rallyText.transform.FindChild("Image").gameObject.SetActive(false);
    }
    else
    {
      rallyText.transform.FindChild("Image").GetComponent<tk2dSprite>().SetSprite(image);
    }

    rallyText.transform.FindChild("Text").GetComponent<TextMeshPro>().text = text;
    rallyText.transform.FindChild("Text").GetComponent<TextMeshPro>().color = color;
    rallyText.GetComponent<Fader>().alpha = 0f;

    Vector3 deltaPos = new Vector3(0, goUp ? 0.8f : -0.8f, 0);
    rallyText.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
    // Set as local values and kept by SetParent with false, so the label lands on the target's
    // position in the target's parent at z -2.5.
    rallyText.transform.localPosition = new Vector3(
      target.transform.localPosition.x,
      target.transform.localPosition.y,
      CARD_EFFECT_STATUS_Z);
    rallyText.transform.SetParent(target.transform.parent, false);

    // Alpha is reset to 1 and the object hidden; the begin handler shows it.
    rallyText.GetComponent<Fader>().alpha = 1f;
    rallyText.SetActive(false);

    GoTween moveUp = new GoTween(rallyText.transform, 0.4f, new GoTweenConfig()
      .localPosition(deltaPos, true)
      .setEaseType(GoEaseType.QuadInOut));

    GoTween fadeOut = new GoTween(rallyText.GetComponent<Fader>(), 0.4f, new GoTweenConfig()
      .floatProp("alpha", 0.0f, false));

    seqTween.append(moveUp)
              .appendDelay(0.6f)
              .append(fadeOut);

    seqTween.setOnBeginHandler((AbstractGoTween a) =>
    {
      rallyText.SetActive(true);
    });

    seqTween.setOnCompleteHandler((AbstractGoTween a) =>
    {
      rallyText.SetActive(false);
      Destroy(rallyText);
    });

    // Wrapped in an outer chain and set to combat speed.
    return CombatGoTween.UpdateTween(new GoTweenChain().append(seqTween));
  }

  /// <summary>
  /// Shows green or red number pops for health and attack changes on cards, skipping leaders, and
  /// applies each new value to the card. CardUID 0 covers every card in the status list. Pops are
  /// destroyed after 1.4 s of combat time.
  /// </summary>
  IEnumerator StatusChangeTween(ServiceCombatActionData action, int CardUID = 0)
  {
    // The distinct UIDs in the status list, or just CardUID.
    int[] Targets = (CardUID == 0 ? action.Status.GroupBy(x => x.CardUID).Select(x => x.Key).ToArray() : new int[] { CardUID });
    Dictionary<int, List<GameObject>> gos = new Dictionary<int, List<GameObject>>();

    foreach (ServiceCombatStatusData status in action.Status)
    {
      if (!Targets.Contains(status.CardUID)) 
      {
        continue;
      }

      int TargetUID = status.CardUID;

      if (TargetUID < 0)
      {
        continue;
      }

      CardViewFull target = allCards[TargetUID].GetComponent<CardViewFull>();
      string icon = null;
      bool positive = true;
      int value = 0;

      switch (status.StatusFlag)
      {
        case "health":
          icon = "card_icon_health";
          // Change against the value the card shows: showing 5 with new 2 gives -3, showing 2 with
          // new 5 gives +3.
          value = status.StatusValue - target.GetCombatStatus(status.StatusFlag);
          // Health of 0 or less starts the death fade right away.
          if (status.StatusValue <= 0)
          {
            CardFadeDeathTween(status.CardUID).play();
          }
          break;

        case "attack":
          icon = "card_icon_attack";
          value = status.StatusValue - target.GetCombatStatus(status.StatusFlag);
          break;
      }

      // Unchanged values, and any other status flag, show nothing.
      if (value == 0)
      {
        continue; //There is nothing to show
      }

      target.SetCombatStatus(status.StatusFlag, status.StatusValue);
      
      string text = (value > 0 ? "+" : string.Empty) + value;
      if (!gos.ContainsKey(TargetUID))
      {
        gos[TargetUID] = new List<GameObject>();
      }

      GameObject go = (GameObject)Instantiate(BoostTextPrefab);
      go.name = "BoostDisplay (" + target.gameObject.name + ") " + icon + " " + text;
      go.transform.FindChild("Image").GetComponent<tk2dSprite>().SetSprite(icon);
      go.transform.FindChild("Text").GetComponent<TextMeshPro>().text = text;
      // Green for gains, red for losses.
      go.transform.FindChild("Text").GetComponent<TextMeshPro>().color = positive && value > 0 ? Color.green : Color.red;
      go.transform.SetParent(target.transform.parent, false);
      go.transform.localScale = 0.5f * Vector3.one;

      gos[TargetUID].Add(go);
    }

    foreach (int TargetUID in gos.Keys)
    {
      for (int i = 0; i < gos[TargetUID].Count; i++)
      {
        GameObject go = gos[TargetUID][i];
        GameObject target = allCards[TargetUID];

        // Pops for one card spread 0.8 apart around its centre: two pops sit at -0.4 and 0.4.
        float x = 0.8f * (i - (gos[TargetUID].Count - 1) / 2f);
        bool isOpponent = oppBoard.ContainsValue(target);
        // Pops rise over opponent cards and sink over player cards.
        Vector3 positionDelta = new Vector3(0f, isOpponent ? 0.8f : -0.8f, 0);

        go.transform.position = target.transform.position + new Vector3(x, 0, CARD_EFFECT_STATUS_Z);

        GoTweenChain chain = new GoTweenChain();
        chain.append(new GoTween(go.transform, 0.4f, new GoTweenConfig()
          .localPosition(positionDelta, true)
          .setEaseType(GoEaseType.QuadInOut)))
            .appendDelay(0.6f)
            .append(new GoTween(go.GetComponent<Fader>(), 0.4f, new GoTweenConfig()
              .floatProp("alpha", 0.0f, false)));
        CombatGoTween.UpdateTween(chain);
        chain.play();
      }
    }

    yield return CombatWait(1.4f);

    foreach (int TargetUID in gos.Keys)
    {
      foreach (GameObject go in gos[TargetUID])
      {
        Destroy(go);
      }
    }
  }
  
  /// <summary>
  /// Staggers a status effect over each target 0.2 s apart: an effect (sparkles when no prefab is
  /// given), then a floating value with a pulse for buffs, or a hit 0.2 s later for debuffs. Waits
  /// for the whole flow.
  /// </summary>
  IEnumerator GenericCardStatusTween(ServiceCombatActionData action, bool isPositive, 
    string buffIcon = null, string sound = null, string cardEffectSprite = null, float cardEffectDuration = 0f)
  {
    CardBabies.Data.SkillType skill = Managers.Card.GetSkillTypeByID(action.SkillID);
    if (sound == null)
    {
      // The default sound is the skill type's own, or empty when the type is unknown.
      sound = (skill == null ? string.Empty : skill.Sound);
    }

    GoTweenFlow seqTween = new GoTweenFlow();

    float delay = 0f;

    // Debuffs negate the value for display: Value 3 shows -3 in red.
    int value = (isPositive ? action.Value : -action.Value);

    foreach (int TargetUID in action.Targets)
    {
      GameObject target = allCards[TargetUID];
      bool isOpponent = oppBoard.ContainsValue(target) || target == OpponentPortrait;

      AbstractGoTween statusText = TextFloatTween(target, buffIcon, (value >= 0 ? "+" + value : value.ToString()), 
        value >= 0 ? Color.green : Color.red, isOpponent, action.SkillID);
      // For buffs, the target's status is applied as its label starts, so the number changes with
      // the pop.
      statusText.setOnBeginHandler((AbstractGoTween x) =>
      {
        Managers.Audio.PlaySound(sound);
        UpdateCardStatus(action.Status, TargetUID);
      });

      AbstractGoTween effect = (cardEffectSprite == null ? SparkleTween(target) : CardEffectTween(target, cardEffectSprite, cardEffectDuration));
      if (effect != null)
      {
        seqTween.insert(delay, effect);
      }

      if (isPositive)
      {
        seqTween.insert(delay, statusText)
                .insert(delay, PulseTween(target));
      }
      else
      {
        seqTween.insert(delay + 0.2f, CardStatusHitTween(TargetUID, action));
      }

      delay += 0.2f;
    }

    CombatGoTween.UpdateTween(seqTween).play();
    // Waiting seqTween.duration in combat time matches the flow's own combat-speed playback.
    yield return CombatWait(seqTween.duration);
  }
  
  /// <summary>
  /// Shared skill animation: scrolls to the actor, then for each target fires an optional
  /// projectile, plays the target effect or a pulse, and shows and applies status changes, 0.2 s
  /// apart. Unknown skill types do nothing.
  /// </summary>
  IEnumerator GenericBuffSkillTween(ServiceCombatActionData action, 
    bool isPositive, string actorEffect = null, string projectileEffect = null, string targetEffect = null, string sound = null,
    float targetEffectDuration = 0f, bool rotateProjectile = true)
  {
    CardBabies.Data.SkillType skill = Managers.Card.GetSkillTypeByID(action.SkillID);
    if (skill == null)
    {
      yield break;
    }

    GameObject card = allCards[action.CardUID];

    yield return StartCoroutine(ScrollBoardToCard(card));

    if (actorEffect != "none")
    {
      StartCoroutine(PulseCard(card));
    }

    // actorEffect "none" skips both the pulse and the effect; null gives a pulse without an
    // effect.
    if (actorEffect != null && actorEffect != "none")
    {
      StartCoroutine(CardEffect(card, actorEffect, targetEffectDuration));
    }
    
    int value = (isPositive ? action.Value : -action.Value);

    foreach (int TargetUID in action.Targets)
    {
      GameObject target = allCards[TargetUID];
      bool isOpponent = oppBoard.ContainsValue(target) || target == OpponentPortrait;

      // Self-targets get no projectile and no target effect.
      if (action.CardUID != TargetUID && projectileEffect != null)
      {
        AbstractGoTween projectile = ProjectileTween(card, allCards[TargetUID], projectileEffect, rotateProjectile);
        projectile.play();

        float timeBeforeBoardScroll = Time.time;
        
        // Only move to a target if we're making a single-target action,
        // otherwise don't make the player chase after the effects
        if (action.Targets.Count == 1)
        {
          yield return StartCoroutine(ScrollBoardToCard(allCards[TargetUID]));
        }

        // Scroll time is taken off the projectile wait: at speed 1, a 0.8 s flight after a 0.25 s
        // scroll waits 0.55 s more.
        float boardScrollDuration = Time.time - timeBeforeBoardScroll;
        yield return CombatWait(projectile.duration - boardScrollDuration);
      }

      if (sound != null)
      {
        Managers.Audio.PlaySound(sound);
      }

      if (action.CardUID != TargetUID)
      {
        if (targetEffect != null)
        {
          // Pierce vs. Barrier is special for now...
          if (action.SkillID == "pierce" && target.GetComponent<CardViewFull>().GetCombatStatus("barrier") > 0)
          {
            // Pierce hitting a card with barrier plays the _barrier variant of its target prefab.
            targetEffect += "_barrier";
          }

          StartCoroutine(CardEffect(target, targetEffect, targetEffectDuration));
        }
        else
        {
          StartCoroutine(PulseCard(target));
        }
      }

      // Need StatusChangeTween to sync up with certain skills,
      // it will only display the changes for the target or actor
      if (action.SkillID == "shrapnel")
      {
        yield return CombatWait(0.5f);
      }

      // Per-target pops and status update.
      StartCoroutine(StatusChangeTween(action, TargetUID));

      UpdateCardStatus(action.Status, TargetUID);

      yield return CombatWait(0.2f);
    }

    // A final pass over the whole status list catches cards outside the targets, such as the
    // actor; cards already updated show a zero change and are skipped.
    StartCoroutine(StatusChangeTween(action, 0));

    // Holds until the effect duration has passed.
    if (targetEffectDuration > 0)
    {
      yield return CombatWait(targetEffectDuration);
    }
  }

  /// <summary>
  /// Builds the leader death animation: plays dead at start, then after 0.5 s bumps up 0.15, down,
  /// up and back to the position captured now, 0.9 s in all.
  /// </summary>
  AbstractGoTween HeroDeathTween(int HeroID)
  {
    GameObject defendingHero = (HeroID == OpponentUID ? OpponentPortrait : PlayerPortrait);
    float delay = 0.5f;

    GoTweenChain attackingHeroAnim = new GoTweenChain();
    attackingHeroAnim.autoRemoveOnComplete = true;

    attackingHeroAnim.setOnBeginHandler(a =>
    {
      defendingHero.GetComponent<LeaderPortrait>().playAnimation("dead", 0f);
    });

    Vector3 prepPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y + 0.15f, defendingHero.transform.localPosition.z);
    Vector3 attackPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y - 0.15f, defendingHero.transform.localPosition.z);
    Vector3 attackRebound = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y + 0.15f, defendingHero.transform.localPosition.z);

    GoTween prepBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(prepPos, false)
      .setEaseType(GoEaseType.QuadOut));

    GoTween attackBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(attackPos, false)
      .setEaseType(GoEaseType.QuadIn));

    GoTween attackRebounBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(attackRebound, false)
      .setEaseType(GoEaseType.QuadOut));

    GoTween attackSettleBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(defendingHero.transform.localPosition, false)
      .setEaseType(GoEaseType.QuadInOut));

    attackingHeroAnim.appendDelay(delay)
      .append(prepBump)
      .append(attackBump)
      .append(attackRebounBump)
      .append(attackSettleBump);

    return attackingHeroAnim;
  }

  /// <summary>
  /// Basic attack: the attacker pulls back and lunges at the first target, sparks and hit and
  /// status pops appear there, an optional trample continues to a second target, and the attacker
  /// settles. A missing or dead attacker skips its motion but the impact still shows.
  /// </summary>
  IEnumerator CardAttackTween(ServiceCombatActionData action)
  {
    GoTweenChain attackingCardAnim = new GoTweenChain();
    attackingCardAnim.autoRemoveOnComplete = true;

    Vector3 attackingCardOrigPos = Vector3.zero;
    Vector3 attackStartPos = new Vector3(0, 0, CARD_ATTACK_Z);

    GameObject attackingCard = allCards.ContainsKey(action.CardUID) ? allCards[action.CardUID] : null;
    GameObject defendingCard = allCards[action.Targets[0]];
    Vector3 defendingCardWorldPos = defendingCard.transform.position;

    // Resurrect Cards will disappear before they can actually attack
    if (attackingCard != null && attackingCard.GetComponent<CardView>().status == CardView.CardStatus.dead)
    {
      attackingCard = null;
    }

    if (attackingCard != null)
    {
      yield return StartCoroutine(ScrollBoardToCard(attackingCard));

      attackingCardOrigPos = attackingCard.transform.localPosition;
      // Raised to z -3 for the attack; restored at the end.
      attackingCard.transform.localPosition = new Vector3(attackingCardOrigPos.x, attackingCardOrigPos.y, CARD_ATTACK_Z);

      attackStartPos = attackingCard.transform.localPosition;

      Vector3 attackDirection = Vector3.Normalize(defendingCard.transform.position - attackingCard.transform.position);
      // Relative tilts of +30 pulling back, -70 lunging and +40 settling net to 0. The pull-back
      // is 0.5 units away from the target; the lunge stops 0.5 short of it.
      Vector3 MoveBackTargetAngle = new Vector3(0.0f, 0.0f, 30.0f);
      Vector3 MoveBackTargetPos = attackingCard.transform.position - (attackDirection * 0.5f);
      MoveBackTargetPos = new Vector3(MoveBackTargetPos.x, MoveBackTargetPos.y, attackingCard.transform.position.z);

      //Have the attacking card crouch a bit and pull back its weapon
      Go.addTween(new CombatGoTween(attackingCard.transform, 0.2f, new GoTweenConfig()
        .localEulerAngles(MoveBackTargetAngle, true)
        .position(MoveBackTargetPos, false)
        .setEaseType(GoEaseType.QuadOut)));

      yield return CombatWait(0.2f);

      // Direction is recomputed after the pull-back.
      attackDirection = Vector3.Normalize(defendingCard.transform.position - attackingCard.transform.position);
      Vector3 MoveForwardTargetAngle = new Vector3(0.0f, 0.0f, -70.0f);
      Vector3 MoveForwardTargetPos = defendingCard.transform.position - (attackDirection * 0.5f);
      MoveForwardTargetPos = new Vector3(MoveForwardTargetPos.x, MoveForwardTargetPos.y, attackingCard.transform.position.z);

      //Have the attacking card lunge  towards the target
      Go.addTween(new CombatGoTween(attackingCard.transform, 0.2f, new GoTweenConfig()
        .localEulerAngles(MoveForwardTargetAngle, true)
        .position(MoveForwardTargetPos, false)
        .setEaseType(GoEaseType.QuadIn)));

      yield return CombatWait(0.2f);
    }

    Vector3 SettleTargetAngle = new Vector3(0.0f, 0.0f, 40.0f);
    
    Managers.Audio.PlaySound("Combat/cardbabies_card_take_damage");
    var attackSparks = (GameObject)Instantiate(Resources.Load("Prefabs/BattleFX/basicAttack_target"));
    attackSparks.transform.SetParent(defendingCard.transform.parent);
    attackSparks.transform.position = new Vector3(defendingCard.transform.position.x, defendingCard.transform.position.y, CARD_EFFECT_Z);
    Destroy(attackSparks, 2f);

    // Hit and status pops for the first target run alongside the rest.
    StartCoroutine(CardHitTween(action, action.Targets[0]));
    StartCoroutine(StatusChangeTween(action, action.Targets[0]));


    // Trample sends the attacker on to within 0.5 of action.TrampleCardUID, with a second set of
    // sparks and a hit there, before settling over 0.5 s.
    if (action.Trample > 0)
    {
      if (attackingCard != null)
      {
        // Only the attacking card lunges towards the trampled target if it's alive 
        // (otherwise the attacking card just stays in place and the damage popup appears where the trample target is)
        Managers.Audio.PlaySound("Combat/cardbabies_leader_take_damage");
        GameObject trampleObject = allCards[action.TrampleCardUID];
        Vector3 trampleObjectPos = new Vector3(trampleObject.transform.position.x, trampleObject.transform.position.y, attackingCard.transform.position.z);
        Vector3 trampleDirection = Vector3.Normalize(trampleObjectPos - attackingCard.transform.position);
        Vector3 trampleTargetPos = trampleObjectPos - (trampleDirection * 0.5f);
        Go.addTween(new CombatGoTween(attackingCard.transform, 0.3f, new GoTweenConfig()
          .position(trampleTargetPos, false)
          .setEaseType(GoEaseType.QuadIn)));
        yield return CombatWait(0.3f);
      
        attackSparks = (GameObject)Instantiate(Resources.Load("Prefabs/BattleFX/basicAttack_target"));
        attackSparks.transform.SetParent(trampleObject.transform.parent);
        attackSparks.transform.position = new Vector3(trampleObject.transform.position.x, trampleObject.transform.position.y, CARD_EFFECT_Z);
        Destroy(attackSparks, 2f);

        StartCoroutine(CardHitTween(action, action.TrampleCardUID));

        //Have the attacking card settle back down
        Go.addTween(new CombatGoTween(attackingCard.transform, 0.5f, new GoTweenConfig()
          .localEulerAngles(SettleTargetAngle, true)
          .localPosition(attackStartPos, false)
          .setEaseType(GoEaseType.QuadOut)));

        yield return CombatWait(0.5f);
      }
      else
      {
        // Even if the attacking card isn't there, have the impact still occur on the target
        yield return StartCoroutine(CardHitTween(action, action.TrampleCardUID));
      }
    }
    else
    {
      if (attackingCard != null)
      {
        //Have the attacking card settle back down
        Go.addTween(new CombatGoTween(attackingCard.transform, 0.3f, new GoTweenConfig()
          .localEulerAngles(SettleTargetAngle, true)
          .localPosition(attackStartPos,  false)
          .setEaseType(GoEaseType.QuadOut)));

        yield return CombatWait(0.3f);
      }
    }

    if (attackingCard != null)
    {
      // Snaps back to the exact starting position, undoing the z raise.
      attackingCard.transform.localPosition = attackingCardOrigPos;
    }
  }
  
  /// <summary>
  /// Charge effect on the actor for 1 s of combat time.
  /// </summary>
  IEnumerator FastSkillTween(ServiceCombatActionData action)
  {
    GameObject card = allCards[action.CardUID];

    yield return StartCoroutine(ScrollBoardToCard(card));

    AbstractGoTween chargeEffect = CardEffectTween(card, "Prefabs/BattleFX/charge_Actor", 1f, "Combat/cardbabies_charge");
    if (chargeEffect != null)
    {
      Go.addTween(chargeEffect);
    }

    yield return CombatWait(1f);
  }

  /// <summary>
  /// Delay effect showing action.Value on the actor for 2 s of combat time.
  /// </summary>
  IEnumerator SlowSkillTween(ServiceCombatActionData action)
  {
    GameObject card = allCards[action.CardUID];

    yield return StartCoroutine(ScrollBoardToCard(card));

    string statusText = action.Value.ToString();
    AbstractGoTween delayTween = CardEffectTween(card, "Prefabs/BattleFX/card_delay", 2f, "Combat/cardbabies_slow", statusText);

    if (delayTween != null)
    {
      Go.addTween(delayTween);
    }

    yield return CombatWait(2f);
  }
 
  /// <summary>
  /// Fallback for unlisted skills: a strike projectile with pulses on the targets.
  /// </summary>
  IEnumerator PlaceholderSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      null, //No actor effect
      "strikeSkillProjectile", //What we fire
      null, //No target effect
      null, //Use default sound
      0.0f); //No target effect duration
  }
  /// <summary>
  /// Leader speech bubble: Value 1 plays happy, 2 hurt, others neither. The bubble grows to fit the
  /// message, pops in, holds about 2 s of combat time and shrinks away; the coroutine returns after
  /// 0.5 s while it is still up.
  /// </summary>
  IEnumerator CommanderMessageSkillTween(ServiceCombatActionData action)
  {
    GameObject go = (action.CardUID == OpponentUID ? OpponentCommanderMessage : PlayerCommanderMessage);
    string anim = null;
    switch (action.Value)
    {
    case 1: 
      anim = "happy";
      break;
    case 2: 
      anim = "hurt";
      break;
    }
    if (anim != null)
    {
      (action.CardUID == OpponentUID ? OpponentPortrait : PlayerPortrait).GetComponent<LeaderPortrait>().playAnimation(anim, CombatTime(2));
    }

    TextMeshPro messageText = go.GetComponentInChildren<TextMeshPro>();
    tk2dSlicedSprite bubble = go.GetComponentInChildren<tk2dSlicedSprite>();

    // Position based off anchor will set Bubble container in View
    messageText.text = action.Message;
    go.SetActive(true);

    // Dynamic bubble size
    float textHeight = (messageText.textContainer.margins.y+messageText.textContainer.margins.w);
    // Text height is both margins plus each line's height.
    for (int line = 0; line < messageText.textInfo.lineCount; ++line)
    {
      textHeight += (messageText.textInfo.lineInfo[line].lineExtents.max.y - messageText.textInfo.lineInfo[line].lineExtents.min.y);
    }

    // The text box is at least 1.6 tall; the bubble is 100 per text unit with a floor of 160, so
    // 2.3 units give 230.
    messageText.textContainer.height = Mathf.Max(1.6f, textHeight);
    messageText.ForceMeshUpdate();

    bubble.dimensions = new Vector2(bubble.dimensions.x, Mathf.Max(160f, textHeight * 100f));

    go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

    // Pops to 1.1 and 1.0, holds, pops to 1.1 and shrinks to 0.5, then hides when done.
    GoTweenChain chain = new GoTweenChain();
    chain.append(new CombatGoTween(go.transform, 0.1f, new GoTweenConfig()
      .scale(new Vector3(1.1f, 1.1f, 1.1f), false)
      .setEaseType(GoEaseType.QuadIn)));
    chain.append(new CombatGoTween(go.transform, 0.075f, new GoTweenConfig()
      .scale(new Vector3(1.0f, 1.0f, 1.0f), false)
      .setEaseType(GoEaseType.QuadOut)));
    chain.appendDelay(CombatTime(2f));
    chain.append(new CombatGoTween(go.transform, 0.075f, new GoTweenConfig()
      .scale(new Vector3(1.1f, 1.1f, 1.1f), false)
      .setEaseType(GoEaseType.QuadIn)));
    chain.append(new CombatGoTween(go.transform, 0.1f, new GoTweenConfig()
      .scale(new Vector3(0.5f, 0.5f, 1.0f), false)
      .setEaseType(GoEaseType.QuadOut)));
    chain.setOnCompleteHandler(x =>
    {
        go.SetActive(false);
    });
    
    chain.play();
    
    yield return CombatWait(0.5f);
  }

  /// <summary>
  /// Negative skill with no actor pulse or effect and no projectile.
  /// </summary>
  IEnumerator ShrapnelSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/false,
      "none", //No actor effect
      null, //No projectile
      "Prefabs/BattleFX/bomb_Target", //Target effect
      "Combat/cardbabies_bomb", //Bomb explosion sound
      3f, //Matches the animation length
      /*rotateProjectile=*/true);
  }
  
  IEnumerator StrikeSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      null, //No actor effect
      "Prefabs/BattleFX/strike_Projectile", //What we fire
      "Prefabs/BattleFX/strike_Target", //What effect to show on the target
      "Combat/cardbabies_strike", //Strike sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since strike only 'targets' 1 card and is just a single slash
      /*rotateProjectile=*/true);
  }
  
  IEnumerator RallySkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      "Prefabs/BattleFX/rally_Actor", //What to show on the actor (self-buff) during attack
      "Prefabs/BattleFX/rally_Projectile", //What we fire
      null, //No target effect since rally is quick and only appose for a brief time (use sparkle when this is null instead)
      "Combat/cardbabies_rally", //Rally sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since rally only 'targets' 1 card and is just a single beam
      /*rotateProjectile=*/true);
  }

  IEnumerator BoostSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      "Prefabs/BattleFX/energize_Actor", //What to show on the actor (self-buff) during attack
      null, //No projectile
      null, //No target effect since energize is quick and only appose for a brief time
      "Combat/cardbabies_energize", //Energize sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since energize only 'targets' 1 card and is just a single burst
      /*rotateProjectile=*/true);
  }

  IEnumerator RecoverSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      "Prefabs/BattleFX/outlast_Actor", //What to show on the actor (self-buff) during attack
      null, //No projectile
      null, //No target effect since energize is quick and only appose for a brief time
      "Combat/cardbabies_energize", //Energize sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since energize only 'targets' 1 card and is just a single burst
      /*rotateProjectile=*/true);
  }

  IEnumerator InspireSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      "Prefabs/BattleFX/inspire_Actor", //What to show on the actor (self-buff) during attack 
      "Prefabs/BattleFX/inspire_Projectile", //What we fire
      null, //No target effect 
      "Combat/cardbabies_inspire",
      2f,//Play for 2 seconds 
      /*rotateProjectile=*/true);
  }
  
  IEnumerator BerserkSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      "Prefabs/BattleFX/berserk_Actor", //What to show on the actor (self-buff) during attack
      null, //No projectile
      null, //No target effect since berserk is quick and only appose for a brief time
      null, //Berserk currently has no sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since berserk only 'targets' 1 card
      /*rotateProjectile=*/true);
  }

  IEnumerator LeechSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/false,
      "Prefabs/BattleFX/leech_actor", //What to show on the actor (self-buff) during attack
      null, //Leech steal effect replaces this
      "Prefabs/BattleFX/leech_target", //Target plays damage + leech loss effect
      "Combat/cardbabies_leech", //Leech sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since leech only 'targets' 1 card and is just a single beam
      /*rotateProjectile=*/true);
  }
  
  IEnumerator WeakenSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      null, //No actor effect
      "Prefabs/BattleFX/weaken_Projectile", //What we fire
      "Prefabs/BattleFX/weaken_Target", //Target played damaged + weakened effect
      "Combat/cardbabies_cripple", //Weaken sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since weaken only 'targets' 1 card and is just a single projectile + weaken hit (and it's pretty fast)
      /*rotateProjectile=*/false);
  }

  IEnumerator PoisonAttackSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/false,
      null, //No actor effect
      "Prefabs/BattleFX/poison_Projectile", //What we fire
      "Prefabs/BattleFX/poison_target", //Play poison effect (cloud blindness) that lasts until the poison tween kills the card
      "Combat/cardbabies_fart", //Fart sound
      1f, //Playback speed is a bit faster than other skills
      /*rotateProjectile=*/true);
  }

  /// <summary>
  /// Poison goes through the status path: a 1.5 s poison effect on each target with red health loss
  /// through CardStatusHitTween.
  /// </summary>
  IEnumerator PoisonSkillTween(ServiceCombatActionData action)
  {
    GameObject card = allCards[action.Targets[0]];
    return GenericCardStatusTween(action, /*isPositive=*/false,
      "card_icon_health",
      "Combat/cardbabies_fart",
      "Prefabs/BattleFX/poison_target",
      /*cardEffectDuration=*/1.5f);
  }


  IEnumerator BarrierSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      null, //No actor effect
      "Prefabs/BattleFX/barrier_projectile", //What we fire
      "Prefabs/BattleFX/barrier_target", //Target played blocked effect
      "Combat/cardbabies_barrier", //Barrier sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since there is no defend effect-- it's mostly just a projectile
      /*rotateProjectile=*/false);
  }
  
  IEnumerator PierceSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/false,
      null, //No actor effect
      null, //No projectile (fake blocking effect)- Pierce only breaks barrier without winding up
      "Prefabs/BattleFX/jab_Target", //Target played damaged effect
      "Combat/cardbabies_jab", //Jab sound
      2f,//Play for 2 seconds, short duration since the base of pierce is just breaking a wind-up barrier
      /*rotateProjectile=*/true);
  }

  IEnumerator HealSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/true,
      null, //No actor effect
      "Prefabs/BattleFX/heal_Projectile", //What we fire
      "Prefabs/BattleFX/heal_Target", //Target played heal effect
      "Combat/cardbabies_heal", //Heal sound
      1.5f,//Play for 1.5 seconds, shorter duration than other skills since this mostly just a projectile
      /*rotateProjectile=*/false);
  }
  
  IEnumerator CounterSkillTween(ServiceCombatActionData action)
  {
    return GenericBuffSkillTween(action, /*isPositive=*/false,
      null, //No actor effect
      "Prefabs/BattleFX/payback_projectile", //What we fire
      "Prefabs/BattleFX/payback_target", //Target played blocked effect
      "Combat/cardbabies_payback", //Payback sound
      1.5f,//Play for 1.5 seconds, shorter duration than traditional attack + counter skill tween since counter now just looks similar to attacking a defender
      /*rotateProjectile=*/false);
  }
  
  /// <summary>
  /// Shows an armored or barrier block effect on a card for 2 s of combat time when the action
  /// logged one for it; armored is checked first.
  /// </summary>
  IEnumerator CardBlockTween(ServiceCombatActionData action, int CardUID)
  {
    GameObject card = allCards[CardUID];
    string prefab = null;
    string sound = null;
    if (action.CardBlock(CardUID, "armored") != null)
    {
      prefab = "Prefabs/BattleFX/sturdy_Target";
      sound = "armored_skill_sfx";
    }
    else if (action.CardBlock(CardUID, "barrier") != null)
    {
      prefab = "Prefabs/BattleFX/barrier_target_blocking";
      sound = "armored_skill_sfx";
    }
    
    if (prefab == null)
    {
      yield break;
    }

    Managers.Audio.PlaySound("Combat/cardbabies_block");

    GameObject block = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(prefab));
    block.transform.SetParent(card.transform.parent, true);
    block.transform.position = card.transform.position + new Vector3(0f, 0f, CARD_EFFECT_Z);
    CombatGoTween.ApplySpeed(block);

    yield return CombatWait(2.0f);
    
    Destroy(block);
  }

  /// <summary>
  /// Builds a 2 s shield that appears at the card's captured position when played, fades over 0.2 s
  /// and is destroyed on completion.
  /// </summary>
  AbstractGoTween ArmoredSkillTween(int CardUID, ServiceCombatActionData action)
  {
    GameObject card = allCards[CardUID];
    GoTweenChain armoredTween = new GoTweenChain();
    armoredTween.autoRemoveOnComplete = true;

    GameObject shield = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/BattleFX/sturdy_Target"));
    shield.GetComponent<Fader>().alpha = 0;
    Vector3 startPos = card.transform.localPosition;

    GoTween fadeOut = new GoTween(shield.GetComponent<Fader>(), 0.2f, new GoTweenConfig()
      .floatProp("alpha", 0.0f, false));

    armoredTween.appendDelay(2f)
      .append(fadeOut);

    armoredTween.setOnBeginHandler((AbstractGoTween x) =>
    {
      //Block sound plays immediately
      Managers.Audio.PlaySound("Combat/cardbabies_block");
      shield.GetComponent<Fader>().alpha = 1;
      shield.transform.SetParent(CardsOnBoardContainer);
      shield.transform.localPosition = startPos;
    });

    armoredTween.setOnCompleteHandler((AbstractGoTween x) =>
    {
      Destroy(shield);
    });

    return CombatGoTween.UpdateTween(armoredTween);
  }

  /// <summary>
  /// Fades a card out over 0.5 s with a death effect and marks it dead when the fade begins. The
  /// destroy sound plays as soon as this is built, not when it plays.
  /// </summary>
  AbstractGoTween CardFadeDeathTween(int CardUID)
  {
    Managers.Audio.PlaySound("Combat/cardbabies_leader_card_destroy");
    
    GameObject card = allCards[CardUID];
    GoTweenFlow cardDeath = new GoTweenFlow();
    cardDeath.autoRemoveOnComplete = true;

    cardDeath.insert(0f, new GoTween(card.GetComponent<Fader>(), 0.5f, new GoTweenConfig()
      .floatProp("alpha", 0.0f, false)));
    cardDeath.insert(0f, new GoTween(card.GetComponent<CardView>(), 0.5f, new GoTweenConfig()
      .colorProp("color", Color.clear, false)));

    cardDeath.setOnBeginHandler((AbstractGoTween x) =>
    {
      GameObject deathFx = GameObject.Instantiate<GameObject>(FXCardDeath);
      deathFx.transform.SetParent(CardsOnBoardContainer, false);
      deathFx.transform.localPosition = new Vector3(
        card.transform.localPosition.x,
        card.transform.localPosition.y,
        card.transform.localPosition.z - 0.1f);
          
      // Don't use a PostTweenCallback since this tween is not guaranteed to be in the container and if it isn't then the Destroy won't happen
      Destroy(deathFx, 4f);
      // CardAttackTween reads this dead status to skip a dead attacker's motion.
      card.GetComponent<CardView>().status = CardView.CardStatus.dead;
    });

    // Wrap in tween container to ensure these happen in order when compared to destroying cards
    return CombatGoTween.UpdateTween(new GoTweenChain().append(cardDeath));
  }

  /// <summary>
  /// Hit reaction for one target: block effect first if any, then a leader bump or a card jiggle
  /// that applies the status mid-jiggle. Nothing moves when the damage is 0 or less.
  /// </summary>
  IEnumerator CardHitTween(ServiceCombatActionData action, int CardUID)
  {
    GameObject card = allCards[CardUID];
    CardViewFull cardView = card.GetComponent<CardViewFull>();
    bool isOpponent = oppBoard.ContainsValue(card);

    // Make sure the armor shines first so you know why the damage isn't hitting.
    if (action.Block.Count > 0)
    {
      StartCoroutine(CardBlockTween(action, CardUID));
    }

    ServiceCombatStatusData status = action.CardStatus(CardUID, "health");
    // Damage is shown health minus new health, so 5 to 2 is 3; without a view or a health status,
    // action.Value is used.
    int damage = cardView == null || status == null ? action.Value : cardView.GetCombatStatus("health") - status.StatusValue;
    if (damage > 0)
    {
      if (CardUID < 0)
      {
        HeroHitTween(CardUID, action).play();
      }
      else
      {
        if (Managers.Tutorial.IsActive)
        {
          Managers.Tutorial.EventTriggered("cardHit", null);
        }

        // Jiggle the card if it survives the hit
        if (action.CardStatus(CardUID, "health").StatusValue > 0)
        {
          Vector3 cardSettleTargetPos = card.transform.localPosition;
          Vector3 cardHitTargetPos;
          Vector3 cardReboundTargetPos;
          Vector3 cardRebound2TargetPos;

          // Opponent cards jolt up 0.3 and player cards down 0.3, then rebound 0.15 each way
          // before settling.
          if (isOpponent)
          {
            cardHitTargetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y + 0.3f, card.transform.localPosition.z);
            cardReboundTargetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y - 0.15f, card.transform.localPosition.z);
            cardRebound2TargetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y + 0.15f, card.transform.localPosition.z);
          }
          else
          {
            cardHitTargetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y - 0.3f, card.transform.localPosition.z);
            cardReboundTargetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y + 0.15f, card.transform.localPosition.z);
            cardRebound2TargetPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y - 0.15f, card.transform.localPosition.z);
          }

          // Let the explosion hit for a beat and change the Card's status at that moment (not before the explosion)
          Go.addTween(new CombatGoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(cardHitTargetPos, false)
            .setEaseType(GoEaseType.QuadOut)));

          yield return CombatWait(0.1f);

          // The status changes after the first jolt.
          UpdateCardStatus(action.Status, CardUID);

          Go.addTween(new CombatGoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(cardReboundTargetPos, false)
            .setEaseType(GoEaseType.QuadIn)));

          yield return CombatWait(0.1f);

          Go.addTween(new CombatGoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(cardRebound2TargetPos, false)
            .setEaseType(GoEaseType.QuadOut)));

          yield return CombatWait(0.1f);

          Go.addTween(new CombatGoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(cardSettleTargetPos, false)
            .setEaseType(GoEaseType.QuadInOut)));

          yield return CombatWait(0.1f);
        }
      }
    }
  }

  /// <summary>
  /// Tween form of a status hit: a red -Value label on cards, and for positive values a leader hit
  /// or, for surviving cards, a jiggle.
  /// </summary>
  AbstractGoTween CardStatusHitTween(int CardUID, ServiceCombatActionData action)
  {
    GameObject card = allCards[CardUID];
    bool isOpponent = oppBoard.ContainsValue(card);

    GoTweenFlow hitTween = new GoTweenFlow();
    hitTween.autoRemoveOnComplete = true;

    if (CardUID >= 0)
    {
      AbstractGoTween boostText = TextFloatTween(card, "card_icon_health", "-" + action.Value, Color.red, isOpponent, action.SkillID);
      boostText.setOnBeginHandler((AbstractGoTween a) =>
      {
        Managers.Audio.PlaySound("hit_sfx");
      });
      hitTween.insert(0, boostText);
    }

    if (action.Value > 0)
    {
      if (CardUID < 0)
      {
        hitTween.insert(0, HeroHitTween(CardUID, action));
      }
      else
      {
        if (Managers.Tutorial.IsActive)
        {
          hitTween.setOnBeginHandler((AbstractGoTween x) =>
          {
            Managers.Tutorial.EventTriggered("cardHit", null);
          });
        }

        // Jiggle the card if it survives the hit
        if (action.CardStatus(CardUID, "health").StatusValue > 0)
        {
          GoTweenChain jiggleTween = new GoTweenChain();
          jiggleTween.autoRemoveOnComplete = true;

          Vector3 prepPos;
          Vector3 attackPos;
          Vector3 attackRebound;

          if (isOpponent)
          {
            prepPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y + 0.3f, card.transform.localPosition.z);
            attackPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y - 0.15f, card.transform.localPosition.z);
            attackRebound = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y + 0.15f, card.transform.localPosition.z);
          }
          else
          {
            prepPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y - 0.3f, card.transform.localPosition.z);
            attackPos = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y + 0.15f, card.transform.localPosition.z);
            attackRebound = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y - 0.15f, card.transform.localPosition.z);
          }

          int cardHealthStatus = action.CardStatus(CardUID, "health").StatusValue;

          // Let the explosion hit for a beat and change the Card's status at that moment (not before the explosion)
          GoTween prepBump = new GoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(prepPos, false)
            .setEaseType(GoEaseType.QuadOut)
            .onComplete((AbstractGoTween tween) =>
            {
              // The status is applied as the first bump ends.
              UpdateCardStatus(action.Status, CardUID);
            }));

          GoTween attackBump = new GoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(attackPos, false)
            .setEaseType(GoEaseType.QuadIn));

          GoTween attackReboundBump = new GoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(attackRebound, false)
            .setEaseType(GoEaseType.QuadOut));

          GoTween attackSettleBump = new GoTween(card.transform, 0.1f, new GoTweenConfig()
            .localPosition(card.transform.localPosition, false)
            .setEaseType(GoEaseType.QuadInOut));

          jiggleTween.append(prepBump)
            .append(attackBump)
            .append(attackReboundBump)
            .append(attackSettleBump);

          hitTween.insert(0, jiggleTween);
        }
      }
    }

    // Wrap in tween container to ensure these happen in order when compared to destroying cards
    return CombatGoTween.UpdateTween(hitTween);
  }

  /// <summary>
  /// Leader hit: the portrait jolts, the camera shakes by damage size, the hurt animation plays and
  /// the health bar moves to the new value clamped at 0; the portrait returns to default unless
  /// health reached 0.
  /// </summary>
  AbstractGoTween HeroHitTween(int CardUID, ServiceCombatActionData action)
  {
    bool isOpponent = CardUID == OpponentUID;
    GameObject defendingHero = (isOpponent ? OpponentPortrait : PlayerPortrait);
    GameObject defendingHealth = (isOpponent ? OpponentHealth : PlayerHealth);

    GoTweenChain defendingHeroAnim = new GoTweenChain();
    defendingHeroAnim.autoRemoveOnComplete = true;

    Vector3 prepPos;
    Vector3 attackPos;
    Vector3 reboundPos;

    if (isOpponent)
    {
      prepPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y - 0.3f, defendingHero.transform.localPosition.z);
      attackPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y + 0.15f, defendingHero.transform.localPosition.z);
      reboundPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y - 0.15f, defendingHero.transform.localPosition.z);
    }
    else
    {
      prepPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y + 0.3f, defendingHero.transform.localPosition.z);
      attackPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y - 0.15f, defendingHero.transform.localPosition.z);
      reboundPos = new Vector3(defendingHero.transform.localPosition.x, defendingHero.transform.localPosition.y + 0.15f, defendingHero.transform.localPosition.z);
    }

    Managers.Audio.PlaySound("Combat/cardbabies_leader_take_damage");

    GoTween attackingHeroPrepBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(prepPos, false)
      .setEaseType(GoEaseType.QuadOut));

    // New health is read from the action when the tween is built.
    int health = action.CardStatus(CardUID, "health").StatusValue;
    attackingHeroPrepBump.setOnBeginHandler((AbstractGoTween a) =>
    {
      int currentHealth = Mathf.RoundToInt(defendingHealth.GetComponent<tk2dUIProgressBar>().Value);
      int damageToHero = health - currentHealth;

      // Shake follows the drop: 20 to 14 is -6, giving 0.6 s at strength 0.6; -4 or -5 give 0.3 s
      // at 0.4; smaller drops 0.1 s at 0.2.
      float maxShakeTime = (damageToHero <= -6 ? 0.6f : ((damageToHero <= -4 ? 0.3f : 0.1f)));
      float shakeStrength = (damageToHero <= -6 ? 0.6f : ((damageToHero <= -4 ? 0.4f : 0.2f)));
      Camera.main.GetComponent<CameraShake>().Shake(maxShakeTime, shakeStrength);

      defendingHero.GetComponent<LeaderPortrait>().playAnimation("hurt", 0f);

      StartCoroutine(defendingHealth.GetComponent<tk2dUIProgressBar>().ValueTo(Mathf.Max(health, 0), 1f, 0.1f));
    });

    GoTween attackingHeroAttackBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(attackPos, false)
      .setEaseType(GoEaseType.QuadIn));

    GoTween attackingHeroReboundBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(reboundPos, false)
      .setEaseType(GoEaseType.QuadOut));

    GoTween attackingHeroSettleBump = new GoTween(defendingHero.transform, 0.1f, new GoTweenConfig()
      .localPosition(defendingHero.transform.localPosition, false)
      .setEaseType(GoEaseType.QuadInOut));

    defendingHeroAnim.append(attackingHeroPrepBump)
      .append(attackingHeroAttackBump)
      .append(attackingHeroReboundBump)
      .append(attackingHeroSettleBump);

    if (Managers.Tutorial.IsActive)
    {
      defendingHeroAnim.setOnBeginHandler((AbstractGoTween x) =>
      {
        Managers.Tutorial.EventTriggered("heroHit", null);
      });

      // The opponent leader reaching 0 in the tutorial marks the first-combat tutorial complete
      // when the tween is built.
      if (isOpponent && health <= 0)
      {
        Managers.Tutorial.SetFirstCombatTutorialComplete();
      }
    }

    defendingHeroAnim.setOnCompleteHandler((AbstractGoTween a) =>
    {
      if (health > 0)
      {
        // Returns to default over 1 s of combat time.
        defendingHero.GetComponent<LeaderPortrait>().playAnimation("default", 1f / Managers.Player.CombatSpeedSetting);
      }
    });

    // Wrap in tween container to ensure these happen in order when compared to destroying cards
    return CombatGoTween.UpdateTween(defendingHeroAnim);
  }

  /// <summary>
  /// Slides a row's cards to slots 0, 1, 2 and so on in list order, 0.1 s apart after delay, and
  /// returns the time until the last lands. Opens a counter unit that the flow's completion closes;
  /// an empty row returns 0 and opens nothing.
  /// </summary>
  float slideCardsLeft(bool forOpponent, float delay)
  {
    List<GameObject> boardCards = forOpponent ? oppBoard.Values.ToList<GameObject>() : playerBoard.Values.ToList<GameObject>();
    if (boardCards.Count == 0)
    {
      return 0f;
    }

    onAnimationStarted();

    for (int i = 0; i < boardCards.Count; ++i)
    {
      // Stores each card's new index on its view.
      boardCards[i].GetComponent<CardView>().index = i;
    }

    float delayOffset = 0f;
    GoTweenFlow slideCardLeftFlow = new GoTweenFlow();
    slideCardLeftFlow.autoRemoveOnComplete = true;
    for (int i = 0; i < boardCards.Count; ++i)
    {
      int index = i;
      Vector3 targetPos = CardOnBoardPosition(index, forOpponent);
      GoTween slideCard = new CombatGoTween(boardCards[index].transform, 0.5f, new GoTweenConfig()
        .localPosition(targetPos, false)
        .setEaseType(GoEaseType.QuadInOut));

      slideCardLeftFlow.insert(delay + delayOffset, slideCard);

      // Three cards start at 0, 0.1 and 0.2, and the result is 0.3 + 0.5 = 0.8.
      delayOffset += 0.1f;
      if (i == boardCards.Count - 1)
      {
        delayOffset += slideCard.duration;
      }
    }

    slideCardLeftFlow.setOnCompleteHandler(onAnimationComplete);
    slideCardLeftFlow.play();

    return delayOffset;
  }

  void removeDeadCardsFromBoard(bool forOpponent)
  {
    List<GameObject> boardCards = forOpponent ? oppBoard.Values.ToList<GameObject>() : playerBoard.Values.ToList<GameObject>();

    for (int i = 0; i < boardCards.Count; )
    {
      if (boardCards[i].GetComponent<CardView>().status == CardView.CardStatus.dead)
      {
        boardCards.RemoveAt(i);
      }
      else
      {
        ++i;
      }
    }

    boardCards = boardCards.OrderBy(c => c.GetComponent<CardView>().index).ToList<GameObject>();
  }

  /// <summary>
  /// Pulses a turn arrow from half size through 1.25, 0.75 and 1.25 back to normal over 0.7 s, and
  /// for the player bumps each hand card 0.1 s apart; callback runs when the flow ends.
  /// </summary>
  void pulseTurnPrompt(bool forOpponent, Action callback)
  {
    GoTweenFlow pulseTween = new GoTweenFlow();
    pulseTween.autoRemoveOnComplete = true;

    Transform scaleObject = forOpponent ? OpponentTurnPrompt.transform : PlayerTurnPromt.transform;
    Vector3 originalScale = scaleObject.localScale;
    // The arrow starts at half its original size.
    scaleObject.localScale = originalScale * 0.5f;

    GoTween prompt = new GoTween(scaleObject, 0.2f, new GoTweenConfig()
      .scale(originalScale * 1.25f, false)
      .setEaseType(GoEaseType.QuadIn));

    GoTween collapseBefore = new GoTween(scaleObject, 0.2f, new GoTweenConfig()
      .scale(originalScale * 0.75f, false)
      .setEaseType(GoEaseType.QuadOut));

    GoTween promptPreStretch = new GoTween(scaleObject, 0.2f, new GoTweenConfig()
      .scale(originalScale * 1.25f, false)
      .setEaseType(GoEaseType.QuadIn));

    GoTween settlePrompt = new GoTween(scaleObject, 0.1f, new GoTweenConfig()
      .scale(originalScale, false)
      .setEaseType(GoEaseType.QuadOut));

    pulseTween.insert(0, prompt)
      .insert(0.2f, collapseBefore)
      .insert(0.4f, promptPreStretch)
      .insert(0.6f, settlePrompt);

    if (!forOpponent)
    {
      for (int i = 0; i < hand.Count; ++i)
      {
        Vector3 cardOriginalSize = hand[i].transform.localScale;

        GoTween card = new GoTween(hand[i].transform, 0.2f, new GoTweenConfig()
          .scale(cardOriginalSize * 1.25f, false)
          .setEaseType(GoEaseType.QuadIn));

        GoTween collapseCardBefore = new GoTween(hand[i].transform, 0.2f, new GoTweenConfig()
          .scale(cardOriginalSize * 0.75f, false)
          .setEaseType(GoEaseType.QuadOut));

        GoTween cardPreStretch = new GoTween(hand[i].transform, 0.2f, new GoTweenConfig()
          .scale(cardOriginalSize * 1.25f, false)
          .setEaseType(GoEaseType.QuadIn));

        GoTween settleCard = new GoTween(hand[i].transform, 0.1f, new GoTweenConfig()
          .scale(cardOriginalSize, false)
          .setEaseType(GoEaseType.QuadOut));

        float delay = 0.1f * i;

        pulseTween.insert(delay, card)
          .insert(delay + 0.2f, settleCard);
      }
    }

    pulseTween.setOnCompleteHandler((AbstractGoTween a) =>
    {
      if (callback != null)
      {
        callback();
      }
    });

    pulseTween.play();
  }

  /// <summary>
  /// Writes the speed as x followed by the number, such as x2, on both icons.
  /// </summary>
  public void updateBattleSpeedButton(int battleSpeed)
  {
    string battleSpeedText = "x" + battleSpeed;
    SpeedButtonUpIcon.text = battleSpeedText;
    SpeedButtonDownIcon.text = battleSpeedText;
  }

  /// <summary>
  /// Turns the skip button's behaviour and input off or on and swaps its frame between
  /// btn_green_dis and btn_green.
  /// </summary>
  public void DisableSkipButton(bool isDisabled)
  {
    SkipButton.enabled = !isDisabled;
    SkipButton.GetComponent<tk2dUIItem>().enabled = !isDisabled;
    SkipButton.upStateGO.transform.FindChild("Frame").GetComponent<tk2dSlicedSprite>().SetSprite(!isDisabled ? "btn_green" : "btn_green_dis");
  }

  /// <summary>
  /// Same for the speed button, using the blue frames.
  /// </summary>
  public void DisableSpeedButton(bool isDisabled)
  {
    SpeedButton.enabled = !isDisabled;
    SpeedButton.GetComponent<tk2dUIItem>().enabled = !isDisabled;
    SpeedButton.upStateGO.transform.FindChild("Frame").GetComponent<tk2dSlicedSprite>().SetSprite(!isDisabled ? "btn_blue" : "btn_blue_dis");
  }
}

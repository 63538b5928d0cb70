/*
 * Replays a server-computed battle on the board view as a phase state machine, and hands control
 * to the player on the live turn. Start builds the commander entities and sets up the view from
 * Managers.Combat.CombatData. The SCREEN_LOADED message then starts RunPhaseLoop, which runs one
 * phase step at a time while no popup is open, the loop isn't paused and the view is ready. Each
 * recorded turn moves through Begin, Draw, Prompt, Play, Action and End. On the player's last
 * recorded turn with no recorded plays, the Play phase pauses until a play, skip or forfeit
 * request returns; the response replaces _combatData and unpauses the loop. When the data carries
 * an outcome, the End phase switches to Outcome, which shows result popups and navigates away once
 * they close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CardBabies.Data;
using DorvaDex.Data;
using UnityEngine;
using TimingPhase = BoardSceneController.TCombatPhase;
using Card = CardBabies.Data.Card;

public partial class BoardSceneController : MonoBehaviour
{
    /// <summary>
    /// Phase order is set by NextPhase, not by declaration order. Turns cycle Begin, Draw, Prompt,
    /// Play, Action, End and back to Begin. Outcome is entered directly from DoPhaseEnd or from a
    /// surrender, and it moves to Exit, which stops RunPhaseLoop.
    /// </summary>
    public enum TCombatPhase
    {
        Init,
        Begin,
        Draw,
        Prompt,
        Play,
        Action,
        End,
        Outcome,
        Exit
    }

    /// <summary>
    /// Reads and writes the screen manager's flag directly, so any other code changing
    /// Managers.Screen.TouchEnabled is seen here too.
    /// </summary>
    public bool touchEnabled {
        get { return Managers.Screen.TouchEnabled; }
        set { Managers.Screen.TouchEnabled = value; }
    }

    /// <summary>
    /// onViewReady acts only while this is true, and RunPhaseLoop clears it when the loop starts.
    /// </summary>
    private bool _isWaitingForView;

    public GameObject board;
    public GameObject CallToActionPopupPrefab;
    public GameObject OptionsPopupPrefab;

    public VictoryPopup VictoryPopup;
    public DefeatPopup DefeatPopup;
    public LeaderInfoPopup LeaderInfoPopup;

    BoardView boardView;
    private Hashtable cardMap;
    private Vector2 startTouchPos;
    private Vector2 lastTouchPos;
    private bool isDragging;

    /// <summary>
    /// Latest combat snapshot from the server. OnUpdateCombat swaps it after each play, skip or
    /// forfeit response, so CurrentTurn, LastTurn and the outcome flags always read the newest
    /// data.
    /// </summary>
    private ServiceCombatData _combatData;

    /// <summary>
    /// Absolute turn number as recorded by the server, not a list index. StartCombat sets it to
    /// Turns[0].Turn and DoPhaseBegin increments it before any turn data is read. So with
    /// Turns[0].Turn = 0, the first Begin moves it to 1 and reads Turns[1].
    /// </summary>
    private int _currentTurn;
    private TimingPhase _currentPhase;
    /// <summary>
    /// Position within CurrentTurn.Actions during the Action phase; each DoPhaseAction call handles
    /// one action, and NextPhase resets it to 0.
    /// </summary>
    private int _currentPhaseIndex;
    /// <summary>
    /// Set by OnCardPlay and cleared by NextPhase. It keeps the paused Play phase from offering a
    /// second play while a request is in flight, and it makes IsWaitingForPlayer false.
    /// </summary>
    private bool _cardPlayedInCurrentPhase;

    /// <summary>
    /// While true, RunPhaseLoop idles a frame at a time instead of running phases. It is set by
    /// PausePhaseLoop, the live Play phase and surrender. It is cleared by a server response,
    /// StartPhaseLoop, closing the options popup and toggling autopilot.
    /// </summary>
    private bool _paused;

    /// <summary>
    /// UID lookup for every entity the controller knows about. It holds -1 and -2 for the
    /// commanders, 0 for a placeholder, and each card UID once it is drawn by the player or played
    /// by either side. Draw uses Add, so a UID already present there throws; Play checks the key
    /// first.
    /// </summary>
    private Dictionary<int, ServiceCombatCardMapData> Entities;

    /// <summary>
    /// Converts the absolute turn number into a list index by subtracting the first listed turn,
    /// for example Turns[0].Turn = 5 and _currentTurn = 7 give Turns[2]. This assumes the list is
    /// ascending and has no gaps.
    /// </summary>
    private ServiceCombatTurnData CurrentTurn {
        get {
            int currentListIndex = _currentTurn - _combatData.Turns[0].Turn;
            return _combatData.Turns[currentListIndex];
        }
    }

    /// <summary>
    /// Phases compare _currentTurn with this turn's number to detect the live turn, where the
    /// player must act and where an outcome can be shown.
    /// </summary>
    private ServiceCombatTurnData LastTurn {
        get { return _combatData.Turns[_combatData.Turns.Count - 1]; }
    }

    ServiceCombatCardMapData PlayerEntity;
    ServiceCombatCardMapData OpponentEntity;
    List<ServiceCombatCardMapData> PlayerHand;
    List<ServiceCombatCardMapData> PlayerBoard;
    List<ServiceCombatCardMapData> OpponentBoard;

    /// <summary>
    /// The attacker acts on odd turns and the defender on even ones. Adding 2 keeps the remainder
    /// non-negative for a turn of -1. Example: the player attacks and turn 3 gives 5 % 2 = 1, so it
    /// is the player's turn; turn 4 gives 0, so it is the enemy's.
    /// </summary>
    public bool IsPlayerTurn {
        get { return ((PlayerIsAttacker && ((_currentTurn + 2) % 2 != 0)) || (!PlayerIsAttacker && (_currentTurn + 2) % 2 == 0)); }
    }

    public bool IsEnemyTurn {
        get { return !IsPlayerTurn; }
    }

    /// <summary>
    /// True when host status and the host-attacks flag agree. For example, a non-host player in a
    /// battle where the host defends is the attacker.
    /// </summary>
    public bool PlayerIsAttacker { get { return PlayerIsHost == _combatData.HostIsAttacker; } }

    public bool PlayerIsHost { get { return _combatData.HostID.ToString()==Managers.Authentication.UserID; } }

    /// <summary>
    /// Commander UIDs follow the role rather than the side: the attacker's commander is -1 and the
    /// defender's is -2, so these two swap with PlayerIsAttacker.
    /// </summary>
    private int PlayerUID { get { return PlayerIsAttacker ? -1 : -2; } }

    private int OpponentUID { get { return PlayerIsAttacker ? -2 : -1; } }

    /// <summary>
    /// Board of whichever side owns the current turn. Begin, Play and Action all read it, so they
    /// touch only the acting side's cards.
    /// </summary>
    private List<ServiceCombatCardMapData> CurrentPlayerBoard {
        get { return IsPlayerTurn ? PlayerBoard : OpponentBoard; }
    }

    /// <summary>
    /// Partner card chosen by the auto-combo search. While it is nonzero, OnCardSelected skips that
    /// search. It is cleared by an unselect event, a selection of UID 0, or a play.
    /// </summary>
    int AutoPlayCardUID;

    bool IsOptionsPopupOpen;
    bool IsPendingAutoPlay;
    int PendingAutoPlayCard1UID;
    int PendingAutoPlayCard2UID;

    /// <summary>
    /// True only when autopilot is off, it is the player's turn, the loop is in Play, and no card
    /// has been played in this phase yet.
    /// </summary>
    public bool IsWaitingForPlayer {
        get { return !Managers.Player.AutoPilotSetting && IsPlayerTurn && _currentPhase == TimingPhase.Play && !_cardPlayedInCurrentPhase; }
    }

    /// <summary>
    /// Registers result popups and Messenger listeners. Each listener's delegate signature must
    /// match the Messenger generic arguments, and OnDestroy removes the same set with the same
    /// types.
    /// </summary>
    void Awake()
    {
        // Cleared on entry so a skip requested in an earlier battle doesn't fast-forward this one.
        Managers.Player.SkipCombatActions = false;

        Managers.Popup.Add<VictoryPopup>(VictoryPopup.gameObject);
        Managers.Popup.Add<DefeatPopup>(DefeatPopup.gameObject);
        Managers.Popup.Add<LeaderInfoPopup>(LeaderInfoPopup.gameObject);

        // Combat begins from this message, not from Start, so the phase loop runs only after the
        // screen has finished loading.
        Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);

        Messenger<MonoBehaviour>.AddListener("VIEW_READY", onViewReady);
        Messenger<int>.AddListener("COMBAT_CARD_SELECTED", OnCardSelected);
        Messenger.AddListener("COMBAT_CARD_UNSELECTED", OnComboReset);
        Messenger<int>.AddListener("COMBAT_CARD_PICKED", OnCardPicked);
        Messenger<int, int>.AddListener("COMBAT_COMBO_SELECTED", OnComboSelected);
        Messenger<int, int, bool>.AddListener("COMBAT_CARD_PLAY", OnCardPlay);
        Messenger<TutorialAction>.AddListener("TUTORIAL_ACTION", OnTutorialAction);
        Messenger.AddListener("BACK_BUTTON_PRESSED", ShowSurrenderPopup);
        Messenger.AddListener("PLAYER_SETTING_UPDATED", OnBattleSpeedUpdated);
    }

    /// <summary>
    /// Mirrors Awake's registrations, resets both skip flags, and releases the two battle sprite
    /// sheets.
    /// </summary>
    void OnDestroy()
    {
        boardView.skipActions = false;
        Managers.Player.SkipCombatActions = false;

        Managers.Sprite.UnloadSpriteSheet("UI_Battle1");
        Managers.Sprite.UnloadSpriteSheet("Characters1");

        Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);

        Messenger<MonoBehaviour>.RemoveListener("VIEW_READY", onViewReady);
        Messenger<int>.RemoveListener("COMBAT_CARD_SELECTED", OnCardSelected);
        Messenger.RemoveListener("COMBAT_CARD_UNSELECTED", OnComboReset);
        Messenger<int>.RemoveListener("COMBAT_CARD_PICKED", OnCardPicked);
        Messenger<int, int>.RemoveListener("COMBAT_COMBO_SELECTED", OnComboSelected);
        Messenger<int, int, bool>.RemoveListener("COMBAT_CARD_PLAY", OnCardPlay);
        Messenger<TutorialAction>.RemoveListener("TUTORIAL_ACTION", OnTutorialAction);
        Messenger.RemoveListener("BACK_BUTTON_PRESSED", ShowSurrenderPopup);
        Messenger.RemoveListener("PLAYER_SETTING_UPDATED", OnBattleSpeedUpdated);
    }

    /// <summary>
    /// _combatData must be assigned before the commander lines below, because PlayerIsAttacker,
    /// PlayerUID and OpponentUID all read it.
    /// </summary>
    void Start()
    {
        boardView = board.GetComponent<BoardView>();
        _combatData = Managers.Combat.CombatData;

        int playerCommanderID = PlayerIsAttacker ? _combatData.AttackCommanderID : _combatData.DefendCommanderID;
        int playerCommanderLevel = PlayerIsAttacker ? _combatData.AttackCommanderLevel : _combatData.DefendCommanderLevel;
        int opponentCommanderID = PlayerIsAttacker ? _combatData.DefendCommanderID : _combatData.AttackCommanderID;
        int opponentCommanderLevel = PlayerIsAttacker ? _combatData.DefendCommanderLevel : _combatData.AttackCommanderLevel;

        Entities = new Dictionary<int, ServiceCombatCardMapData>();
        //                          (                UID, id,                   lvl, hp,                         name )
        PlayerEntity = new ServiceCombatCardMapData(PlayerUID, playerCommanderID, playerCommanderLevel, _combatData.PlayerMaxHealth, Managers.Player.PlayerName);
        OpponentEntity = new ServiceCombatCardMapData(OpponentUID, opponentCommanderID, opponentCommanderLevel, _combatData.EnemyMaxHealth, _combatData.EnemyName);

        PlayerHand = new List<ServiceCombatCardMapData>();
        PlayerBoard = new List<ServiceCombatCardMapData>();
        OpponentBoard = new List<ServiceCombatCardMapData>();

        Entities.Add(PlayerEntity.CardUID, PlayerEntity);
        Entities.Add(OpponentEntity.CardUID, OpponentEntity);
        // The UID 0 placeholder lets Entities[0] lookups succeed, for example when OnCardPlay
        // receives a zero UID for its second card.
        Entities.Add(0, new ServiceCombatCardMapData(0, 0, 0));

        Managers.Achievement.SetProgressCheckpointForAllAchievements();
        
        // The deck size shown is the player's own role deck: the attack deck when attacking, the
        // defend deck otherwise.
        int DeckCount = PlayerIsAttacker ? _combatData.AttackDeck.Count : _combatData.DefendDeck.Count;

        // A MissionID of 0 gives a null campaign. Otherwise the campaign is found through the
        // unlocked mission's CampaignID.
        Campaign MissionCampaign = _combatData.MissionID == 0 ? null : Managers.Mission.GetCampaign(Managers.Mission.UnlockedMissionData(_combatData.MissionID).CampaignID);

        boardView.initialize(PlayerEntity, OpponentEntity, DeckCount, _combatData.EnemySize, MissionCampaign,
            _combatData.TerrainBundleID, _combatData.TerrainImage, _combatData.BackgroundImage, _combatData.SkyImage);
        boardView.HandEnabled = false;

        // Process battleground effects
        ServiceCombatBattlegroundEffectData BGEffectOne = null;
        ServiceCombatBattlegroundEffectData BGEffectTwo = null;
        // At most two battleground effects are shown. A count other than 1 or 2 leaves both slots
        // null.
        if (_combatData.BattlegroundEffects.Count == 2) {
            BGEffectOne = _combatData.BattlegroundEffects[0];
            BGEffectTwo = _combatData.BattlegroundEffects[1];
        } else if (_combatData.BattlegroundEffects.Count == 1) {
            BGEffectOne = _combatData.BattlegroundEffects[0];
        }

        boardView.updateBGEffects(BGEffectOne, BGEffectTwo);

        // Skipping is offered only under autopilot; manual players start with the skip button
        // disabled.
        if (!Managers.Player.AutoPilotSetting)
        {
            boardView.DisableSkipButton(true);
        }

        // The terrain bundle loads in the background. Nothing in the phase loop waits for this
        // coroutine.
        if (_combatData.TerrainBundleID > 0)
        {
            StartCoroutine(PreloadBundle(_combatData.TerrainBundleID));
        }

    }

    /// <summary>
    /// Turns off achievement auto-display before the battle starts, then starts combat.
    /// </summary>
    void OnScreenLoaded()
    {
        Managers.Achievement.AutoShowCompleted = false;
        StartCoroutine(StartRoutine());
    }

    /// <summary>
    /// StartCombat turns touch back on straight away, so touch ends up enabled. SCENE_READY goes
    /// out after the phase loop coroutine has been started.
    /// </summary>
    IEnumerator StartRoutine() {
        touchEnabled = false;
        StartCombat();
        Messenger.Broadcast("SCENE_READY");
        yield break;
    }

    void Update()
    {

    }

    /// <summary>
    /// Ignores readiness from any view other than the board view, and also ignores it when nothing
    /// is waiting.
    /// </summary>
    void onViewReady(MonoBehaviour view)
    {
        if (view != boardView || !_isWaitingForView) return;
        _isWaitingForView = false;

        StartPhaseLoop();
    }

    /// <summary>
    /// Maps tutorial commands onto view calls or loop pause and resume. Names not listed here are
    /// ignored.
    /// </summary>
    void OnTutorialAction(TutorialAction action)
    {
        switch (action.Name) {
            case "showHand":
                boardView.ExpandHand();
                break;
            case "selectCard":
                StartCoroutine(OnTutorialSelectCard(action));
                break;
            case "playSelectedCard":
                boardView.PlayCard();
                break;
            case "pauseCombat":
                PausePhaseLoop();
                break;
            case "resumeCombat":
                StartPhaseLoop();
                break;
            case "showCardInfo":
                boardView.ShowCardInfoForSkillsTutorial();
                break;
            case "hideCardInfo":
                boardView.HideCardInfoForSkillsTutorial();
                break;
        }
    }

    /// <summary>
    /// The "uid" argument goes through int.Parse, so a non-numeric value throws FormatException.
    /// </summary>
    IEnumerator OnTutorialSelectCard(TutorialAction action) {
        yield return StartCoroutine(boardView.SelectCard(int.Parse(action.Args["uid"]), 0));
    }

    /// <summary>
    /// Starts at Init with the turn counter on the first recorded turn; the first Begin phase then
    /// advances it by one.
    /// </summary>
    void StartCombat() {
        _currentPhase = TCombatPhase.Init;
        _currentTurn = _combatData.Turns[0].Turn;

        touchEnabled = true;

        StartCoroutine(RunPhaseLoop());
    }

    /// <summary>
    /// Shared callback for PlayCard, SkipPlayCard and ForfeitBattle. Each of them delivers fresh
    /// battle data.
    /// </summary>
    private void OnPlayCardResponse(PlayCardResponse response) {
        OnUpdateCombat(response.BattleData);
    }

    /// <summary>
    /// Swapping the data and unpausing lets the paused Play phase run again. If the new last turn
    /// is later than _currentTurn, the live-turn branch no longer matches and phases move on into
    /// the new turns.
    /// </summary>
    private void OnUpdateCombat(ServiceCombatData combatData) {
        _combatData = combatData;
        _paused = false;
    }

    private void OnComboReset() {
        AutoPlayCardUID = 0;
    }

    /// <summary>
    /// Sorts every other card in hand by its combo with the selected card. An owned combo enables
    /// the card, a combo not in inventory gets one banner, and no combo gets the other. UID 0 only
    /// clears the auto-combo partner.
    /// </summary>
    private void OnCardSelected(int cardUID) {

        if (cardUID == 0) {
            AutoPlayCardUID = 0;
        } else {

            ServiceCombatCardMapData SelectedCard = Entities[cardUID];
            List<int> CanPlayList = new List<int>();
            List<int> CantPlayList = new List<int>();
            List<int> CantPlayWithoutComboList = new List<int>();

            foreach (ServiceCombatCardMapData card in PlayerHand) {
                if (SelectedCard.CardUID == card.CardUID) continue;
                Combo CurrentCombo = Managers.Combo.GetComboResult(SelectedCard.CardID, card.CardID);
                if (CurrentCombo != null) {
                    if (Managers.Combo.IsComboInInventory(CurrentCombo)) CanPlayList.Add(card.CardUID);
                    else CantPlayList.Add(card.CardUID);
                } else {
                    CantPlayWithoutComboList.Add(card.CardUID);
                }
            }

            boardView.DisplayComboResult(null);
            boardView.EnableCardsInHand(CanPlayList);
            boardView.ShowComboStatusBannerForCardsInHand(CantPlayList, CantPlayWithoutComboList);

            // Auto-combo picks the partner from the available combo with the highest Power that
            // includes this card. The search starts at 0, so a combo needs positive Power to be
            // chosen, and ties keep the first found. Example: powers 3 with card 12 and 5 with
            // card 9 select card 9.
            if (AutoPlayCardUID == 0 && Managers.Player.AutoComboSetting) {
                int strongestCombo = 0;
                int strongestUID = 0;
                foreach (ServiceComboCardData combo in _combatData.AvailableCombos) {
                    if (combo.ComboCard1UID == cardUID || combo.ComboCard2UID == cardUID) {
                        if (combo.Stats.Power > strongestCombo) {
                            strongestCombo = combo.Stats.Power;
                            strongestUID = combo.ComboCard1UID == cardUID ? combo.ComboCard2UID : combo.ComboCard1UID;
                        }
                    }
                }

                // Because AutoPlayCardUID is now nonzero, any further selection event skips the
                // search until the value is cleared.
                if (strongestUID > 0) {
                    AutoPlayCardUID = strongestUID;
                    StartCoroutine(boardView.SelectCard(strongestUID, 0));
                }
            }
        }
    }

    /// <summary>
    /// Same classification as OnCardSelected, but the picked card itself is added to the playable
    /// list. There is no auto-combo search and no reset of the shown combo result.
    /// </summary>
    private void OnCardPicked(int cardUID) {
        ServiceCombatCardMapData SelectedCard = Entities[cardUID];
        List<int> CanPlayList = new List<int>();
        List<int> CantPlayList = new List<int>();
        List<int> CantPlayWithoutComboList = new List<int>();

        CanPlayList.Add(SelectedCard.CardUID);
        foreach (ServiceCombatCardMapData card in PlayerHand) {
            if (SelectedCard.CardUID == card.CardUID) continue;
            Combo CurrentCombo = Managers.Combo.GetComboResult(SelectedCard.CardID, card.CardID);
            if (CurrentCombo != null) {
                if (Managers.Combo.IsComboInInventory(CurrentCombo)) CanPlayList.Add(card.CardUID);
                else CantPlayList.Add(card.CardUID);
            } else {
                CantPlayWithoutComboList.Add(card.CardUID);
            }
        }

        boardView.EnableCardsInHand(CanPlayList);
        boardView.ShowComboStatusBannerForCardsInHand(CantPlayList, CantPlayWithoutComboList);
    }

    private void OnComboSelected(int cardUID, int cardUID2) {
        ServiceCardData ResultCardData = null;
        ResultCardData = Managers.Combat.GetComboResult(cardUID, cardUID2);
        boardView.DisplayComboResult(ResultCardData);
    }

    /// <summary>
    /// Locks the hand and marks the phase as played before anything else, so the paused Play phase
    /// won't offer input again. The shown card is the combo result when both UIDs are nonzero;
    /// otherwise it is the nonzero card's entity, or the placeholder when both are 0. The animation
    /// and the server request start together, and the response unpauses the loop.
    /// </summary>
    private void OnCardPlay(int cardUID, int cardUID2, bool autoplay) {

        AutoPlayCardUID = 0;

        boardView.HandEnabled = false;
        _cardPlayedInCurrentPhase = true;
        
        ServiceCardData CardData;
        if (cardUID != 0 && cardUID2 != 0) {
            CardData = Managers.Combat.GetComboResult(cardUID, cardUID2);
        } else {
            CardData = cardUID != 0 ? Entities[cardUID] : Entities[cardUID2];
        }

        StartCoroutine(boardView.PlayComboResultCard(CardData, cardUID, cardUID2, false));
        Managers.Combat.PlayCard(cardUID, cardUID2, OnPlayCardResponse);
    }

    /// <summary>
    /// On a win it raises the "review_wins" count; on a loss it resets the count to 0. A mission
    /// outro is passed on only when it is unseen and the mission has outro speech; otherwise the
    /// outro is marked seen. Leaderboards and achievements are recorded before navigating.
    /// </summary>
    void OnOutcomeConfirmed(TScreen nextScreen, Dictionary<string, string> screenParams = null) {

        touchEnabled = false;

        if (_combatData.IsWinner) {
            int wins = PlayerPrefs.GetInt("review_wins");
            PlayerPrefs.SetInt("review_wins", ++wins);

            if (_combatData.MissionExists) {

                if (Managers.Mission.IsUnseenMissionOutro(_combatData.MissionID))
                {
                    Mission m = Managers.Mission.GetMission(_combatData.MissionID);
                    if (m != null && m.OutroSpeech != null)
                    {
                        // screenParams may already hold the POPUP_PROMPT entry from
                        // DoPhaseOutcome, so it is created only when null.
                        if (screenParams == null) screenParams = new Dictionary<string, string>();
                        screenParams.Add("PARAM_OUTRO", _combatData.MissionID.ToString());
                    }
                    else
                    {
                        Managers.Mission.MarkSeenMissionOutro(_combatData.MissionID);
                    }
                }

                Managers.Achievement.recordChapterComplete(Managers.Mission.CompleteCampaignCount);
                Managers.Achievement.recordPveLeaderboard(Managers.Player.UserData.PvEWins);

            } else if (_combatData.IsArenaBattle) {
                Managers.Achievement.recordPvPRank(Managers.Player.ArenaLevel);
				Managers.Achievement.recordPvpLeaderboard(Managers.Player.ArenaWins);
            }
        } else {
            PlayerPrefs.SetInt("review_wins", 0);
        }

        NavigateTo(nextScreen, screenParams);

    }

    void NavigateTo(TScreen nextScreen, Dictionary<string, string> screenParams = null, bool force = false) {
        Managers.Screen.NavigateTo(nextScreen, screenParams, force, false);
    }

    /// <summary>
    /// Plays the server's first two autoplay UIDs. A 0 in either slot plays the other card alone,
    /// because of how OnCardPlay treats zeros.
    /// </summary>
    void AutoPlay() {
        OnCardPlay(_combatData.AutoplayCardIds[0], _combatData.AutoplayCardIds[1], true);
    }

    /// <summary>
    /// Runs one phase step per iteration. Phases that neither advance nor exit, such as a paused
    /// Play or the one-action-per-call Action phase, are simply run again. When blocked it yields a
    /// single frame, and it ends only once the phase is Exit.
    /// </summary>
    IEnumerator RunPhaseLoop() {
        _paused = false;
        _isWaitingForView = false;
        while (true) {
            if (_currentPhase == TimingPhase.Exit) {
                yield break;
            }

            if (!Managers.Popup.popupIsOpen && !_paused && boardView.isReady) {
                yield return StartCoroutine(DoCurrentPhase());
            } else {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Loads the bundle only if it has a positive ID and isn't already loaded, then waits for the
    /// asset manager to finish.
    /// </summary>
    IEnumerator PreloadBundle(int BundleID) {
        if (BundleID > 0 && !Managers.Assets.isBundleLoaded(BundleID)) {
            Debug.Log("Preloading Bundle " + BundleID);
            Managers.Assets.loadBundle(BundleID);
            yield return StartCoroutine(Managers.Assets.WaitForLoading(true));
        }
    }

    /// <summary>
    /// Only clears the pause flag; RunPhaseLoop is already running and picks up the change on its
    /// next iteration.
    /// </summary>
    private void StartPhaseLoop()
    {
        _paused = false;
    }

    void PausePhaseLoop() {
        _paused = true;
    }

    /// <summary>
    /// End returns to Begin, which moves to the next turn, while Outcome leads to Exit. Every call
    /// resets the action index and the played flag, so the new phase starts fresh.
    /// </summary>
    void NextPhase() {
        switch (_currentPhase) {
        case TimingPhase.Init:
            _currentPhase = TimingPhase.Begin;
            break;
        case TimingPhase.Begin:
            _currentPhase = TimingPhase.Draw;
            break;
        case TimingPhase.Draw:
            _currentPhase = TimingPhase.Prompt;
            break;
        case TimingPhase.Prompt:
            _currentPhase = TimingPhase.Play;
            break;
        case TimingPhase.Play:
            _currentPhase = TimingPhase.Action;
            break;
        case TimingPhase.Action:
            _currentPhase = TimingPhase.End;
            break;
        case TimingPhase.End:
            _currentPhase = TimingPhase.Begin;
            break;
        case TimingPhase.Outcome:
            _currentPhase = TimingPhase.Exit;
            break;
        case TimingPhase.Exit:
            break;
        }
        _currentPhaseIndex = 0;
        _cardPlayedInCurrentPhase = false;
    }

    /// <summary>
    /// A surrender overrides whatever phase is current, so the next step goes straight to the
    /// outcome. Exit has no case, so it does nothing here.
    /// </summary>
    public IEnumerator DoCurrentPhase() {
        
        if (surrendered) {
            _currentPhase = TimingPhase.Outcome;
        }

        switch (_currentPhase) {
            case TimingPhase.Init:
                yield return StartCoroutine(DoPhaseInit());
                break;
            case TimingPhase.Begin:
                yield return StartCoroutine(DoPhaseBegin());
                break;
            case TimingPhase.Prompt:
                yield return StartCoroutine(DoPhasePrompt());
                break;
            case TimingPhase.Draw:
                yield return StartCoroutine(DoPhaseDraw());
                break;
            case TimingPhase.Play:
                yield return StartCoroutine(DoPhasePlay());
                break;
            case TimingPhase.Action:
                yield return StartCoroutine(DoPhaseAction());
                break;
            case TimingPhase.End:
                yield return StartCoroutine(DoPhaseEnd());
                break;
            case TimingPhase.Outcome:
                yield return StartCoroutine(DoPhaseOutcome());
                break;
        }
        yield break;
    }

    /// <summary>
    /// If the mission-start tutorial fires, the loop pauses and the phase stays Init, so resuming
    /// runs this step again and checks the tutorial event again. Otherwise it waits 0.5 s unless
    /// arriving from the map, drops the board in, and advances.
    /// </summary>
    IEnumerator DoPhaseInit() {

        bool tutorialTriggered = Managers.Tutorial.EventTriggered("missionStarted", Managers.Mission.LastMissionID.ToString());
        if (tutorialTriggered) {
            PausePhaseLoop();
            yield return null;
        } else {
            if (Managers.Screen.PreviousScreen != TScreen.Map) {
                yield return new WaitForSeconds(0.5f);
            }

            yield return StartCoroutine(boardView.BoardDrop());
            NextPhase();
        }
    }

    /// <summary>
    /// Advances the turn first, so CurrentTurn below already refers to the new turn.
    /// </summary>
    IEnumerator DoPhaseBegin() {
        _currentTurn++;
        yield return StartCoroutine(Preload());

        if (CurrentTurn.HasBeginData) {
            boardView.UpdateCardStatus(CurrentTurn.BeginData, 0);
        }
        
        // activate cards that finished waiting from previous turn
        List<int> activateCards = new List<int>();
        // Only the acting side's cards count down. A card played with slow 0 gets wait 1 and
        // becomes active at its side's next Begin; slow 1 gives wait 2, so it activates two of its
        // side's Begins later. Every board card needs a "wait" status, which DoPhasePlay sets.
        foreach (ServiceCombatCardMapData entity in CurrentPlayerBoard) {
            if (entity.Status["wait"].StatusValue > 0) {
                entity.Status["wait"].StatusValue--;
                if (entity.Status["wait"].StatusValue == 0) {
                    activateCards.Add(entity.CardUID);
                }
            }
        }
        
        if (activateCards.Count > 0) {
            boardView.activateCards(activateCards);
        }

        NextPhase();
    }

    /// <summary>
    /// Only the player's draws are tracked. Each drawn card enters Entities and the hand, then is
    /// dealt. An opponent turn advances without drawing anything.
    /// </summary>
    IEnumerator DoPhaseDraw() {
        string msg = "Draw: ";
        foreach (ServiceCombatDrawData draw in CurrentTurn.Draws) {
            msg += draw.CardUID + ", ";
        }
        // A manual player turn cancels any skip in progress, so the player watches their own turn
        // again.
        if (IsPlayerTurn && !Managers.Player.AutoPilotSetting) {
            boardView.skipActions = false;
            Managers.Player.SkipCombatActions = false;
        }
        if (CurrentTurn.HasDraws && IsPlayerTurn) {
            List<ServiceCombatCardMapData> cards = new List<ServiceCombatCardMapData>();
            foreach (ServiceCombatDrawData draw in CurrentTurn.Draws) {
                ServiceCombatCardMapData card = Managers.Combat.GetCombatCardData(draw.CardUID);
                Entities.Add(card.CardUID, card);
                PlayerHand.Add(card);
                cards.Add(card);
            }
            yield return StartCoroutine(boardView.DealCards(cards));
            NextPhase();
        } else if (IsPlayerTurn) { // card stack bounce
            yield return StartCoroutine(boardView.ShiftCardsInHand(-1));
            yield return new WaitForSeconds(1);
            NextPhase();
        } else {
            NextPhase();
        }
    }

    IEnumerator DoPhasePrompt() {
        // A turn with no draws, plays or actions skips its prompt, unless it is the last recorded
        // turn.
        if (CurrentTurn.HasDraws ||
           CurrentTurn.HasPlays ||
           CurrentTurn.HasActions ||
           _currentTurn == LastTurn.Turn) // always show prompt for last turn to direct player to continue button
        {
            if (IsPlayerTurn) {
                yield return StartCoroutine(boardView.ShowPlayerTurnPrompt());

                // Records when the player's prompt appeared and resets the touch flag for that
                // prompt.
                playerPromptTime = Time.time;
                playerTouchedAfterPrompt = false;
            } else {
                yield return StartCoroutine(boardView.ShowOpponentTurnPrompt());
            }
            NextPhase();
        } else {
            NextPhase();
        }
    }

    float playerPromptTime;
    bool playerTouchedAfterPrompt;

    /// <summary>
    /// There are three cases. Recorded plays are replayed one by one; on the player's live turn
    /// with no outcome, the loop pauses for input; any other case advances.
    /// </summary>
    IEnumerator DoPhasePlay() {

        string msg = "Play ";
        foreach (ServiceCombatPlayData play in CurrentTurn.Plays) {
            msg += "UID=" + play.CardUID + " Pos=" + play.FieldOrder + ", ";
        }
        
        if (CurrentTurn.HasPlays) {
            foreach (ServiceCombatPlayData play in CurrentTurn.Plays) {
                ServiceCombatCardMapData card = Managers.Combat.GetCombatCardData(play.CardUID);
                // A player card already exists from its draw, so the existing entity is reused to
                // keep its state. Opponent cards first enter Entities here.
                if (!Entities.ContainsKey(card.CardUID)) {
                    Entities.Add(card.CardUID, card);
                } else {
                    card = Entities[card.CardUID];
                }

                CurrentPlayerBoard.Add(card);
                int Slow = Managers.Card.getCardSkillValue(card, "slow");
                // Wait is slow + 1, so even a card with no slow skill waits until its side's next
                // Begin before acting.
                card.Status["wait"] = new ServiceCombatStatusData(card.CardUID, "wait", Slow + 1);
                yield return StartCoroutine(boardView.ShowCardPlay(card, IsEnemyTurn, play.FieldOrder));
            }
            NextPhase();
        } else if (IsPlayerTurn && !_combatData.HasOutcome && _currentTurn == LastTurn.Turn) // always pause if last turn
          {
            _paused = true;
            if (_cardPlayedInCurrentPhase) yield break;
            
            // Under autopilot, a pending skip asks the server to skip the play; otherwise the
            // server's autoplay pair is played. Manual play opens the hand and, during a tutorial,
            // fires the player-turn event after 0.2 s.
            if(Managers.Player.AutoPilotSetting) {
                if (boardView.skipActions) {
                    Managers.Combat.SkipPlayCard(OnPlayCardResponse);
                } else { 
                    boardView.HandEnabled = false;
                    AutoPlay();
                }
            } else {
                boardView.HandEnabled = true;
                boardView.ExpandHand();

                if (Managers.Tutorial.IsActive)
                {
                    yield return new WaitForSeconds(0.2f);
                    Managers.Tutorial.EventTriggered("playerTurn", null);
                }
            }
        } else {
            NextPhase();
        }
    }

    /// <summary>
    /// Handles one action per call, so RunPhaseLoop yields between actions. Extra actions are
    /// injected only when the index is 0, before the first action is read.
    /// </summary>
    IEnumerator DoPhaseAction() {
        if (_currentPhaseIndex == 0) {
            InjectActions();
        }

        if (_currentPhaseIndex < CurrentTurn.Actions.Count) {
            ServiceCombatActionData action = CurrentTurn.Actions[_currentPhaseIndex];
            ServiceCombatActionData previousAction = _currentPhaseIndex == 0 ? null : CurrentTurn.Actions[_currentPhaseIndex - 1];
            
            ServiceCombatCardMapData card = Entities[action.CardUID];

            // Slow and fast actions are replayed only when their card is on the acting side's
            // board. All other skills are always replayed.
            if ((action.SkillID != "slow" && action.SkillID != "fast") || CurrentPlayerBoard.Contains(card)) {
                // true combo counter
                if (action.SkillID == "0" && action.CardUID > 0 && !CurrentPlayerBoard.Contains(card)) {
                    action.SkillID = "counter";
                }

                // assumes one trampler per enemy turn
                ServiceCombatCardMapData TrampleEntity = Entities[IsEnemyTurn ? PlayerUID : OpponentUID];

                foreach (int TargetUID in action.Targets) {
                    ServiceCombatCardMapData entity = Entities[TargetUID];

                    // process skill action
                    switch (action.SkillID) {
                        case "fast":
                            // Fast clears the target's wait at once and activates it, without
                            // waiting for a Begin phase.
                            entity.Status["wait"].StatusValue = 0;
                            boardView.activateCards(new List<int> { TargetUID });
                            break;
                    }
                }
                yield return StartCoroutine(boardView.CardAction(action, previousAction));
            }

            _currentPhaseIndex++;
        } else {
            NextPhase();
        }
    }

    /// <summary>
    /// Removed cards come off whichever board holds them, checking the opponent's board first. The
    /// view is asked to remove each UID in any case.
    /// </summary>
    IEnumerator DoPhaseEnd()
    {
        ServiceCombatCardMapData entity;
        foreach (int TargetUID in CurrentTurn.AttackRemovals)
        {
            entity = Entities[TargetUID];
            if (OpponentBoard.Contains(entity)) OpponentBoard.Remove(entity);
            else if (PlayerBoard.Contains(entity)) PlayerBoard.Remove(entity);
            boardView.RemoveCard(TargetUID);
        }

        foreach (int TargetUID in CurrentTurn.DefendRemovals)
        {
            entity = Entities[TargetUID];
            if (OpponentBoard.Contains(entity)) OpponentBoard.Remove(entity);
            else if (PlayerBoard.Contains(entity)) PlayerBoard.Remove(entity);
            boardView.RemoveCard(TargetUID);
        }
        
        // When skipping, an outcome is shown at the end of the turn being replayed, so any
        // remaining recorded turns are not replayed. The hero death is awaited, but the victory
        // animation runs alongside. The phase is set to Outcome directly, without NextPhase.
        if (_currentTurn == LastTurn.Turn || boardView.skipActions)
        {
            if (_combatData.HasOutcome)
            {
                yield return StartCoroutine(boardView.HeroDeath(_combatData.IsWinner ? OpponentUID : PlayerUID));

                StartCoroutine(boardView.HeroVictory(_combatData.IsWinner ? PlayerUID : OpponentUID));
                _currentPhase = TCombatPhase.Outcome;
                yield break;
            }
        }

        // End-of-turn status data is applied before the board is rearranged, then NextPhase starts
        // the next turn's Begin.
        if (CurrentTurn.HasEndData) {
            boardView.UpdateCardStatus(CurrentTurn.EndData, 0);
        }

        yield return StartCoroutine(boardView.ArrangeBoard(Managers.Player.ConfigData.CombatAutoShift));

        // show outcome or next turn
        NextPhase();
    }

    /// <summary>
    /// Uses the first reward entry, or an empty reward set when there is none.
    /// </summary>
    IEnumerator DoPhaseOutcome() {

        ServiceRewardData rewards = _combatData.HasRewards ? _combatData.Rewards[0] : new ServiceRewardData();

        Managers.Audio.PlayDefaultMusic();
        yield return StartCoroutine(boardView.EndGame(_combatData.IsWinner));


        // The tutorial or a tutorial mission sends the player to CarpTutorial, otherwise the map.
        // An event mission or an arena battle then overrides that choice.
        TScreen nextScreen = Managers.Tutorial.IsActive || Managers.Mission.TutorialMissionsActive ? TScreen.CarpTutorial : TScreen.Map;

        if (Managers.Mission.TutorialMissionsActive && _combatData.IsWinner && _combatData.MissionID == Managers.Mission.CurrentTutorialMissionID) {
            Managers.Mission.CompleteCurrentTutorialMission();
        }
        if (Managers.Events.IsEventMission(_combatData.MissionID)) {
            nextScreen = TScreen.EventMap;
        } else if (_combatData.IsArenaBattle) {
            nextScreen = TScreen.PvP;
        }

        Dictionary<string, string> screenParams = null;
        // The suggestion key travels as POPUP_PROMPT in the navigation parameters; a null
        // suggestion sends no parameters.
        string suggestion = PostBattleSuggestion(_combatData.IsWinner, rewards, _combatData.IsPVP, Managers.Events.IsEventMission(_combatData.MissionID), surrendered); 

        if (suggestion != null) {
            screenParams = new Dictionary<string, string>();
            screenParams.Add("POPUP_PROMPT", suggestion);
        }

        if (_combatData.IsWinner) {
            Managers.Tutorial.EventTriggered("combatComplete", _combatData.MissionID.ToString());

            VictoryPopup.Init(rewards).Show();
            // A commander unlocked during battle gets its own popup only when it has a PvP level
            // requirement. It falls back to level 1 when the deck has no such commander. The ID is
            // cleared afterwards, so the popup shows once.
            if (Managers.Deck.UnlockedCommanderID != 0) {
                ServiceCommanderUnlockData unlockData = Managers.Card.GetCommanderUnlockData(Managers.Deck.UnlockedCommanderID);
                if (unlockData.PVPLevelReq > 0)
                {
                    Card card = Managers.Card.GetCardByID(Managers.Deck.UnlockedCommanderID);
                    ServiceDeckCommanderData deckCommander = Managers.Deck.GetCommander(card.ID);
                    LeaderUnlockPopup luPopup = Managers.Popup.Load<LeaderUnlockPopup>(null).Init(card, deckCommander ? deckCommander.Level : 1);
                    luPopup.ShowOrQueue();
                }
                Managers.Deck.UnlockedCommanderID = 0;
            }

            // Navigation waits for the reward popup to close, by way of OnOutcomeConfirmed.
            RewardPopup popup = Managers.Popup.Load<RewardPopup>(null).Init(rewards, null, true, null, "Battle Rewards", false);
            popup.setOnHide(x => { OnOutcomeConfirmed(nextScreen, screenParams); });
            popup.ShowOrQueue();

        } else {
            // On a loss with soft currency, the reward popup's close navigates. Otherwise the
            // defeat popup's own close does.
            DefeatPopup.Init(rewards, rewards.SoftCurrency > 0);
            

            if (rewards.SoftCurrency > 0) {
                RewardPopup popup = Managers.Popup.Load<RewardPopup>(null).Init(rewards, null, true, null, "Battle Rewards", false);
                popup.setOnHide(x => { OnOutcomeConfirmed(nextScreen, screenParams); });
                DefeatPopup.Show();
                popup.ShowOrQueue();
            } else {
                DefeatPopup.setOnHide(x => { OnOutcomeConfirmed(nextScreen, screenParams); });
                DefeatPopup.Show();
            }
        }

        // Moves Outcome to Exit, so RunPhaseLoop ends while the popups stay open.
        NextPhase();
    }

    #region leader menu

    /// <summary>
    /// An item named "PlayerPortrait" shows the player's leader; any other name shows the
    /// opponent's. The matching portrait is hidden while the popup is shown and restored on hide.
    /// The defense card shows only when MissionID is 0.
    /// </summary>
    public void ShowLeaderInfoPopup(tk2dUIItem item) {
        ServiceCombatCardMapData cardToShow = item.name == "PlayerPortrait" ? PlayerEntity : OpponentEntity;
        LeaderIsland sourceIsland = item.name == "PlayerPortrait" ? boardView.PlayerIslandGuide : boardView.OpponentIslandGuide;
        GameObject leaderPortrait = item.name == "PlayerPortrait" ? boardView.PlayerPortrait : boardView.OpponentPortrait;
        LeaderInfoPopup.DontDestroyOnHide = true;
        LeaderInfoPopup.ShowLevel = false;
        LeaderInfoPopup.ShowDefenseCard = _combatData.MissionID == 0;
        LeaderInfoPopup.ShowSourceIslandOnClose = false;
        LeaderInfoPopup.setOnShow(a => { leaderPortrait.SetActive(false); });
        LeaderInfoPopup.setOnHide(a => { leaderPortrait.SetActive(true); });

        LeaderInfoPopup.Init(new ServiceCardData(Managers.Card.GetCardByID(cardToShow.CardID), cardToShow.Level), sourceIsland).Show();
    }
    #endregion
  
    /// <summary>
    /// Closing the popup disables the hand and unpauses. On the live turn the Play phase then runs
    /// again, pauses, and re-opens the hand if no card was played.
    /// </summary>
    public void ShowOptionsPopup() {
        OptionsPopup optionsPopup = Managers.Popup.Load<OptionsPopup>(OptionsPopupPrefab);
        optionsPopup.Init(true);
        optionsPopup.setOnHide(x => {
            boardView.HandEnabled = false;
            _paused = false;
        });
        optionsPopup.Show();
    }

    /// <summary>
    /// Does nothing while surrender is disabled. On confirmation it disables touch, pauses and
    /// sends the forfeit. The callback sets surrendered before applying the response, so the
    /// resumed loop jumps straight to Outcome.
    /// </summary>
    public void ShowSurrenderPopup() {

        if (boardView.SurrenderDisabled) {
            return;
        }

        CallToActionPopup ctaPopup = Managers.Popup.Load<CallToActionPopup>(CallToActionPopupPrefab);
        ctaPopup.Init("Are You Sure?", "You will forfeit your energy and rewards.", "Surrender", null, null, true);
        ctaPopup.setOnAction(x => {
            touchEnabled = false;
            _paused = true;
            x.Hide();
            Managers.Combat.ForfeitBattle( (response) =>
            {
                surrendered = true;
                OnPlayCardResponse(response);
            });
        });
        ctaPopup.Show();
    }

    /// <summary>
    /// During tutorial missions only switching on is blocked; the button is set back to off.
    /// Unpausing lets a paused live Play phase run again under the new mode. The skip button stays
    /// disabled while the hand is open.
    /// </summary>
    public void toggleAutoPilot(tk2dUIToggleButton btn)
    {
        if (Managers.Mission.TutorialMissionsActive && btn.IsOn) {
            Managers.Popup.Message("Keep playing Adventure mode to unlock this feature!", null, null, 4f);
            btn.IsOn = false;
            return;
        }

        Managers.Player.AutoPilotSetting = !Managers.Player.AutoPilotSetting;
        btn.IsOn = Managers.Player.AutoPilotSetting;
        _paused = false;
        boardView.DisableSkipButton(boardView.HandEnabled);
    }

    /// <summary>
    /// Doubles the speed and wraps past 4, so it cycles 1, 2, 4, 1; for example 4 × 2 = 8 &gt; 4
    /// gives 1. The speed button stays disabled until PLAYER_SETTING_UPDATED arrives.
    /// </summary>
    public void toggleBattleSpeed() {
        if (Managers.Mission.TutorialMissionsActive) {
            Managers.Popup.Message("Keep playing Adventure mode to unlock this feature!", null, null, 4f);
            return;
        }
        int SpeedSetting = Managers.Player.CombatSpeedSetting * 2;
        if (SpeedSetting > 4) SpeedSetting = 1;
        boardView.updateBattleSpeedButton(SpeedSetting);
        boardView.DisableSpeedButton(true);
        Managers.Player.CombatSpeedSetting = SpeedSetting;
    }

    void OnBattleSpeedUpdated() {
        boardView.DisableSpeedButton(false);
    }

    /// <summary>
    /// Requires the skip button to be enabled and no tutorial mission. Both skip flags stay set
    /// until the Draw phase of a manual player turn clears them.
    /// </summary>
    public void skipTurn()
    {
        if (!boardView.SkipButton.enabled)
        {
            return;
        }

        if (Managers.Mission.TutorialMissionsActive)
        {
            Managers.Popup.Message("Keep playing Adventure mode to unlock this feature!", null, null, 4f);
            return;
        }

        boardView.skipActions = true;
        Managers.Player.SkipCombatActions = true;
        boardView.DisableSkipButton(true);
    }

    /// <summary>
    /// Maps the icon name to an effect index. Any other name shows a message with an empty
    /// description.
    /// </summary>
    public void touchBattlegroundEffect(tk2dUIItem effect) {
        string Description=string.Empty;
        switch (effect.name) {
            case "Icon1":
                Description = _combatData.BattlegroundEffects[0].Description;
                break;
            case "Icon2":
                Description = _combatData.BattlegroundEffects[1].Description;
                break;
        }
        Managers.Popup.Message(Description, null, null, 4f);
    }

    // a lot of complex logic that is responsible for describing the target of the post-combat navigation button and a short
    // description of the destination
    private string PostBattleSuggestion(bool isWin, ServiceRewardData rewards, bool isPVP, bool isLTE, bool isSurrender)
    {
        // Picks one prompt key, checking conditions in order, and each key is offered once per
        // session. A surrender defeat matches no branch, so it returns null. A non-PvP win that
        // meets no condition also returns null.
        int level = Managers.Player.Level;
        if (level < 20)
        {
            if(isWin && !isPVP)
            {
                // After a non-PvP win, the arena is suggested first when energy is out but stamina
                // remains. Then come the shop if the player can afford its cheapest item, upgrades
                // when cards were rewarded, and combo research.
                if (Managers.Player.Energy == 0 && Managers.Player.Stamina > 0 && !Managers.Player.SessionEventExists("ARENA_PROMPT")) {
                    return ("ARENA_PROMPT");
                } else if (Managers.Player.SoftCurrency >= Managers.Store.MinimumItemCost() && !Managers.Player.SessionEventExists("SHOP_PROMPT")) {
                    return ("SHOP_PROMPT");
                } else if (rewards.Cards.Count > 0 && !Managers.Player.SessionEventExists("UPGRADE_PROMPT")) { //view cards in inventory) //Upgrade Your Team
                    return ("UPGRADE_PROMPT");
                } else if (Managers.Combo.ResearchSlotsAvailable() > 0 && Managers.Combo.IsResearchAvailable() && !Managers.Player.SessionEventExists("RESEARCH_PROMPT")) { //view combo combiners
                    return ("RESEARCH_PROMPT");
                }
            }
            if (!isWin && !isPVP && !isSurrender)
            {
                if (Managers.Player.SoftCurrency >= Managers.Store.MinimumItemCost() && !Managers.Player.SessionEventExists("SHOP_PROMPT")) {
                    return ("SHOP_PROMPT");
                } else if (Managers.Combo.ResearchSlotsAvailable() > 0 && Managers.Combo.IsResearchAvailable() && !Managers.Player.SessionEventExists("RESEARCH_PROMPT")) { //view combo combiners
                    return ("RESEARCH_PROMPT");
                } else if (Managers.Player.Energy == 0 && Managers.Player.Stamina > 0 && !Managers.Player.SessionEventExists("ARENA_PROMPT")) {
                    return ("ARENA_PROMPT");
                } else if (!Managers.Player.SessionEventExists("EDIT_DECK_PROMPT")) {
                    return ("EDIT_DECK_PROMPT");
                }
            }
            if (isWin && isPVP)
            { //fight more matches
                // A PvP win suggests another match whenever stamina remains, with no
                // once-per-session check.
                if( Managers.Player.Stamina > 0)
                {
                    return ("PVP_FIGHT_PROMPT");
                }
            }
            if (!isWin && isPVP && !isSurrender)
            { //fight more matches
                if (Managers.Player.SoftCurrency >= Managers.Store.MinimumItemCost() && !Managers.Player.SessionEventExists("SHOP_PROMPT")) {
                    return ("SHOP_PROMPT");
                } else if (Managers.Combo.ResearchSlotsAvailable() > 0 && Managers.Combo.IsResearchAvailable() && !Managers.Player.SessionEventExists("RESEARCH_PROMPT")) { //view combo combiners
                    return ("RESEARCH_PROMPT");
                } else if (!Managers.Player.SessionEventExists("EDIT_DECK_PROMPT")) {
                    return ("EDIT_DECK_PROMPT");
                } else if (Managers.Player.Stamina > 0){
                    return ("PVP_FIGHT_PROMPT");
                }
            }
        }
        else //level20
        {
            if(isWin && !isPVP)
            {
                if (Managers.Player.Energy == 0 && Managers.Player.Stamina > 0 && !Managers.Player.SessionEventExists("ARENA_PROMPT")) {
                    return ("ARENA_PROMPT");
                }
                if (Managers.Player.SoftCurrency >= Managers.Store.MinimumItemCost() && !Managers.Player.SessionEventExists("SHOP_PROMPT")) {
                    return ("SHOP_PROMPT");
                }
                if (rewards.Cards.Count > 0 && !Managers.Player.SessionEventExists("UPGRADE_PROMPT")) { //view cards in inventory) //Upgrade Your Team
                    return ("UPGRADE_PROMPT");
                }
                if (Managers.Combo.ResearchSlotsAvailable() > 0 && Managers.Combo.IsResearchAvailable() && !Managers.Player.SessionEventExists("RESEARCH_PROMPT")) { //view combo combiners
                    return ("RESEARCH_PROMPT");
                }
            }
            if (!isWin && !isPVP && !isSurrender)
            {
                if (Managers.Player.SoftCurrency >= Managers.Store.MinimumItemCost() && !Managers.Player.SessionEventExists("SHOP_PROMPT")) {
                    return ("SHOP_PROMPT");
                } else if (Managers.Combo.ResearchSlotsAvailable() > 0 && Managers.Combo.IsResearchAvailable() && !Managers.Player.SessionEventExists("RESEARCH_PROMPT")) { //view combo combiners
                    return ("RESEARCH_PROMPT");
                } else if (Managers.Player.Energy == 0 && Managers.Player.Stamina > 0 && !Managers.Player.SessionEventExists("ARENA_PROMPT")) {
                    return ("ARENA_PROMPT");
                }
                // At level 20 and above, a non-PvP defeat that matches nothing earlier always
                // suggests deck editing, without the session check.
                return ("EDIT_DECK_PROMPT");
            }
            if (isWin && isPVP )
            { //fight more matches
                if (Managers.Player.Stamina > 0) {
                    return ("PVP_FIGHT_PROMPT");
                }
            }
            if (!isWin && isPVP && !isSurrender)
            { //fight more matches
                if (Managers.Player.SoftCurrency >= Managers.Store.MinimumItemCost() && !Managers.Player.SessionEventExists("SHOP_PROMPT")) {
                    return ("SHOP_PROMPT");
                } else if (Managers.Combo.ResearchSlotsAvailable() > 0 && Managers.Combo.IsResearchAvailable() && !Managers.Player.SessionEventExists("RESEARCH_PROMPT")) { //view combo combiners
                    return ("RESEARCH_PROMPT");
                } else if (!Managers.Player.SessionEventExists("EDIT_DECK_PROMPT")) {
                    return ("EDIT_DECK_PROMPT");
                } else if (Managers.Player.Stamina > 0) {
                    return ("PVP_FIGHT_PROMPT");
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Set by the forfeit callback. DoCurrentPhase checks it at every step, and it is passed to
    /// PostBattleSuggestion.
    /// </summary>
    bool surrendered;

}

/// <summary>
/// Resource paths for sound effects and music, grouped by game area, kept as string constants so
/// callers share one spelling. For sound effects, AudioManager.GetSound prefixes each path with
/// "Audio/" before calling Resources.Load, and it caches the loaded clip under the path string it
/// was given.
/// </summary>
public class AudioConsts
{
    // Music
    public const string SOUND_STORE = "Demo/BOBS DOOR OC";

    // User Interface
    public const string SOUND_OUT_OF_CURRENCY = "Store/cardbabies_out_of_coins_gems";
    /// <summary>
    /// Both store sounds sit under "Store/". This group reuses the "User Interface" heading that
    /// appears again near the end of the class for the "UI/" paths.
    /// </summary>
    public const string SOUND_BUY_ITEM = "Store/cardbabies_spend_gems";

    // Special Sound
    public const string SOUND_CARD_OPENING_COMMON = "Store/cardbabies_reveal_cards";
    /// <summary>
    /// The rare, epic and legendary reveal constants hold the identical path. AudioManager caches
    /// by path string, so all three share a single SoundBank entry and a single clip instance.
    /// </summary>
    public const string SOUND_CARD_OPENING_RARE = "Store/cardbabies_reveal_rarity";
    public const string SOUND_CARD_OPENING_EPIC = "Store/cardbabies_reveal_rarity";
    public const string SOUND_CARD_OPENING_LEGENDARY = "Store/cardbabies_reveal_rarity";
    public const string SOUND_PACK_OPENING = "Store/cardbabies_open_pack";

    /// <summary>
    /// Arena opponent refresh is the only constant under "PvP/".
    /// </summary>
    public const string SOUND_REFRESH_OPPONENT = "PvP/cardbabies_refresh_opponent";

    public const string SOUND_UPGRADE_CARD = "UpgradeRecycle/cardbabies_upgrade";
    public const string SOUND_RECYCLE_CARD = "UpgradeRecycle/cardbabies_recycle";

    public const string SOUND_RESEARCH_START = "Research/cardbabies_start_research";
    public const string SOUND_RESEARCH_FINISH = "Research/cardbabies_finish_research";
    public const string SOUND_RESEARCH_REVEAL = "Research/cardbabies_discover_rarity_combo";

    public const string SOUND_SWIPE_CAMPAIGN = "Map/cardbabies_swipe_through_levels";
    /// <summary>
    /// Victory and defeat, like SOUND_STORE, point into "Demo/" rather than "Music/".
    /// AudioManager.PlayMusic(string) prepends "Audio/Music/", while PlaySound(string) prepends
    /// only "Audio/".
    /// </summary>
    public const string SOUND_VICTORY = "Demo/2M1b_TATOO_01";
    public const string SOUND_DEFEAT = "Demo/MUS_STEM_29";

    public const string SOUND_ATTACK = "Combat/cardbabies_card_take_damage";
    /// <summary>
    /// This path contains spaces, and Resources.Load takes it exactly as written.
    /// </summary>
    public const string SOUND_CARD_COUNTDOWN = "Demo/TIMER TICK AND DING 2";
    public const string SOUND_COMBO = "Combat/cardbabies_card_combine";

    /// <summary>
    /// The four drop sounds use capitalised file names, unlike the lower-case "cardbabies_" naming
    /// elsewhere under "Combat/".
    /// </summary>
    public const string SOUND_EPIC_DROP = "Combat/Epic_Drop";
    public const string SOUND_SUPER_RARE_DROP = "Combat/Super_Rare_Drop";
    public const string SOUND_RARE_DROP = "Combat/Rare_Drop";
    public const string SOUND_BASIC_DROP = "Combat/Basic_Drop";

    public const string SOUND_DEAL_CARDS = "Combat/cardbabies_dealing_cards";
    public const string SOUND_COMBO_MENU = "Combat/cardbabies_combo_menu";
    public const string SOUND_SELECT_CARD = "Combat/cardbabies_select_card";

    public const string SOUND_PLAY_CARD = "Combat/cardbabies_play_card";
    public const string SOUND_CARD_DESTROY = "Combat/cardbabies_leader_card_destroy";
    public const string SOUND_LEADER_DAMAGED = "Combat/cardbabies_leader_take_damage";
    public const string SOUND_LEADER_HEAL = "Combat/cardbabies_leader_gains_health";

    #region Base Skill
    // Skills
    public const string SOUND_SKILL_PUNCH = "Combat/cardbabies_strike";
    /// <summary>
    /// Each base skill maps to its own clip under "Combat/".
    /// </summary>
    public const string SOUND_SKILL_CRIPPLE = "Combat/cardbabies_cripple";
    public const string SOUND_SKILL_BOMB = "Combat/cardbabies_bomb";
    public const string SOUND_SKILL_FART = "Combat/cardbabies_fart";
    public const string SOUND_SKILL_POKE = "Combat/cardbabies_poke";
    public const string SOUND_SKILL_PAYBACK = "Combat/cardbabies_payback";
    public const string SOUND_SKILL_BLOCK = "Combat/cardbabies_block";
    public const string SOUND_SKILL_ENERGIZE = "Combat/cardbabies_energize";
    public const string SOUND_SKILL_HEAL = "Combat/cardbabies_heal";
    public const string SOUND_SKILL_LEECH = "Combat/cardbabies_leech";
    public const string SOUND_SKILL_INSPIRE = "Combat/cardbabies_inspire";
    public const string SOUND_SKILL_SLOW = "Combat/cardbabies_slow";
    public const string SOUND_SKILL_BARRIER = "Combat/cardbabies_barrier";
    #endregion
    #region Leech Skill
    // Leech Skill
    public const string SOUND_SKILL_CHARGE = "Combat/cardbabies_charge";
    /// <summary>
    /// SOUND_SKILL_JAB_BARRIER and SOUND_SKILL_JAB are separate files, so each has its own cache
    /// entry.
    /// </summary>
    public const string SOUND_SKILL_JAB_BARRIER = "Combat/cardbabies_jab_barrier";
    public const string SOUND_SKILL_JAB = "Combat/cardbabies_jab";
    public const string SOUND_SKILL_RALLY = "Combat/cardbabies_rally";
    public const string SOUND_SKILL_STURDY = "Combat/cardbabies_sturdy";
    #endregion

    // User Interface
    public const string SOUND_BUTTON_TAP = "UI/cardbabies_button_tap";
    /// <summary>
    /// Generic interface feedback sounds all live under "UI/".
    /// </summary>
    public const string SOUND_SCREEN_CHANGE = "UI/cardbabies_screen_change";
    public const string SOUND_POPUP_OPEN = "UI/cardbabies_popup_open";
    public const string SOUND_POPUP_CLOSE = "UI/cardbabies_popup_close";
    public const string SOUND_SWIPE = "UI/cardbabies_swipe";
    public const string SOUND_QUEST_PROGRESS = "UI/cardbabies_quest_progress";
    public const string SOUND_QUEST_COMPLETE = "UI/cardbabies_quest_complete";
}

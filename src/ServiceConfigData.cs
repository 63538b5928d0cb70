/*
 * Holds game settings sent by the server: combat flags, guild, recharge and speed-up costs, deck
 * size limits, intro characters, and settings for a popup prompt and a feedback link. Every
 * property has a private setter, so after construction Map is the only way to fill them. Most
 * reads pass a default argument to the parser.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class ServiceConfigData : ServiceData
{
    public ServiceConfigData()
    {
    }

    public ServiceConfigData(JSONObject json)
    {
        Map(json);
    }
    
    #region IServiceData
    
    public bool CombatAutoShift { get; private set; }
    public bool CombatTrample { get; private set; }
    public float CombatHealthMod { get; private set; }
    public int GuildLevelReq { get; private set; }
    public int GuildCost { get; private set; }
    public int EnergyRechargeCost { get; private set; }
    public int StaminaRechargeCost { get; private set; }
    /// <summary>
    /// Read from restrict_salvaging_starting_cards_level, with 10 as the default.
    /// </summary>
    public int StartingCardSalvageLevel { get; private set; }
    public int MinimumDeckSizeRequirement { get; private set; }
    public int MaximumDeckSizeRequirement { get; private set; }
    public List<ServiceMenuCharacterData> MenuCharacters { get; private set; }
    public int SpeedUpCostBase { get; private set; }
    public float SpeedUpCostExponent { get; private set; }
    public bool ShowIntro { get; private set; }
    public bool GuildChatRequiresCoppa { get; private set; }
    
    public int ReviewMaxCount { get; private set; }
    public int ReviewTriggerThreshold { get; private set; }
    public int ReviewMinLevel { get; private set; }
    public bool ReviewResearchRequired { get; private set; }
    public bool ReviewEnabled { get; private set; }
    public string ReviewFeedbackLink { get; private set; }
    public bool ReviewFeedbackToForum { get; private set; }
    
    public override void Map(JSONObject json)
    {
        this.CombatAutoShift = json.ToJSONBool("combat_autoshift");
        this.CombatTrample = json.ToJSONBool("combat_trample");
        // The health modifier passes 1.0 as its default, and so does the speed-up exponent below;
        // the speed-up base passes 0.
        this.CombatHealthMod = json.ToJSONFloat("combat_health_mod", 1.0f);
        this.GuildLevelReq = json.ToJSONInt("guild_level_req", 0);
        this.GuildCost = json.ToJSONInt("guild_cost", 0);
        // The recharge costs and the maximum deck size pass 999 as their default, and the minimum
        // deck size passes 25. For example, with neither deck key present, the limits become 25
        // and 999.
        this.EnergyRechargeCost = json.ToJSONInt("energy_recharge_cost",
                                                 999);
        this.StaminaRechargeCost = json.ToJSONInt("stamina_recharge_cost",
                                                  999);
        this.StartingCardSalvageLevel = json.ToJSONInt("restrict_salvaging_starting_cards_level",
                                                       10);
        this.MinimumDeckSizeRequirement = json.ToJSONInt("min_deck_size",
                                                         25);
        this.MaximumDeckSizeRequirement = json.ToJSONInt("max_deck_size",
                                                         999);
        this.SpeedUpCostBase = json.ToJSONInt("speed_up_base", 0);
        this.SpeedUpCostExponent = json.ToJSONFloat("speed_up_coefficient",
                                                    1.0f);
        // This flag passes true as its default, unlike the other booleans here, which pass none.
        this.GuildChatRequiresCoppa = json.ToJSONBool("guild_chat_coppa_required", true);
        
        this.ShowIntro = json.ToJSONBool("show_intro");
        this.MenuCharacters = json.ToJSONList<ServiceMenuCharacterData>("intro_characters");
        
        this.ReviewMaxCount = json.ToJSONInt("review_max_count", 0);
        this.ReviewTriggerThreshold = json.ToJSONInt("review_trigger_threshold");
        // The minimum level for the popup passes 4 as its default, and the feedback link passes an
        // empty string.
        this.ReviewMinLevel = json.ToJSONInt("review_min_level", 4);
        this.ReviewResearchRequired = json.ToJSONBool("review_research_req");
        this.ReviewEnabled = json.ToJSONBool("review_popup");
        this.ReviewFeedbackLink = json.ToJSONString("review_feedback_link", string.Empty);
        this.ReviewFeedbackToForum = json.ToJSONBool("review_feedback_forum");
    }
    
    #endregion
}

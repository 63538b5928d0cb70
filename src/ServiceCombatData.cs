/*
 * Holds a whole battle as the server sends it: both sides' commanders and decks, enemy info,
 * terrain art, the turn list, the card map, the outcome, rewards, available combos and
 * battleground effects. Map fills the fields from one JSON object and reads the art, board and
 * mission ids from a nested kv_store object. When a winner is present, the result is also copied
 * onto the last turn, so playback code that walks the turns can see the outcome. IsPVP,
 * IsArenaBattle and MissionExists are derived from MissionID and EnemyID after mapping.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class ServiceCombatData : ServiceData
{
    public long BattleID;
    
    public int BoardID;
    
    public int HostID;
    public bool HostIsAttacker;
    
    public int AttackCommanderID;
    public int AttackCommanderLevel;
    public List<ServiceCombatCardMapData> AttackDeck;
    
    public int DefendCommanderID;
    public int DefendCommanderLevel;
    public List<ServiceCombatCardMapData> DefendDeck;
    
    public int EnemySize;
    public int EnemyID;
    public string EnemyName;
    public int EnemyMaxHealth;
    public int PlayerMaxHealth;
    
    public int MissionID;
    
    public List<ServiceCombatTurnData> Turns;
    public List<ServiceCombatCardMapData> CardMap;
    
    public string EndTime;
    
    public bool IsWinner;
    public bool IsLoser;
    
    public bool HasOutcome;
    public bool HasRewards;
    
    public int TerrainBundleID;
    public string TerrainImage;
    public string BackgroundImage;
    public string SkyImage;
    
    public List<ServiceRewardData> Rewards;
    
    public List<ServiceComboCardData> AvailableCombos;
    
    public List<int> AutoplayCardIds;
    
    public List<ServiceCardLevelUpData> CardLevelUpData;
    
    public List<ServiceCombatBattlegroundEffectData> BattlegroundEffects;
    
    /// <summary>
    /// The default constructor creates empty lists so an unmapped instance can be iterated.
    /// AvailableCombos, AutoplayCardIds and CardLevelUpData are left null here.
    /// </summary>
    public ServiceCombatData()
    {
        Turns = new List<ServiceCombatTurnData>();
        AttackDeck = new List<ServiceCombatCardMapData>();
        DefendDeck = new List<ServiceCombatCardMapData>();
        CardMap = new List<ServiceCombatCardMapData>();
        Rewards = new List<ServiceRewardData>();
        BattlegroundEffects = new List<ServiceCombatBattlegroundEffectData>();
    }
    
    /// <summary>
    /// This constructor skips the list setup above and relies on Map to assign the lists.
    /// </summary>
    public ServiceCombatData(JSONObject json)
    {
        Map(json);
    }
    
    public bool IsPVP
    {
        get
        {
            // A mission id of 0 counts as PVP, while MissionExists needs a value above 0. For
            // example, MissionID -1 makes both IsPVP and MissionExists false.
            return this.MissionID == 0;
        }
    }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        UnityEngine.Debug.LogWarning("parsing combat data: " + json.ToString());
        
        BattleID = json.ToJSONLong("battle_id");
        
        HostID = json.ToJSONInt("host_id");
        HostIsAttacker = json.ToJSONBool("host_is_attacker");
        
        AttackCommanderID = json.ToJSONInt("attack_commander");
        // Both commander levels pass 1 as the default argument; the commander ids pass none.
        AttackCommanderLevel = json.ToJSONInt("attack_commander_level", 1);
        AttackDeck = json.ToJSONList<ServiceCombatCardMapData>("attack_deck");
        // The defend deck is optional, as are the rewards and battleground effects below. For each
        // of these, an absent key is replaced by an empty list.
        if(json.HasField("defend_deck"))
        {
            DefendDeck = json.ToJSONList<ServiceCombatCardMapData>("defend_deck");
        }
        else
        {
            DefendDeck = new List<ServiceCombatCardMapData>();
        }
        
        DefendCommanderID = json.ToJSONInt("defend_commander");
        DefendCommanderLevel = json.ToJSONInt("defend_commander_level", 1);
        
        EnemySize = json.ToJSONInt("enemy_size");
        EnemyName = json.ToJSONString("enemy_name");
        EnemyID = json.ToJSONInt("enemy_id");
        PlayerMaxHealth = json.ToJSONInt("player_maxhealth");
        EnemyMaxHealth = json.ToJSONInt("enemy_maxhealth");
        
        TerrainImage = json.GetField("kv_store").ToJSONString("terrain");
        TerrainBundleID = json.GetField("kv_store").ToJSONInt("asset_bundle");
        BackgroundImage = json.GetField("kv_store").ToJSONString("background");
        SkyImage = json.GetField("kv_store").ToJSONString("sky");
        
        AutoplayCardIds = json.ToJSONIntList("auto_play");
        
        Turns = json.ToJSONList<ServiceCombatTurnData>("turn");
        CardMap = json.ToJSONList<ServiceCombatCardMapData>("card_map");
        
        // The outcome fields are set only when winner is present. Otherwise HasOutcome, IsWinner
        // and IsLoser keep their earlier values, which are false on a new object.
        if(json.HasField("winner"))
        {
            HasOutcome = true;
            IsWinner = json.ToJSONBool("winner");
            IsLoser = !IsWinner;
            // Example: with three turns and winner true, Turns[2] gets OutcomeWin true and
            // OutcomeLoss false, so its HasOutcome becomes true. With no turns, nothing is marked.
            if(Turns.Count > 0)
            {
                Turns[Turns.Count - 1].OutcomeWin = IsWinner;
                Turns[Turns.Count - 1].OutcomeLoss = IsLoser;
            }
        }
        if(json.HasField("rewards"))
        {
            HasRewards = true;
            Rewards = json.ToJSONList<ServiceRewardData>("rewards");
        }
        else
        {
            HasRewards = false;
            Rewards = new List<ServiceRewardData>();
        }
        
        AvailableCombos = json.ToJSONList<ServiceComboCardData>("available_combo_data");
        BoardID = json.GetField("kv_store").ToJSONInt("board_id");
        // MissionID comes from extra_battle_id in kv_store and drives both IsPVP and
        // MissionExists.
        MissionID = json.GetField("kv_store").ToJSONInt("extra_battle_id");
        
        if (json.HasField("battleground_effects"))
        {
            BattlegroundEffects =
                json.ToJSONList<ServiceCombatBattlegroundEffectData>("battleground_effects");
        }
        else
        {
            BattlegroundEffects = new List<ServiceCombatBattlegroundEffectData>();
        }
    }
    #endregion
    
    public bool IsArenaBattle
    {
        get
        {
            // Any positive enemy id marks an arena battle, regardless of MissionID.
            return EnemyID > 0;
        }
    }
    
    public bool InLiveBattle
    {
        get
        {
            return false;
        }
    }
    
    public bool MissionExists
    {
        get
        {
            return (MissionID > 0);
        }
    }

    public override string ToString()
    {
        return string.Format("[ServiceCombatData: BattleID={0}, HostID={1}, HostIsAttacker={2}, AttackCommanderID={3}, AttackDeck={4}, DefendCommanderID={5}, EnemySize={6}, MissionID={7}, Turns={8}, CardMap={9}, EndTime={10}, IsWinner={11}, IsLoser={12}, InLiveBattle={13}, MissionExists={14}]", BattleID, HostID, HostIsAttacker, AttackCommanderID, AttackDeck, DefendCommanderID, EnemySize, MissionID, Turns, CardMap, EndTime, IsWinner, IsLoser, InLiveBattle, MissionExists);
    }
}

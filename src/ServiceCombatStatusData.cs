/*
 * Holds one status change on a card, such as poison, armor or an attack boost, with the affected
 * card's uid, the status flag and its value. Both the explicit constructor and Map derive
 * OriginatingSkill from the flag, so either way of creating an instance gives the same result.
 * Turn data keeps these for begin and end effects, and play data for the statuses a play applies.
 */
using DorvaDex.Data;

public class ServiceCombatStatusData : ServiceData
{
    /// <summary>
    /// These are the flag strings as they appear in status_flag. Only some of them have a matching
    /// skill id in getSkillId.
    /// </summary>
    public const string STATUS_WAIT = "wait";
    public const string STATUS_HEALTH = "health";
    public const string STATUS_ARMOR = "armor";
    public const string STATUS_INSPIRE = "inspire";
    public const string STATUS_ATTACK = "attack";
    public const string STATUS_ATTACK_BOOST = "attack_boost";
    public const string STATUS_WEAKEN = "weaken";
    public const string STATUS_BARRIER = "barrier";
    public const string STATUS_POISON = "poison";
    public const string STATUS_BERSERK = "berserk";
    
    public ServiceCombatStatusData()
    {}
    
    public ServiceCombatStatusData(int CardUID, string StatusFlag, int StatusValue)
    {
        this.CardUID = CardUID;
        this.StatusFlag = StatusFlag;
        this.StatusValue = StatusValue;
        this.OriginatingSkill = getSkillId(StatusFlag);
    }
    
    public ServiceCombatStatusData(JSONObject json)
    {
        Map(json);
    }
    
    public int CardUID { get; set; }
    public string StatusFlag { get; set; }
    public int StatusValue { get; set; }
    public string OriginatingSkill { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        CardUID = json.ToJSONInt("card_uid");
        StatusFlag = json.ToJSONString("status_flag");
        StatusValue = json.ToJSONInt("value");
        OriginatingSkill = getSkillId(StatusFlag);
    }

    /// <summary>
    /// Maps a status flag to the skill id that produces it. Most flags map to themselves,
    /// attack_boost maps to rally and armor maps to armored. Wait, health, attack and any unknown
    /// or null flag give null. Example: status_flag armor yields OriginatingSkill armored, which
    /// matches ServiceCombatBlockData.SKILL_ARMORED.
    /// </summary>
    private string getSkillId(string statusFlag)
    {
        switch(statusFlag)
        {
            case STATUS_WEAKEN:
                return STATUS_WEAKEN;
            case STATUS_POISON:
                return STATUS_POISON;
            case STATUS_ATTACK_BOOST:
                return "rally";
            case STATUS_ARMOR:
                return "armored";
            case STATUS_BARRIER:
                return STATUS_BARRIER;
            case STATUS_INSPIRE:
                return STATUS_INSPIRE;
            case STATUS_BERSERK:
                return STATUS_BERSERK;
        }
        return null;
    }
    
    #endregion

    public override string ToString()
    {
        return string.Format("[ServiceCombatStatusData: CardUID={0}, StatusFlag={1}, StatusValue={2}]", CardUID, StatusFlag, StatusValue);
    }
}

/*
 * Records one block in combat: which card blocked (by its per-battle uid), with which skill id and
 * how much value. It is built either directly or from JSON with the card_uid, skill and value
 * keys.
 */
using DorvaDex.Data;

public class ServiceCombatBlockData : ServiceData
{
    /// <summary>
    /// SkillID can be compared with this string. It is the same value that ServiceCombatStatusData
    /// gives as the originating skill for the armor status.
    /// </summary>
    public const string SKILL_ARMORED = "armored";
    
    public ServiceCombatBlockData()
    {}
    
    public ServiceCombatBlockData(int CardUID, string SkillID, int Value)
    {
        this.CardUID = CardUID;
        this.SkillID = SkillID;
        this.Value = Value;
    }
    
    public ServiceCombatBlockData(JSONObject json)
    {
        Map(json);
    }
    
    public int CardUID { get; set; }
    public string SkillID { get; set; }
    public int Value { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        CardUID = json.ToJSONInt("card_uid");
        SkillID = json.ToJSONString("skill");
        Value = json.ToJSONInt("value");
    }
    
    #endregion
    
    public override string ToString()
    {
        return string.Format("[ServiceCombatBlockData: CardUID={0}, SkillID={1}, Value={2}]", CardUID, SkillID, Value);
    }
}

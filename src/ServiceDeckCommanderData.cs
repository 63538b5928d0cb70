/*
 * Extends deck card data with commander progress: current XP, XP at the current and next level,
 * and whether the commander is unlocked. Map first fills the shared deck card fields, then these.
 */
using DorvaDex.Data;

public class ServiceDeckCommanderData : ServiceDeckCardData
{
    public ServiceDeckCommanderData()
    {
    }

    public int XP { get; set; }
    public int BaseXP { get; set; }
    public int NextXP { get; set; }
    public bool IsUnlocked { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        this.XP = json.ToJSONInt("xp");
        // next_level_xp passes 1 as its default; base_level_xp passes none.
        this.NextXP = json.ToJSONInt("next_level_xp", 1);
        this.BaseXP = json.ToJSONInt("base_level_xp");
        this.IsUnlocked = json.ToJSONBool("unlocked");
    }
    #endregion
}

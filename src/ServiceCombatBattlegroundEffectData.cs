/*
 * Holds one battleground effect read from a server JSON object: its id, name, description and
 * picture, plus an optional skill parsed from a nested effect object. ServiceCombatData builds its
 * list of these from the battleground_effects array.
 */
using DorvaDex.Data;

public class ServiceCombatBattlegroundEffectData : ServiceData
{
    public ServiceCombatBattlegroundEffectData()
    {}
    
    public ServiceCombatBattlegroundEffectData(JSONObject json)
    {
        Map(json);
    }
    
    public int EffectID { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Icon { get; set; }
    
    public ServiceSkillData Effect { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        EffectID = json.ToJSONInt("id");
        Name = json.ToJSONString("name");
        Description = json.ToJSONString("desc");
        Icon = json.ToJSONString("web_picture");
        
        // Effect stays null unless the JSON has both an effect object and a skill inside it, so
        // callers must check for null before using it.
        if(json.HasField("effect") && json.GetField("effect").HasField("skill"))
        {
            this.Effect = new ServiceSkillData(json.GetField("effect").GetField("skill"));
        }
    }
    
    #endregion
    
    public override string ToString()
    {
        return string.Empty;
    }
}

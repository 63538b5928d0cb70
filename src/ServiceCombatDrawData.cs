/*
 * Holds one card draw, storing only the drawn card's uid. Map reads it with OwnToJSONInt on the
 * JSON object itself rather than from a named key.
 */
using DorvaDex.Data;

public class ServiceCombatDrawData : ServiceData
{
    public ServiceCombatDrawData()
    {}
    
    public ServiceCombatDrawData(JSONObject json)
    {
        Map(json);
    }
    
    public int CardUID { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        CardUID = json.OwnToJSONInt();
    }
    
    #endregion

    public override string ToString()
    {
        return string.Format("[ServiceCombatDrawData: CardUID={0}]", CardUID);
    }
}

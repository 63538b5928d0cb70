/*
 * Represents the upkeep step of a combat turn and reuses action data unchanged. Both its JSON
 * constructor and Map only forward to ServiceCombatActionData.
 */
using DorvaDex.Data;

public class ServiceCombatUpkeepData : ServiceCombatActionData
{
    public ServiceCombatUpkeepData()
    {
    }

    public ServiceCombatUpkeepData(JSONObject json)  : base(json)
    {
    }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
    }
    #endregion
}

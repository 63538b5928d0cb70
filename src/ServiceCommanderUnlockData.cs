/*
 * Describes one commander that can be unlocked: its id, its card id, the rank it requires and its
 * cost, read from server JSON.
 */
using DorvaDex.Data;

public class ServiceCommanderUnlockData : ServiceData
{
    public ServiceCommanderUnlockData()
    {}
    
    public ServiceCommanderUnlockData(JSONObject json)
    {
        Map(json);
    }
    
    public int ID { get; set; }
    public int CardID { get; set; }
    public int PVPLevelReq { get; set; }
    public int RegularCost { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        this.ID = json.ToJSONInt("id");
        // card_id passes the id just read as its default, so an entry whose card id equals its id
        // can leave card_id out. This depends on ID being assigned first.
        this.CardID = json.ToJSONInt("card_id", this.ID);
        this.PVPLevelReq = json.ToJSONInt("rank_req");
        this.RegularCost = json.ToJSONInt("sc_cost");
    }
    #endregion
}

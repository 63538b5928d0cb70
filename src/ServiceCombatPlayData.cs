/*
 * Holds one card play within a turn: the played card's uid, two more card uids, the field position
 * and the status changes the play caused, all parsed from one JSON object.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceCombatPlayData : ServiceData
{
    public ServiceCombatPlayData()
    {}
    
    public ServiceCombatPlayData(JSONObject json)
    {
        Map(json);
    }
    
    public int CardUID { get; set; }
    public int Card1UID { get; set; }
    public int Card2UID { get; set; }
    public int FieldOrder { get; set; }
    
    /// <summary>
    /// Stays null on a default-constructed instance until Map assigns it.
    /// </summary>
    public List<ServiceCombatStatusData> Status { get; set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        
        CardUID = json.ToJSONInt("card_uid");
        Card1UID = json.ToJSONInt("card1_uid");
        Card2UID = json.ToJSONInt("card2_uid");
        // FieldOrder passes -1 as its default, which keeps it apart from position 0. The uid
        // fields pass no explicit default.
        FieldOrder = json.ToJSONInt("field_order", -1);
        Status = json.ToJSONList<ServiceCombatStatusData>("status");
    }
    
    private string StatusText
    {
        get
        {
            string s = string.Empty;
            
            foreach(ServiceCombatStatusData d in Status)
            {
                s += d.ToString();
            }
            
            return s;
        }
    }
    #endregion

    public override string ToString()
    {
        return string.Format("[ServiceCombatPlayData: CardUID={0}]", CardUID);
    }
}

/*
 * Describes a combo: the resulting card plus the two source cards that combine into it, by card id
 * and, when parsed from JSON, also by uid. It can be built from a combo definition, from raw ids,
 * or from server JSON that has a nested cards object.
 */
using DorvaDex.Data;

public class ServiceComboCardData : ServiceCardData
{
    public ServiceComboCardData()
    {
    }
    
    public ServiceComboCardData(CardBabies.Data.Combo combo, ServiceCardStatsData stats = null)
    {
        CardID = combo.resultCardID;
        // Level starts at 1 and is replaced by the level of the supplied stats. Without stats,
        // Stats is left as the base class set it.
        Level = 1;
        ComboCard1ID = combo.comboCard1ID;
        ComboCard2ID = combo.comboCard2ID;
        
        if(stats != null)
        {
            Stats = stats;
            Level = stats.Level;
        }
    }
    
    /// <summary>
    /// This overload sets neither Level nor the uids.
    /// </summary>
    public ServiceComboCardData(int resultCardID, int comboCard1ID, int comboCard2ID)
    {
        CardID = resultCardID;
        ComboCard1ID = comboCard1ID;
        ComboCard2ID = comboCard2ID;
    }

    public ServiceComboCardData(JSONObject json)
    {
        Map(json);
    }
    
    public int ComboCard1UID { get; private set; }
    public int ComboCard2UID { get; private set; }
    public int ComboCard1ID { get; private set; }
    public int ComboCard2ID { get; private set; }
    
    #region implemented abstract members of ServiceData
    
    public override void Map(JSONObject json)
    {
        base.Map(json);
        CardID = json.ToJSONInt("card_id");
        ComboCard1ID = json.GetField("cards").ToJSONInt("card1");
        ComboCard2ID = json.GetField("cards").ToJSONInt("card2");
        
        // Only Map sets the uids; the other constructors leave them at 0.
        ComboCard1UID = json.ToJSONInt("card_uid1");
        ComboCard2UID = json.ToJSONInt("card_uid2");
    }
    #endregion
}

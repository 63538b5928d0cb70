/*
 * Holds one card as the player owns it or places it in a deck. Besides card id and level, it
 * carries deck and slot placement, upgrade and salvage values, SP, and bonus and reserved flags.
 * Map reads these from server JSON and passes -1 as the default for unit index, card id and slot
 * id.
 */
using CardBabies.Data;
using DorvaDex.Data;

public class ServiceDeckCardData : ServiceCardData
{
    public ServiceDeckCardData()
    {
    }

    public ServiceDeckCardData(int cardID, int level): base(cardID, level)
    {
    }

    public ServiceDeckCardData(Card card, int level): base(card, level)
    {
    }
    
    public ServiceDeckCardData(JSONObject json)
    {
        base.Map(json);
        this.Map(json);
    }
    
    /// <summary>
    /// With no JSON, this constructor supplies unit index 0 and level 1 instead of mapping.
    /// </summary>
    public ServiceDeckCardData(int cardID, JSONObject json)
    {
        if (json == null)
        {
            this.UnitIndex = 0;
            this.Level = 1;
        }
        else
        {
            this.Map(json);
        }

        // Assigned after Map so the given id overrides any unit_id from the JSON.
        this.CardID = cardID;
    }
    
    public int DeckID { get; set; }
    public int SlotID { get; set; }
    public int MaxLevel { get; set; }
    public int SalvageValue { get; set; }
    public int UpgradeCost { get; set; }
    public int UpgradeTime { get; set; }
    public int CurrentSP { get; set; }
    public bool IsNew { get; set; }
    public int Quantity { get; set; }
    public bool Bonus { get; set; }
    public bool Reserved { get; set; }

    #region implemented abstract members of ServiceData

    public override void Map(JSONObject json)
    {
        base.Map(json);

        this.UnitIndex = json.ToJSONInt("unit_index", -1);
        // The card id is read from unit_id, not from card_id.
        this.CardID = json.ToJSONInt("unit_id", -1);
        this.SlotID = json.ToJSONInt("slot_id", -1);
        this.DeckID = json.ToJSONInt("deck_id");
        this.Level = json.ToJSONInt("level", 1);
        this.MaxLevel = json.ToJSONInt("max_level", 1);
        this.UpgradeCost = json.ToJSONInt("upgrade_cost", 1);
        this.UpgradeTime = json.ToJSONInt("upgrade_time", 1);
        this.SalvageValue = json.ToJSONInt("salvage_value", 1);
        this.CurrentSP = json.ToJSONInt("sp");
        this.Bonus = json.ToJSONBool("bonus");
        this.Reserved = json.ToJSONBool("reserved");
        // Quantity is not part of the JSON; each mapped entry counts as one card.
        Quantity = 1;
    }
    #endregion
}

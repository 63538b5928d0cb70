/*
 * Fills the inherited NewCards from new_units. When that field is absent it uses an empty list,
 * never null.
 */
using DorvaDex.Data;
using System.Collections.Generic;

public class BuyStoreItemResponse : PurchasableItemResponse
{
    public BuyStoreItemResponse(JSONObject json) : base(json)
    {
        if (json.HasField("new_units"))
        {
            NewCards = json.ToJSONList<ServiceDeckCardData>("new_units");
        }
        else
        {
            NewCards = new List<ServiceDeckCardData>();
        }
    }
}

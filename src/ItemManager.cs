/*
 * Keeps the player's item inventory as sent by the server and answers lookups by ItemID.
 * OnAPIResponse replaces the whole list when a response carries user_items and broadcasts
 * ITEM_INVENTORY_UPDATED. UseItem only sends the request and its callback is empty, so quantities
 * change only when a later response brings a new list.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ItemManager : GameManager
{
    public List<ServiceItemData> UserItems { get; private set; }

    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        if (json.HasField("user_items"))
        {
            UserItems = json.ToJSONList<ServiceItemData>("user_items");

            Messenger.Broadcast("ITEM_INVENTORY_UPDATED");
        }
    }

    public List<ServiceItemData> GetAllUserItems()
    {
        return UserItems;
    }

    public ServiceItemData GetUserItem(int itemID)
    {
        // Find returns the first match or null; UserItems is null until the first user_items
        // response arrives.
        var item = UserItems.Find(i => i.ItemID == itemID);
        return item;
    }

    public ServiceItemData GetUserItemData(int itemID)
    {
        var item = UserItems.Find(i => i.ItemID == itemID);
        return item;
    }

    public int GetNumItem(int itemID)
    {
        ServiceItemData item = GetUserItemData(itemID);
        if (item != null)
        {
            return item.Quantity;
        }

        return 0;
    }

    public void UseItem(int itemID, int quantity = 1)
    {
        StartCoroutine(Service.UseItem(itemID, quantity, OnUseItem));
    }

    private void OnUseItem(BuyStoreItemResponse response)
    {

    }

    public int GetArenaRefillItem()
    {
        // Returns the ItemID of the first item in list order with StaminaRefill above 0, or 0 when
        // none has one.
        foreach (ServiceItemData item in UserItems)
        {
            var i = GetUserItem(item.ItemID);
            if (i != null)
            {
                if (i.StaminaRefill > 0)
                    return i.ItemID;
            }
        }

        return 0;
    }
   
}

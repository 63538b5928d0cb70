/*
 * Maps an inventory item from JSON, including what it refills, any card it grants and the items it
 * consumes. Map builds Components from "consume_item" and may append an entry for "consume". The
 * copy constructor and ConvertFromUserItem let a fresh quantity be laid over an item held by
 * Managers.Items.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaDex.Data;

public class ServiceItemData : ServiceData
{
	public List<ServiceItemData> Components;

	#region Properties

	public ServiceItemData() : base()
	{
		;
	}

	// Copy constructor
	public ServiceItemData(ServiceItemData original)
	{
		ItemID = original.ItemID;
		LevelReq = original.LevelReq;
		Rarity = original.Rarity;
		Name = original.Name;
		Description = original.Description;
		Icon = original.Icon;
		IconBundle = original.IconBundle;
		IsUsable = original.IsUsable;
		Quantity = original.Quantity;
		StaminaRefill = original.StaminaRefill;
		RaidRefill = original.RaidRefill;
		DecayTime = original.DecayTime;
		Usable = original.Usable;
		BattlegroundEffect = original.BattlegroundEffect;
		// This assigns the same list instance, so the copy and the original share one Components
		// list.
		Components = original.Components;
		UseAction = original.UseAction;
	}

	public ServiceItemData(JSONObject json) : base()
	{
		Map(json);
	}

	public int ItemID { get; set; }

	public int LevelReq { get; set; }

	public int Rarity { get; set; }

	public string Name { get; set; }



	public string Description { get; set; }

	public string Icon { get; set; }

	public int IconBundle { get; set; }

	public bool IsUsable { get; set; }

	public int StaminaRefill { get; set; }

	public int RaidRefill { get; set; }

	public int Quantity { get; set; }

	public long DecayTime { get; set; }

	public bool Usable { get; set; }

	public int BattlegroundEffect { get; set; }

	public int UseAction { get; set; }

	public ServiceCardData GiveCard { get; set; }

	#endregion

	public bool IsLeaderComponent
	{
		get
		{
			// Both bounds are exclusive: 2001 through 2199 count, while 2000 and 2200 do not.
			return ItemID > 2000 && ItemID < 2200;
		}
	}

	public override void Map(JSONObject json)
	{
		base.Map(json);

		ItemID = json.ToJSONInt("id", 0);
		LevelReq = json.ToJSONInt("level_req", 0);
		Rarity = json.ToJSONInt("rarity", 0);
		Name = json.ToJSONString("name", string.Empty);
		Description = json.ToJSONString("desc", string.Empty);
		Icon = json.ToJSONString("icon", string.Empty);
		IconBundle = json.ToJSONInt("bundle", 0);
		// IsUsable and Usable both come from "usable". An absent key gives 1 and so true, and only
		// values of 0 or below give false.
		IsUsable = json.ToJSONInt("usable", 1) > 0;
		Quantity = json.ToJSONInt("number", 1);
		StaminaRefill = json.ToJSONInt("stamina_refill", 0);
		RaidRefill = json.ToJSONInt("raid_refill", 0);
		DecayTime = json.ToJSONLong("decay_time", 0);
		Usable = json.ToJSONLong("usable", 1) > 0;
		BattlegroundEffect = json.ToJSONInt("bg_effect", 0);
		UseAction = json.ToJSONInt("use_action", 0);
		
		if(json.HasField("give_card"))
		{
			// Only the first card in the "give_card" list is kept.
			var inCardList = json.ToJSONList<ServiceCardData>("give_card");
			GiveCard = inCardList[0];
		}

		Components = json.ToJSONList<ServiceItemData>("consume_item");
        // A positive "consume" count adds one more component carrying this item's own ID. For
        // example, item 15 with consume 2 lists itself with Quantity 2, while a count of 0 adds
        // nothing.
        if (json.HasField("consume"))
		{
            var consumedItem = new ServiceItemData();
            consumedItem.ItemID = ItemID; //This makes it show the same icon as the item that uses it.
            consumedItem.Quantity = json.ToJSONInt("consume", 0);
            if(consumedItem.Quantity > 0)
            {
                Components.Add(consumedItem);
            }
		}
	}

    /// <summary>
    /// Update only the quantity from the provided user item to make sure local item is refreshed to latest count from the server
    /// </summary>
    /// <param name="userItem">Item containing the latest quantity</param>
    /// <returns>Item with the latest quantity</returns>
    public static ServiceItemData ConvertFromUserItem(ServiceItemData userItem)
    {
        // The stored item is copied before Quantity changes, so the object held by Managers.Items
        // keeps its own count. Its Components list is still shared through the copy constructor.
        var refreshedItem = new ServiceItemData(Managers.Items.GetUserItem(userItem.ItemID));
        refreshedItem.Quantity = userItem.Quantity;

        return refreshedItem;
    }
}

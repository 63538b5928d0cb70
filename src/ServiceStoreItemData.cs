/*
 * Describes one store item mapped from server JSON. Map reads the flat fields with defaults first,
 * and then the optional nested blocks: prefab, card pack pool, box pool with progress, box reward
 * card, new combos and open effect. Each nested block is set only when its key exists and
 * otherwise keeps its previous value. The derived properties below classify the item by ItemType
 * and choose the cost from the two prices.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceStoreItemData : ServiceData
{
	public ServiceStoreItemData() : base()
	{ 
	}
	public ServiceStoreItemData(JSONObject json) : base()
	{
		Map(json);
	}
	
	#region Data fields
	public int ItemType { get; set; }
	public int ItemID { get; set; }
	public int CardID { get; set; }
	public int RegularCost { get; set; }
	public int PremiumCost { get; set; }
	public int DisplayPrice { get; set; }
	public int Featured { get; set; }
	public int Priority { get; set; }
	public string PurchasePrice { get; set; }
	public string Name { get; set; }
	public string Desc { get; set; }
	public string Picture { get; set; }
	public string WebPicture { get; set; }
	public string AnimPicture { get; set; }
	public string Icon { get; set; }
	public string Banner { get; set; }
	public string Discount { get; set; }
	public string ProductID { get; set; }
	public long EndTime { get; set; }
	
	public bool IsPremium { get { return PremiumCost > 0; } }
	/// <summary>
	/// ItemType 1, 2 and 3 mark pack, gacha and currency. Map's default of 5 matches none of them.
	/// </summary>
	public bool IsCardPack { get { return ItemType == 1; } }
	public bool IsCardGacha { get { return ItemType == 2; } }
	public bool IsCurrency { get { return ItemType == 3; } }
	/// <summary>
	/// True only when the "banner" value is exactly 1.
	/// </summary>
	public bool IsFeatured { get { return Featured == 1; } }
	/// <summary>
	/// True for any non-empty "product_id".
	/// </summary>
	public bool IsIAP { get { return !string.IsNullOrEmpty(ProductID); } }
	
	public List<ServiceCardPackPoolData> CardPackPool { get; set; }
	
	public List<ServiceBoxPoolData> BoxPool { get; set; }
	public Dictionary<int, int> BoxProgress { get; set; } // cardId->acquired
	public int BoxRewardCardID { get; set; }
	
	public List<ServiceComboCardData> NewCombos { get; set; }
	
	public int ChaseCardID { get; set; }
	public string ChaseCardDescription { get; set; }
	
	public ServiceAssetPrefabData AssetPrefab { get; set; }
	
	public ServiceAnimatedPrefabData OpenEffect { get; set; }
	
	/// <summary>
	/// A positive premium cost wins. E.g. PremiumCost 50 and RegularCost 200 give 50; PremiumCost 0
	/// gives 200.
	/// </summary>
	public int Cost
	{
		get
		{
			return IsPremium ? PremiumCost : RegularCost;
		}
	}
	#endregion
	
	public override void Map(JSONObject json)
	{
		base.Map(json);
		
		// Missing keys give these fallbacks: type 5, card -1000 and priority 10000.
		ItemType = json.ToJSONInt("item_type", 5);
		ItemID = json.ToJSONInt("id", 0);
		RegularCost = json.ToJSONInt("sc_cost", 0);
		PremiumCost = json.ToJSONInt("hc_cost", 0);
		CardID = json.ToJSONInt("card", -1000);
		DisplayPrice = json.ToJSONInt("display_price", 0);
		// Featured is read from the "banner" key, while the Banner string below comes from
		// "model".
		Featured = json.ToJSONInt("banner", 0);
		Priority = json.ToJSONInt("priority", 10000);
		Name = json.ToJSONString("name", string.Empty);
		Desc = json.ToJSONString("desc", string.Empty);
		Picture = json.ToJSONString("picture", string.Empty);
		WebPicture = json.ToJSONString("web_picture", string.Empty); 
		AnimPicture = json.ToJSONString("anim_picture", string.Empty);
		Icon = json.ToJSONString("icon", string.Empty);
		Banner = json.ToJSONString("model", string.Empty); // Server calls it model.
		Discount = json.ToJSONString("discount", string.Empty);
		ProductID = json.ToJSONString("product_id", string.Empty);
		EndTime = json.ToJSONLong("end_time", 0);
		
		if (json.HasField("prefab"))
		{
			AssetPrefab = new ServiceAssetPrefabData(json.GetField("prefab"));
		}
		
		if(json.HasField("units"))
		{
			JSONObject package = json.GetField("units");
			if(package.HasField("unit"))
			{
				// A "min_rarity" field on "unit" is the test for a single object, which is wrapped
				// into a one-element list. Without "units" or "unit", CardPackPool is left as it
				// was.
				if(package.GetField("unit").HasField("min_rarity"))
				{	// this means this is just a single object
					ServiceCardPackPoolData one = new ServiceCardPackPoolData();
					one.Map(package.GetField("unit"));
					CardPackPool = new List<ServiceCardPackPoolData>();
					CardPackPool.Add(one);
				}
				else	// an array of objects
				{
					CardPackPool = package.ToJSONList<ServiceCardPackPoolData>("unit");
				}
			}
		}
		
		// A box needs both keys. Note that "card" is also read as the integer CardID above. Each
		// child of "cards_received" is keyed by a card id. E.g. {"12":3} stores BoxProgress[12] =
		// 3. int.Parse throws on a non-numeric key, and Add throws on a repeated one.
		if (json.HasField("card") && json.HasField("cards_received"))
		{
			BoxPool = json.ToJSONList<ServiceBoxPoolData>("card");
			BoxProgress = new Dictionary<int, int>();
			
			foreach (JSONObject received in json.GetField("cards_received").list)
			{
				BoxProgress.Add(int.Parse(received.Key), received.IntValue);
			}
		}
		
		// box reward
		if(json.HasField("reward"))
		{
			JSONObject reward = json.GetField("reward");
			if(reward.HasField("card"))
			{
				// The reward card id is read from reward.card.id. Without those keys it keeps its
				// previous value, which is zero on a new instance.
				BoxRewardCardID = reward.GetField("card").ToJSONInt("id",0);
			}
		}
		
		ChaseCardID = json.ToJSONInt("chase_card_id", 0);
		ChaseCardDescription = json.ToJSONString("chase_card_description", string.Empty);
		if (json.HasField("new_combos"))
		{
			NewCombos = json.ToJSONList<ServiceComboCardData>("new_combos");
		}
		
		if (json.HasField("open_effect"))
		{
			OpenEffect = new ServiceAnimatedPrefabData(json.GetField("open_effect"));
		}
	}
	
	public override string ToString()
	{
		return string.Format("[ServiceStoreItemData: ItemType={0}, ItemID={1}, RegularCost={2}, PremiumCost={3}]", ItemType, ItemID, RegularCost, PremiumCost);
	}
}

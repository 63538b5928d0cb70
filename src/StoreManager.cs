/*
 * Keeps the store catalogue and runs purchases. The item list comes from the initialization
 * response at Startup and is replaced whenever an API response carries "store_items". BuyItem
 * records the caller's callback. In-app items go to Managers.IAP, whose outcome comes back through
 * the two messenger listeners. Other items are checked with CanBuyItem, then sent to
 * Service.BuyStoreItem in a coroutine. The loading popup and the tutorial flag are shared between
 * the purchase paths and displayPurchasedItems.
 */
using UnityEngine;
using DorvaDex.Data;
using System;
using System.Collections.Generic;


[AddComponentMenu( "Tyrant/Managers/Store Manager" )]
public class StoreManager : GameManager
{
	//Don't access this variable outside this class because it's probably not initialized properly
	private List<ServiceStoreItemData> _StoreItems;
	/// <summary>
	/// Set to true only by a successful non-IAP purchase during an active tutorial. It makes
	/// displayPurchasedItems fire CARD_PACK_OPENED when the reward popup hides.
	/// </summary>
	private bool _startShopTutorialPart2;

	/// <summary>
	/// Holds the callback from the latest BuyItem call. Each new purchase replaces it.
	/// </summary>
	private System.Action<PurchasableItemResponse> _purchaseCallback;

	/// <summary>
	/// Assigned only on the non-IAP path, so the IAP handlers test it for null before use.
	/// </summary>
	LoadingPopup loading;

	public override void Startup()
	{
		_StoreItems = Managers.Initialization.LastResponse.StoreItems;

		// Listeners are removed in Shutdown, so the two handlers stop receiving events.
		Messenger<VerifyPurchaseResponse>.AddListener("IAP_PURCHASE_SUCCESS", iapPurchaseSuccess);
		Messenger<string>.AddListener("IAP_PURCHASE_FAILED", iapPurchaseFailure);

		_status = TManagerStatus.Started;
	}

    public override void Shutdown()
    {
		Messenger<VerifyPurchaseResponse>.RemoveListener("IAP_PURCHASE_SUCCESS", iapPurchaseSuccess);
		Messenger<string>.RemoveListener("IAP_PURCHASE_FAILED", iapPurchaseFailure);

		_status = TManagerStatus.Shutdown;
    }

	public override void OnAPIResponse(JSONObject json)
	{
		if (json.HasField("store_items")) {
	    	// The list is replaced before the IAP refresh and the broadcast, so both see the new
	    	// items.
	    	_StoreItems = (List<ServiceStoreItemData>)json.ToJSONList<ServiceStoreItemData>("store_items");
			Managers.IAP.RefreshItems();
			Messenger.Broadcast("STORE_ITEMS_UPDATED");
		}
	}
	
    public List<ServiceStoreItemData> GetAllItems()
    {
        return _StoreItems;
    }

    public ServiceStoreItemData GetStoreItemByID( int itemID )
    {
       // Returns null when no item has that ID.
       return _StoreItems.Find( (ServiceStoreItemData i) => { return ( i.ItemID == itemID ); } );
    }

    public int MinimumItemCost()
    {
        // Only items that are neither premium nor IAP count. If none qualify, Int32.MaxValue is
        // returned.
        int min = Int32.MaxValue;

        foreach (ServiceStoreItemData data in _StoreItems){
        	if (!data.IsPremium && !data.IsIAP)
        	{
               	if (data.Cost < min) min = data.Cost;
            }
        }
        return min;
    }

    public bool CanBuyItem(ServiceStoreItemData item)
    {
        // Both balances must cover their costs. With PremiumCost 0, RegularCost 100 and 99 soft
        // currency, the result is false.
        if (Managers.Player.HardCurrency >= item.PremiumCost)
        {
            if (Managers.Player.SoftCurrency >= item.RegularCost)
            {
                return true;
            }
        }
        return false;
    }

    public void Refresh(System.Action<GetStoreDataResponse> callback)
    {
        StartCoroutine(Service.GetStoreData(callback));
    }

    public void RechargeEnergy()
    {
       StartCoroutine(Service.RechargeEnergy());
    }
	
    public void RechargeStamina()
    {
       StartCoroutine(Service.RechargeStamina());
    }

	public void iapPurchaseSuccess(VerifyPurchaseResponse response)
	{
		// A response whose Result is false does nothing, and the stored callback is not called.
		if (response.Response.Result)
		{
			if (loading != null) loading.Message.text = "Success!";
			Debug.LogWarning("IAP Purchase Success:");
			ServiceStoreItemData itemData = GetStoreItemByID(response.item_id);
			displayPurchasedItems(itemData, response);
			
			if (loading != null) loading.Hide();
			if (_purchaseCallback != null) _purchaseCallback(response);
		}
	}

	public void iapPurchaseFailure(string message)
	{
		// Builds an empty response marked as failed, so callers get the same type on success and
		// failure.
		PurchasableItemResponse response = new PurchasableItemResponse(new JSONObject());
		response.Response.Result = false;
		if (loading != null) loading.Message.text = "Failed :(";
		
		Debug.LogWarning("IAP Purchase failed: " + message);

		if (loading != null) loading.Hide();
		if (_purchaseCallback != null) _purchaseCallback(response);
	}

	protected void displayPurchasedItems (ServiceStoreItemData item, PurchasableItemResponse response){
        List<int> cardIDs = new List<int>();
        List<int> cardLevels = new List<int>();
        // Each new card becomes one card ID in the reward.
        foreach (ServiceDeckCardData deckCard in response.NewCards)
        {
            cardIDs.Add(deckCard.CardID);
            cardLevels.Add(1);
        }

        ServiceRewardData rewards = new ServiceRewardData();
        rewards.Cards = cardIDs;
        rewards.HardCurrency = response.hc;
        rewards.SoftCurrency = response.sc;
		rewards.SalvagePoints = response.sc2;

		RewardPopup popup = Managers.Popup.Load<RewardPopup>().Init(rewards, item, true, "Store/cardbabies_open_pack", "Contents", true);
		// The hide handler makes closing the reward popup advance the shop tutorial.
		if ( _startShopTutorialPart2 )
		{
			popup.isTutorialFlow = true;
			popup.setOnHide( delegate( Popup p )
			{
				Managers.Tutorial.EventTriggered( TutorialEvents.CARD_PACK_OPENED );
			} 
			);
		}
		popup.Show();
		
		Messenger<ServiceStoreItemData>.Broadcast("STORE_PURCHASE", item);
	}

	//purchase
	public void BuyItem( ServiceStoreItemData item, string originTracking="", System.Action<PurchasableItemResponse> callback = null )
	{
		trackNavAction("purchase", item.Name, originTracking);
		// Stored before branching so that both the IAP listeners and the coroutine reply can reach
		// it.
		_purchaseCallback = callback;
		if (item.IsIAP){
			Managers.IAP.Purchase(item.ProductID);
		}else{

			// Failure shows a gems prompt for premium items or a coins message otherwise. It then
			// reports a failed response and returns before any request is made.
			if (!Managers.Store.CanBuyItem(item))
			{
				Managers.Audio.PlaySound("Store/cardbabies_out_of_coins_gems");
				if (item.IsPremium)
				{
					CallToActionPopup popup = Managers.Popup.Load<CallToActionPopup>();
					popup.Init( "Not Enough Gems", "Get more gems to buy this item.", "Get Gems",
					           null, "HardCurrencyIconLarge" );
					popup.setOnAction( delegate( CallToActionPopup x )
					{
						// The hide handler is added only when the action is taken, so the shop
						// opens only after the popup closes.
						popup.setOnHide(delegate(Popup p )
						{ 
							Managers.Popup.Shop(2).Show();
						});
					}
					);
					popup.Show();
				}
				else
				{
					Managers.Popup.Message( "Not enough coins to buy this item." );
				}

				PurchasableItemResponse response = new PurchasableItemResponse(new JSONObject());
				response.Response.Result = false;
				if (_purchaseCallback != null) _purchaseCallback(response);
				return;
			}

			loading = Managers.Popup.Loading("Processing...");

			StartCoroutine( Service.BuyStoreItem( item.ItemID, item.Cost, item.IsPremium, response =>
			{
				if(response.Response.Result)
				{
					// The flag is set before displayPurchasedItems runs below, so the reward popup
					// it creates already has the tutorial hook.
					if (Managers.Tutorial.IsActive)
					{
						Managers.Tutorial.EventTriggered(TutorialEvents.SHOP_ITEM_PURCHASED);
						_startShopTutorialPart2 = true;
					}

					loading.Message.text = "Success!";
					Debug.LogWarning("Purchase Success:");

					// Without NewCards the purchase still counts as successful, but no reward
					// popup is shown.
					if (response.NewCards == null)
					{
						Debug.LogWarning("Purchase successful, but new_cards are missing");
					}
					else
					{
						displayPurchasedItems(item, response);
					}

					Managers.Audio.PlaySound("Store/cardbabies_spend_gems");
				}else{
					loading.Message.text = "Failed :(";
					
					Debug.LogWarning("Purchase failed: " + response.Response.ResultMessage);
					Managers.Popup.Message( response.Response.ResultMessage );
				}

				// Runs on both outcomes, so the popup always closes and the callback always gets
				// the response.
				loading.Hide();
				if (_purchaseCallback != null) _purchaseCallback(response);
				}
				)
			);
		}
	}

    public int GetFinishNowCost(float timeRemaining)
    {
        float baseCost = Managers.Player.ConfigData.SpeedUpCostBase;
        float expCost = Managers.Player.ConfigData.SpeedUpCostExponent;
        // The remaining time is divided by 3600 and raised to the exponent, then multiplied by the
        // base and rounded up. For example, with base 10, exponent 0.5 and 7200, the result is
        // ceil(10 × √2) = 15.
        float normalizedTime = timeRemaining / 3600f;
        int result = (int)Mathf.Ceil(baseCost 
                                   * Mathf.Pow(normalizedTime, 
                                               expCost ));
        return result;
    }

	private void trackNavAction(string actionStr, string elementName, string origin)
	{
		// The event is always sent with "shop" as the navigation element, along with the item
		// name, origin and result.
		Managers.Analytics.SendBasicEvent("nav_actions", new Dictionary<string, object>{
			{"nav_element_name", "shop"},
			{"sub_nav_element_name", elementName},
			{"origin", origin},
			{"result", actionStr}
		});
	}
}

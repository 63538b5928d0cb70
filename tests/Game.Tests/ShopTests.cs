/*
 * Exercises the store, item and IAP managers against GameHost's recorded server. It covers coin
 * purchases, refusals that send nothing, recharges, store refresh, item use and the Google billing
 * path. Tests that end in a reward presentation first register the RewardPopup prefab. Static
 * GoogleIAB switches are reset in finally so they cannot carry into later tests. Player-facing
 * messages are checked by searching live MessagePopup objects with Shown.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	[Fact]
	public void BuyItem_WithCoinsSendsItemCostAndTypeTakesTheReplyAndBroadcastsStorePurchase()
	{
		GameHost.Boot();
		// Provided before buying so the reward presentation after a successful purchase has its
		// prefab; the zero exception count at the end covers any missing part.
		TestPrefabs.ProvideRewardPopup();
		ServiceStoreItemData item = Managers.Store.GetStoreItemByID(1), bought = null;
		_MessengerCallbacks.Callback<ServiceStoreItemData> listener = i => bought = i;
		// Removed in finally so the listener cannot outlive this test and capture later purchases.
		Messenger<ServiceStoreItemData>.AddListener("STORE_PURCHASE", listener);
		try { Assert.True(GameHost.Call<PurchasableItemResponse>(cb => Managers.Store.BuyItem(item, "shop", cb)).Response.Result); }
		finally { Messenger<ServiceStoreItemData>.RemoveListener("STORE_PURCHASE", listener); }
		Assert.Same(item, bought);
		Assert.Equal(4500, Managers.Player.SoftCurrency);
		var form = GameHost.Server.LastForm("buyStoreItem");
		// The form carries the item id, the cost the client expects and the cost type, all as
		// strings.
		Assert.Equal(("1", "500", "2"), (form["item_id"], form["expected_cost"], form["cost_type"]));
		// Deck entry 11 now holds card ID 3, taken from the purchase reply.
		Assert.Equal(3, Managers.Deck.GetCard(11).CardID);
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	[Fact]
	public void BuyItem_TooFewCoinsSaysSoAndSendsNothing()
	{
		GameHost.Boot();
		// Counted per request name, so the final check shows the refusal happened on the client
		// before any request was sent.
		int sent = GameHost.Sent("buyStoreItem");
		var r = GameHost.Call<PurchasableItemResponse>(cb => Managers.Store.BuyItem(Managers.Store.GetStoreItemByID(3), "shop", cb));
		Assert.False(r.Response.Result);
		// RunUntil fails with "no message" if the refusal text never appears in a popup.
		GameHost.RunUntil(() => Shown("Not enough coins to buy this item."), "no message");
		Assert.Equal(sent, GameHost.Sent("buyStoreItem"));
	}

	[Fact]
	public void Recharge_FillsEnergyAndStaminaFromTheReply()
	{
		GameHost.Boot();
		PlayerManager p = Managers.Player;
		// Both timers must be running first, or the zero checks below would pass without any
		// recharge.
		Assert.True(p.EnergyRechargeTimeLeft > 0 && p.StaminaRechargeTimeLeft > 0);
		// RechargeEnergy takes no callback, so completion is detected by polling until energy
		// reaches its maximum.
		Managers.Store.RechargeEnergy();
		GameHost.RunUntil(() => p.Energy == p.MaxEnergy, "energy not recharged");
		Assert.Equal(0, p.EnergyRechargeTimeLeft);
		Managers.Store.RechargeStamina();
		GameHost.RunUntil(() => p.Stamina == p.MaxStamina, "stamina not recharged");
		Assert.Equal(0, p.StaminaRechargeTimeLeft);
	}

	[Fact]
	public void RefreshStore_SendsGuyStoreDataAndAnswersFromTheNewItems()
	{
		GameHost.Boot();
		var before = Managers.Store.GetAllItems();
		int sent = GameHost.Sent("guyStoreData");
		Assert.True(GameHost.Call<GetStoreDataResponse>(cb => Managers.Store.Refresh(cb)).Response.Result);
		Assert.Equal(sent + 1, GameHost.Sent("guyStoreData"));
		// Refresh swaps in a new item collection instead of changing the old one in place, which
		// NotSame checks.
		Assert.NotSame(before, Managers.Store.GetAllItems());
		Assert.Equal(5, Managers.Store.GetAllItems().Count);
		Assert.Equal("Harbor Pack", Managers.Store.GetStoreItemByID(2).Name);
		Assert.Equal(500, Managers.Store.MinimumItemCost()); // premium and IAP items left out
	}

	[Fact]
	public void UseItem_SendsItemAndNumberAndTheItemsFollowTheReply()
	{
		GameHost.Boot();
		Managers.Items.UseItem(1, 1);
		GameHost.RunUntil(() => Managers.Items.GetUserItem(1) == null, "the items did not follow the reply");
		var form = GameHost.Server.LastForm("useItem");
		Assert.Equal(("1", "1"), (form["item_id"], form["number"]));
		Assert.Equal(3, Managers.Items.GetNumItem(3));
	}

	[Fact]
	public void UseItem_UnknownItemGetsResultFalseAndKeepsTheItems()
	{
		GameHost.Boot();
		Managers.Items.UseItem(0, 1); // ItemsPopup before any item was shown
		// The unknown id gets a false result whose message is shown, and the three user items are
		// left as they were.
		GameHost.RunUntil(() => Shown("Unknown item_id: 0"), "no result message");
		Assert.Equal(3, Managers.Items.GetAllUserItems().Count);
	}

	[Fact]
	public void IAPRefreshItems_ListsTheStoreProductsWithBillingPrices()
	{
		GameHost.Boot();
		var before = Managers.IAP.Items;
		Managers.IAP.RefreshItems();
		// RefreshItems also replaces the list; the products and their price strings are read from
		// billing.
		Assert.NotSame(before, Managers.IAP.Items);
		Assert.Equal(new[] { "gems_small", "gems_large" }, Managers.IAP.Items.Select(i => i.ProductID));
		Assert.Equal("$0.99", Managers.IAP.getBundleCost("gems_large"));
	}

	[Fact]
	public void IAPPurchase_UnpaidFailsAndGrantsNothing()
	{
		GameHost.Boot();
		// Gems and the verifyPurchase count are captured to show an unpaid purchase neither
		// reaches verification nor changes the balance.
		int gems = Managers.Player.HardCurrency, sent = GameHost.Sent("verifyPurchase");
		var r = GameHost.Call<PurchasableItemResponse>(cb => Managers.Store.BuyItem(Managers.Store.GetStoreItemByID(4), "shop", cb));
		Assert.False(r.Response.Result);
		// Ten extra frames give any late verify request time to appear before the count is
		// compared.
		GameHost.Run(10);
		Assert.Equal(sent, GameHost.Sent("verifyPurchase"));
		Assert.Equal(gems, Managers.Player.HardCurrency);
	}

	[Fact]
	public void IAPPurchase_PaidSendsTheReceiptToVerifyAndGrantsTheReply()
	{
		GameHost.Boot();
		TestPrefabs.ProvideRewardPopup();
		// Makes billing purchases succeed for this call only; the reset in finally keeps other
		// tests unpaid.
		GoogleIAB.TestPurchasesSucceed = true;
		PurchasableItemResponse r;
		try { r = GameHost.Call<PurchasableItemResponse>(cb => Managers.Store.BuyItem(Managers.Store.GetStoreItemByID(4), "shop", cb)); }
		finally { GoogleIAB.TestPurchasesSucceed = false; }
		var form = GameHost.Server.LastForm("verifyPurchase");
		// The billing receipt and signature are forwarded in the form together with the platform
		// name.
		Assert.Contains("Droid", form["platform"]);
		Assert.Contains("\"productId\":\"gems_small\"", form["receipt_data"]);
		Assert.StartsWith("test-signature-", form["signature"]);
		// StoreManager's listener hands the verifyPurchase reply to the purchase callback.
		Assert.Equal((true, 4, 100), (r.Response.Result, ((VerifyPurchaseResponse)r).item_id, r.hc));
		Assert.Equal(200, Managers.Player.HardCurrency);
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	[Fact]
	public void IAPPurchase_TaskAffinityErrorVerifiesTheOwnedPurchaseFromTheInventory()
	{
		GameHost.Boot();
		TestPrefabs.ProvideRewardPopup();
		// Simulates the billing error path, where the store is expected to find the owned purchase
		// in the inventory and verify that instead.
		GoogleIAB.TestTaskAffinityError = true;
		PurchasableItemResponse r;
		try { r = GameHost.Call<PurchasableItemResponse>(cb => Managers.Store.BuyItem(Managers.Store.GetStoreItemByID(4), "shop", cb)); }
		finally { GoogleIAB.TestTaskAffinityError = false; }
		Assert.Contains("\"productId\":\"gems_small\"", GameHost.Server.LastForm("verifyPurchase")["receipt_data"]);
		Assert.Equal((true, 4, 200), (r.Response.Result, ((VerifyPurchaseResponse)r).item_id, Managers.Player.HardCurrency));
	}


	/// <summary>
	/// True when any active MessagePopup shows exactly this text; FindObjectsOfType skips inactive
	/// objects.
	/// </summary>
	static bool Shown(string text)
	{
		return Object.FindObjectsOfType<MessagePopup>().Any(p => p.Message.text == text);
	}
}

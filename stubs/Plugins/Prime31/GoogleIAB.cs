// Stand-in for Prime31 Google IAB: billing answers unpaid. Events arrive on the next frame (from a hidden GoogleIABManager object).
// TEST HOOK: GoogleIAB.TestPurchasesSucceed (default false, set only by code, e.g. a test) makes purchaseProduct succeed;
// GoogleIAB.TestTaskAffinityError (default false) makes purchaseProduct own the product and fail with billing's task-affinity error;
// otherwise every purchase raises purchaseFailedEvent. queryInventory answers a GoogleSkuInfo per requested sku and the owned purchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId, originalJson, signature;
	public override string ToString() { return "<GooglePurchase> productId: " + productId; }
}

public class GoogleSkuInfo
{
	public string productId, price = "$0.99";
	public override string ToString() { return "<GoogleSkuInfo> productId: " + productId + ", price: " + price; }
}

public static class GoogleIAB
{
	public static bool TestPurchasesSucceed, TestTaskAffinityError;
	public const string UnpaidError = "Purchase failed: billing is not available (stand-in)";
	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
	static int orders;

	public static void enableLogging(bool shouldEnable) { }
	public static void init(string publicKey) { GoogleIABManager.Post(() => GoogleIABManager.billingSupportedEvent?.Invoke()); }
	public static void unbindService() { }

	public static void queryInventory(string[] skus)
	{
		var infos = new List<GoogleSkuInfo>();
		foreach (var s in skus) infos.Add(new GoogleSkuInfo { productId = s });
		GoogleIABManager.Post(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(owned.Values), infos));
	}

	public static void purchaseProduct(string sku)
	{
		if (!TestPurchasesSucceed && !TestTaskAffinityError) { GoogleIABManager.Post(() => GoogleIABManager.purchaseFailedEvent?.Invoke(UnpaidError)); return; }
		int n = ++orders;
		var p = new GooglePurchase { productId = sku, signature = "test-signature-" + n,
			originalJson = "{\"orderId\":\"test-order-" + n + "\",\"productId\":\"" + sku + "\",\"purchaseToken\":\"test-token-" + n + "\"}" };
		owned[sku] = p;
		if (TestTaskAffinityError) { GoogleIABManager.Post(() => GoogleIABManager.purchaseFailedEvent?.Invoke("Null data in IAB result (response: -1002:Bad response received)")); return; }
		GoogleIABManager.Post(() => { GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke(p.originalJson, p.signature); GoogleIABManager.purchaseSucceededEvent?.Invoke(p); });
	}

	public static void consumeProduct(string sku)
	{
		if (owned.Remove(sku, out var p)) GoogleIABManager.Post(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(p));
		else GoogleIABManager.Post(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku));
	}

	public static void consumeProducts(string[] skus) { foreach (var s in skus) consumeProduct(s); }
}

public class GoogleIABManager : MonoBehaviour
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, purchaseFailedEvent, consumePurchaseFailedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;

	static readonly Queue<Action> pending = new Queue<Action>();
	static GoogleIABManager instance;

	internal static void Post(Action a)
	{
		pending.Enqueue(a);
		if (instance == null) { var go = new GameObject("GoogleIABManager"); DontDestroyOnLoad(go); instance = go.AddComponent<GoogleIABManager>(); }
	}

	void OnDestroy() { if (instance == this) pending.Clear(); }
	void Update() { for (int n = pending.Count; n > 0; n--) pending.Dequeue()(); }
}

/*
 * Google Play purchase manager built on the GoogleIAB library, whose static events are bound in
 * OnEnable and unbound in OnDisable. Startup initialises billing with the public key. The
 * billing-supported event refreshes items, which queries store inventory until each store item
 * with a product ID has a price or the retry budget runs out. A purchase goes through
 * purchaseProduct; the awaiting-verification event then sends data and signature to the service,
 * the base class handles the reply, and the success event consumes the product. Inventory results
 * also verify and consume any purchases already owned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using System.Diagnostics;

/// <summary>
/// Tyrant Google IAP Manager implementation.
/// </summary>
[AddComponentMenu("Tyrant/Managers/IAP Droid Manager")]
public class IAPDroidManager : IAPManager, IPurchaseManager 
{
    // constants
    private const string TASK_AFFINITY_ERROR = "Null data in IAB result (response: -1002:Bad response received)";

    /// <summary>
    /// Retry budget: RefreshItems sets it to 2, and each CheckPurchaseIdentifiers call subtracts 1.
    /// </summary>
    private int queryAttempts;

    /// <summary>
    /// SKU details from the last successful inventory query. It is null before one arrives and
    /// after billing is unsupported or reset, and Purchase refuses while it is null.
    /// </summary>
    private List<GoogleSkuInfo> _products;

    public bool CanMakePayments
    {
        get { return true; }
    }
   
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static library events from calling
    /// a disabled or destroyed manager.
    /// </summary>
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }
    
    // constructors - interface
    public override void Startup()
    {
        UnityEngine.Debug.Log("Google IAB starting...");

        GoogleIAB.enableLogging(AppInfo.DevMode);
        GoogleIAB.init(AppInfo.IAPAndroidPublicKey);

        UnityEngine.Debug.Log("Google IAB started");

        _isTransactionPending = false;
        _status = TManagerStatus.Started;
    }
    
    public override void Shutdown()
    {
        UnityEngine.Debug.Log("Google IAB shutting down...");

        GoogleIAB.unbindService();

        UnityEngine.Debug.Log("Google IAB shutdown...");

        _status = TManagerStatus.Shutdown;
    }
    
    // methods - Items
    public void RefreshItems()
    {
        queryAttempts = 2;
        CheckPurchaseIdentifiers();
    }

    protected override void CheckPurchaseIdentifiers()
    {
        if (_status != TManagerStatus.Started)
        {
            UnityEngine.Debug.LogWarning("iap manager not started");
            return;
        }

        // Rebuilt on each call; items with a product ID are listed even when no matching SKU is
        // known yet.
        _purchaseItems = new List<ServiceStoreItemData>();
        bool hasMissingItems = false;
        List<ServiceStoreItemData> allItems = Managers.Store.GetAllItems();
        
        foreach (ServiceStoreItemData item in allItems)
        {
            if (!string.IsNullOrEmpty(item.ProductID))
            {
                _purchaseItems.Add(item);
                GoogleSkuInfo product = null;
                if (_products != null)
                {
                    product = _products.Find(s => s.productId == item.ProductID);
                }

                if (product != null)
                {
                    UnityEngine.Debug.Log("mapping identifier: " + item.ProductID);
                    // Copies the SKU price onto the item, which getBundleCost later returns.
                    item.PurchasePrice = product.price;
                }
                else
                {
                    hasMissingItems = true;
                }
            }
        }

        UnityEngine.Debug.Log("total purchase identifiers received: " + _purchaseItems.Count);
        queryAttempts--;
        // Trace: the first check after RefreshItems finds no SKUs, drops the budget to 1 and
        // queries. The success event rechecks at 0 and queries again only if something is still
        // missing, and the next check at -1 stops. So at most two inventory queries follow each
        // RefreshItems.
        if (hasMissingItems && queryAttempts >= 0)
        {
            // Every listed identifier is queried, not only the ones missing a SKU.
            string[] identifiers = new string[_purchaseItems.Count];
            int index = 0;
            foreach (ServiceStoreItemData item in _purchaseItems)
            {
                identifiers[index] = item.ProductID;
                index++;
            }
            UnityEngine.Debug.Log("querying google play inventory for identifiers");
            GoogleIAB.queryInventory(identifiers);
            return;
        }

        // Reached when nothing is missing or the budget is spent, so items can be announced with
        // some prices unset.
        if (_purchaseItems.Count > 0)
        {
            Messenger.Broadcast("IAP_ITEMS_UPDATED");
        }
    }

    // methods
    public void Purchase(string identifier)
    {
        // Requires at least one SKU from inventory. The pending flag is set before the library
        // call and cleared by the success, failure or reset paths.
        if (this._products != null && this._products.Count > 0)
        {
            UnityEngine.Debug.Log("preparing to purchase product: " + identifier);
            _isTransactionPending = true;
            GoogleIAB.purchaseProduct(identifier);
            Managers.Analytics.StartSale(identifier, 1);
        }
        else
        {            
            Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", "No products found.");
        }
    }
    
    // events

    /// <summary>
    /// Receipt-only verification is not used on this platform.
    /// </summary>
    protected override void VerifyPurchase(string platform, string receiptData)
    {
        UnityEngine.Debug.LogError("Wrong verification for this platform");
    }

    protected override void VerifyPurchase(string platform, string receiptData, string signature)
    {
        StartCoroutine(Service.VerifyPurchase(platform, receiptData, signature, OnReceiptVerified));
    }

    private void billingSupportedEvent()
    {
        UnityEngine.Debug.Log("billingSupportedEvent");
        
        // Startup only calls init; the first item refresh happens here, once billing reports
        // support.
        RefreshItems();
        Messenger.Broadcast("IAP_INITIALIZED");
    }
    
    private void billingNotSupportedEvent( string error )
    {
        UnityEngine.Debug.Log("billingNotSupportedEvent: " + error);
        _products = null;
    }
    
    private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        UnityEngine.Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
        Prime31.Utils.logObject(purchases);
        Prime31.Utils.logObject(skus);
        // The SKUs are stored before the recheck so the check can map prices and decide whether
        // another query is needed.
        _products = skus;
        
        CheckPurchaseIdentifiers();

        // Each purchase still owned is sent for verification, and then all of them are consumed in
        // one batch call without waiting for the verification replies.
        if (purchases.Count > 0)
        {
            UnityEngine.Debug.Log("sku's to consume found");
            string[] skusToConsume = new string[purchases.Count];
            int index = 0;
            foreach (GooglePurchase purchase in purchases)
            {
                UnityEngine.Debug.Log("consuming sku: " + purchase.productId + "");
                skusToConsume[index] = purchase.productId;
                VerifyPurchase("Droid", purchase.originalJson, purchase.signature);
                index++;
            }
            GoogleIAB.consumeProducts(skusToConsume);
        }
    }
    
    private void queryInventoryFailedEvent( string error )
    {
        UnityEngine.Debug.Log("queryInventoryFailedEvent: " + error);
        // Items are announced even after a failed query, using the list as last built.
        Messenger.Broadcast("IAP_ITEMS_UPDATED");
    }
    
    private void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    {
        UnityEngine.Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        // This hands the purchase to the service; success or failure is reported by
        // OnReceiptVerified in the base class.
        VerifyPurchase("Droid", purchaseData, signature);
    }

    private void purchaseSucceededEvent( GooglePurchase purchase )
    {
        UnityEngine.Debug.Log("purchaseSucceededEvent: " + purchase);
        
        _isTransactionPending = false;

        GoogleIAB.consumeProduct(purchase.productId);
    }
    
    private void purchaseFailedEvent( string error )
    {
        UnityEngine.Debug.Log("purchaseFailedEvent: " + error);

        _isTransactionPending = false;

        // Only this exact message takes the reset path; any other error is reported to listeners
        // and analytics as a failed sale.
        if (error == TASK_AFFINITY_ERROR)
        {
            // After the reset, the inventory query verifies the owned purchase and broadcasts IAP_PURCHASE_SUCCESS with its reply.
            _products = null;
            this.Reset();
        }
        else
        {
            Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", error);
            Managers.Analytics.FinishSaleFailed(error);
        }
    }

    private void consumePurchaseSucceededEvent( GooglePurchase purchase )
    {
        UnityEngine.Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }
    
    private void consumePurchaseFailedEvent( string error )
    {
        UnityEngine.Debug.Log("consumePurchaseFailedEvent: " + error);
    }

    public override void Reset()
    {
        // Unbinding and calling init again after base.Reset restarts the billing connection, and
        // the pending flag is cleared once more afterwards.
        base.Reset();

        GoogleIAB.unbindService();
        GoogleIAB.init(AppInfo.IAPAndroidPublicKey);

        _isTransactionPending = false;
    }

    /// <summary>
    /// The explicit interface members forward to the public base-class members.
    /// </summary>
    string IPurchaseManager.getBundleCost(string bundle_id)
    {
        return getBundleCost(bundle_id);
    }

    List<ServiceStoreItemData> IPurchaseManager.Items
    {
        get
        {
            return this.Items;
        }
    }

    bool IPurchaseManager.IsTransactionPending
    {
        get
        {
            return this.IsTransactionPending;
        }
    }
}

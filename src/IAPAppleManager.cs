/*
 * Apple-side purchase manager. Startup resets the purchase throttle and the pending flag, marks
 * the manager started, and builds the purchasable list from every store item with a product ID,
 * broadcasting IAP_ITEMS_UPDATED when that list is non-empty. Purchase enforces a minimum gap
 * between attempts. Receipts go to the service without a signature, and the reply is handled by
 * the base class's OnReceiptVerified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using System.Diagnostics;

/// <summary>
/// Tyrant Apple IAP Manager
/// </summary>
[AddComponentMenu("Tyrant/Managers/IAP Apple Manager")]
public class IAPAppleManager : IAPManager, IPurchaseManager
{
    private const int purchaseBufferDuration = 5; // the minimum amount of time between purchase attempts
    private long lastPurchaseAttemptTime;

    private int queryAttempts;

    // accessors
    public bool CanMakePayments
    {
        get { return true; }
    }

    // constructors - interface
    public override void Startup()
    {
        lastPurchaseAttemptTime = 0;
        _isTransactionPending = false;
        // Status must be Started before RefreshItems runs, since CheckPurchaseIdentifiers returns
        // early otherwise.
        _status = TManagerStatus.Started;
        RefreshItems();
    }

    public override void Shutdown()
    {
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

        // The list is rebuilt from scratch on each call, so items removed from the store drop out.
        _purchaseItems = new List<ServiceStoreItemData>();
        bool hasMissingItems = false;
        List<ServiceStoreItemData> allItems = Managers.Store.GetAllItems();
        ServiceStoreItemData item;
        for (int i = 0; i < allItems.Count; i++)
        {
            item = allItems[i];
            if (!string.IsNullOrEmpty(item.ProductID))
            {
                _purchaseItems.Add(item);
            }
        }

        UnityEngine.Debug.Log("total purchase identifiers received: " + _purchaseItems.Count);
        queryAttempts--;
        if (hasMissingItems && queryAttempts >= 0)
        {
            return;
        }

        if (_purchaseItems.Count > 0)
        {
            Messenger.Broadcast("IAP_ITEMS_UPDATED");
        }
    }

    // methods
    public void Purchase(string identifier)
    {
        // Example: with the last attempt at 100 and now at 103, the gap is 3 < 5, so the call
        // fails with "Too Soon." and the timestamp stays 100; at 105 it passes and the timestamp
        // becomes 105. Because Startup sets it to 0, attempts made while GameTime.seconds is below
        // 5 are refused.
        if (DorvaDex.AbstractManagers.GameTime.seconds - lastPurchaseAttemptTime < purchaseBufferDuration)
        {
            Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", "Too Soon.");
            return;
        }

        lastPurchaseAttemptTime = DorvaDex.AbstractManagers.GameTime.seconds;
    }

    // events
    /// <summary>
    /// Sends the receipt data to the service for verification.
    /// The result is handled in super(IAPManager) -> OnReceiptVerified.
    /// </summary>
    protected override void VerifyPurchase(string platform, string receiptData)
    {
        // Only the receipt is sent; the signature overload below only logs an error on this
        // platform.
        StartCoroutine(Service.VerifyPurchase(platform, receiptData, OnReceiptVerified));
    }

    protected override void VerifyPurchase(string platform, string receiptData, string signature)
    {
        UnityEngine.Debug.LogError("Wrong verification for this platform");
    }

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

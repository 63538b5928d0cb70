/*
 * Shared base for platform purchase managers. It keeps the purchasable item list and the
 * pending-transaction flag, both filled or set by subclasses, and handles the service's
 * receipt-verification reply. Subclasses start verification and pass OnReceiptVerified as its
 * callback, which turns the result into IAP_PURCHASE_SUCCESS or IAP_PURCHASE_FAILED broadcasts
 * plus analytics events.
 */
using System.Collections.Generic;
using UnityEngine;

using DorvaDex.Data;
using static DorvaDex.AbstractManagers;

/// <summary>
/// Base for platform specific purchase managers.
/// </summary>
public abstract class IAPManager : GameManager
{
    protected List<ServiceStoreItemData> _purchaseItems;

    protected bool _isTransactionPending;

    /// <summary>
    /// Platform specific item update implementation.
    /// </summary>
    protected abstract void CheckPurchaseIdentifiers();

    /// <summary>
    /// Platform specific verification implementation.
    /// </summary>
    protected abstract void VerifyPurchase( string platform, string receiptData );
    protected abstract void VerifyPurchase(string platform, string receiptData, string signature);

    /// <summary>
    /// List of purchasable items.
    /// </summary>
    public List<ServiceStoreItemData> Items
    {
        // Null until a subclass's CheckPurchaseIdentifiers first runs.
        get { return _purchaseItems; }
    }

    public bool IsTransactionPending
    {
        get { return _isTransactionPending; }
    }

    // events
    protected virtual void OnReceiptVerified( VerifyPurchaseResponse response )
    {
        // On success the broadcast comes first, followed by payment and AdX analytics; the
        // sale-finish event is skipped when AppInfo.IsAmazonBuild is set. On failure the server's
        // result message becomes the failure reason.
        if (response.Response.Result)
        {
            Messenger<VerifyPurchaseResponse>.Broadcast("IAP_PURCHASE_SUCCESS", response);
            Managers.Analytics.SendPaymentEvent(response.gross_amount, response.currency_code);
            Managers.Analytics.SendSimpleAdXEvent(response.product_id, response.quantity_purchased, string.Empty);
            if (!AppInfo.IsAmazonBuild)
                Managers.Analytics.FinishSaleSuccess(response.transaction_id, response.purchase_type, response.hc, response.sc, response.sc2);
        }
        else
        {
            Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", response.Response.ResultMessage);
            Managers.Analytics.FinishSaleFailed(response.Response.ResultMessage);
        }

    }

    public virtual void Reset()
    {
        this._isTransactionPending = false;
    }

    public string getBundleCost(string bundle_id)
    {
        // Returns the price of the first item whose ProductID matches, or an empty string when the
        // list is null or nothing matches.
        if (Items != null)
        {
            // there shouldn't be more than a few bundles (<5) so iterating over the list should be fine.
            foreach (ServiceStoreItemData item in Items)
            {
                if (item.ProductID == bundle_id)
                {
                    return item.PurchasePrice;
                }
            }
        }
        return string.Empty;
    }
}

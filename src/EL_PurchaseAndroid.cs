/*
 * Adapts an Android billing plugin to the EL_IPurchase interface. Initialize subscribes private
 * handlers to the IABAndroidManager events and starts the plugin, and the handlers pass results on
 * to static EL_Purchase callbacks. Purchase, restore and test requests go straight to IABAndroid.
 * The signature-verified handler parses the JSON order list and reports an order only when
 * EL_Purchase.IsUpdateOrder returns true for it. Terminate undoes Initialize: it stops the service
 * and removes every handler that Initialize added.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


public class EL_PurchaseAndroid : EL_IPurchase
{
    /// <summary>
    /// Only OnBillingSupported sets this, so IsPayment reports false until that event has arrived.
    /// </summary>
    private bool    mIsPayment;
    
    
    public EL_PurchaseAndroid()
    {
        mIsPayment = false;
    }

    /// <summary>
    /// The handlers are attached before init and the availability check, so an event raised in
    /// reply to those calls reaches them. Calling this twice adds each handler twice.
    /// </summary>
    public void Initialize(string iPublicKey)
    {
        IABAndroidManager.billingSupportedEvent          += OnBillingSupported;
        IABAndroidManager.purchaseSucceededEvent         += OnPurchaseSucceeded;
        IABAndroidManager.purchaseSignatureVerifiedEvent += OnPurchaseSignatureVerified;
        IABAndroidManager.purchaseCancelledEvent         += OnPurchaseCancelled;
        IABAndroidManager.purchaseRefundedEvent          += OnPurchaseRefunded;
        IABAndroidManager.purchaseFailedEvent            += OnPurchaseFailed;
        IABAndroidManager.transactionsRestoredEvent      += OnTransactionsRestored;
        IABAndroidManager.transactionRestoreFailedEvent  += OnTransactionRestoreFailed;
        IABAndroid.init(iPublicKey);
        IABAndroid.startCheckBillingAvailableRequest();
    }

    public void Terminate()
    {
        IABAndroid.stopBillingService();
        IABAndroidManager.billingSupportedEvent          -= OnBillingSupported;
        IABAndroidManager.purchaseSucceededEvent         -= OnPurchaseSucceeded;
        IABAndroidManager.purchaseSignatureVerifiedEvent -= OnPurchaseSignatureVerified;
        IABAndroidManager.purchaseCancelledEvent         -= OnPurchaseCancelled;
        IABAndroidManager.purchaseRefundedEvent          -= OnPurchaseRefunded;
        IABAndroidManager.purchaseFailedEvent            -= OnPurchaseFailed;
        IABAndroidManager.transactionsRestoredEvent      -= OnTransactionsRestored;
        IABAndroidManager.transactionRestoreFailedEvent  -= OnTransactionRestoreFailed;
    }
    
    public bool IsPayment()
    {
        return mIsPayment;
    }

    /// <summary>
    /// No product list is kept on this path. The IDs are ignored, and EL_Purchase is told at once
    /// that the list has been received.
    /// </summary>
    public void SetProducts(string[] iProductIDs)
    {
        EL_Purchase.OnProductListReceived();
    }

    public bool IsProducts()
    {
        return true;
    }

    public bool IsProduct(string iProductID)
    {
        return true;
    }

    /// <summary>
    /// Returns true as soon as the request is handed to the plugin. The outcome comes back later
    /// through the event handlers.
    /// </summary>
    public bool PurchaseProduct(string iProductID)
    {
        IABAndroid.purchaseProduct(iProductID);
        return true;
    }

    public void RestoreTransactions()
    {
        IABAndroid.restoreTransactions();
    }

    public void TestPurchaseProduct()
    {
        IABAndroid.testPurchaseProduct();
    }

    public void TestRefundedProduct()
    {
        IABAndroid.testRefundedProduct();
    }

    private void OnBillingSupported(bool iIsSupported)
    {
        mIsPayment = iIsSupported;
    }

    private void OnPurchaseSucceeded(string iProductID)
    {
    }

    private void OnPurchaseSignatureVerified(string iSignData, string iSignature)
    {
        // iSignData is JSON holding an "orders" array. A null result or a missing array drops the
        // whole payload. An order that is null or lacks orderId, productId or purchaseState is
        // skipped on its own.
        Dictionary<string, object> lDictionary = (Dictionary<string, object>)MiniJSON.Json.Deserialize(iSignData);
        
        if (lDictionary == null)
            return;

        if (!lDictionary.ContainsKey("orders"))
            return;

        List<object> lList = (List<object>)lDictionary["orders"];

        if (lList == null)
            return;

        foreach (object lObject in lList)
        {
            if (lObject == null)
                continue;

            Dictionary<string, object> lPurchaseDictionary = (Dictionary<string, object>)lObject;

            if (!lPurchaseDictionary.ContainsKey("orderId"))
                continue;

            if (!lPurchaseDictionary.ContainsKey("productId"))
                continue;

            if (!lPurchaseDictionary.ContainsKey("purchaseState"))
                continue;
            
            string lOrderID      = (string)lPurchaseDictionary["orderId"];
            string lProductID    = (string)lPurchaseDictionary["productId"];
            // MiniJSON yields whole numbers as long. The boxed value must be unboxed to long
            // before it is narrowed, because a direct unbox to int would throw.
            int    lPurchaseState = (int)   (long)lPurchaseDictionary["purchaseState"];

            if (lOrderID == null)
                continue;

            // IsUpdateOrder is a delegate that another component assigns. While it is unset, no
            // order is reported.
            if (EL_Purchase.IsUpdateOrder == null)
                continue;

            // Only a new order, or an order whose state differs from the one last recorded, gets
            // through. For example, a second delivery of order A with state 0 is dropped, and a
            // later delivery with state 2 is reported.
            if (!EL_Purchase.IsUpdateOrder(lOrderID, lPurchaseState))
                continue;

            // States 0, 1 and 2 go to the succeeded, cancel-refunded and refunded callbacks. Any
            // other state is still recorded by IsUpdateOrder but reported to no one.
            switch (lPurchaseState)
            {
            case 0: EL_Purchase.OnPurchaseSucceeded     (lProductID); break;
            case 1: EL_Purchase.OnPurchaseCancelRefunded(lProductID); break;
            case 2: EL_Purchase.OnPurchaseRefunded      (lProductID); break;
            }
        }
    }

    private void OnPurchaseCancelled(string iProductID)
    {
        EL_Purchase.OnPurchaseCancelled(iProductID);
    }

    private void OnPurchaseRefunded(string iProductID)
    {
    }

    private void OnPurchaseFailed(string iProductID)
    {
        EL_Purchase.OnPurchaseFailed(iProductID);
    }

    private void OnTransactionsRestored()
    {
        EL_Purchase.OnTransactionsRestored();
    }

    private void OnTransactionRestoreFailed(string iMessage)
    {
        EL_Purchase.OnTransactionRestoreFailed(iMessage);
    }
}

// Stand-in for the Android in-app billing plug-in (IABAndroid, IABAndroidManager) and the iOS StoreKit manager.
// Billing is supported; every request is answered on a later frame, through the manager object, as "not paid"
// (purchaseFailedEvent). Only a test's own call to SetNextAnswer makes the next answer a signed order.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
    static readonly List<string[]> sAnswers = new List<string[]>();
    static string sNextOrderID, sNextProductID;
    static int sNextState;

    /// <summary>
    /// Test hook: the next purchase or test request is answered with this order in this state (0 paid, 2 refunded)
    /// instead of "not paid".
    /// </summary>
    public static void SetNextAnswer(string orderId, string productId, int purchaseState)
    {
        sNextOrderID = orderId;
        sNextProductID = productId;
        sNextState = purchaseState;
    }

    /// <summary>Hands over the answers queued before this call (the event's name, then its arguments); the manager raises them.</summary>
    internal static string[][] TakeAnswers()
    {
        string[][] lAnswers = sAnswers.ToArray();
        sAnswers.Clear();
        return lAnswers;
    }

    public static void init(string publicKey) { sAnswers.Clear(); }
    public static void startCheckBillingAvailableRequest() { sAnswers.Add(new[] { "billingSupported" }); }
    public static void stopBillingService() { sAnswers.Clear(); }
    public static void purchaseProduct(string productId) { Answer(productId); }
    public static void testPurchaseProduct() { Answer("android.test.purchased"); }
    public static void testRefundedProduct() { Answer("android.test.refunded"); }
    public static void restoreTransactions() { sAnswers.Add(new[] { "transactionsRestored" }); }

    static void Answer(string productId)
    {
        if (sNextOrderID == null)
        {
            sAnswers.Add(new[] { "purchaseFailed", productId });
            return;
        }
        string lData = System.Text.Json.JsonSerializer.Serialize(new
        {
            orders = new[] { new { orderId = sNextOrderID, productId = sNextProductID, purchaseState = sNextState } }
        });
        sNextOrderID = null;
        sAnswers.Add(new[] { "purchaseSignatureVerified", lData, "signature" });
    }
}

public class IABAndroidManager : MonoBehaviour
{
    public static event Action<bool> billingSupportedEvent = delegate { };
    public static event Action<string> purchaseSucceededEvent = delegate { };
    public static event Action<string, string> purchaseSignatureVerifiedEvent = delegate { };
    public static event Action<string> purchaseCancelledEvent = delegate { };
    public static event Action<string> purchaseRefundedEvent = delegate { };
    public static event Action<string> purchaseFailedEvent = delegate { };
    public static event Action transactionsRestoredEvent = delegate { };
    public static event Action<string> transactionRestoreFailedEvent = delegate { };

    private void Update()
    {
        foreach (string[] lAnswer in IABAndroid.TakeAnswers())
        {
            switch (lAnswer[0])
            {
            case "billingSupported": billingSupportedEvent(true); break;
            case "transactionsRestored": transactionsRestoredEvent(); break;
            case "purchaseFailed": purchaseFailedEvent(lAnswer[1]); break;
            case "purchaseSignatureVerified": purchaseSignatureVerifiedEvent(lAnswer[1], lAnswer[2]); break;
            }
        }
    }
}

public class StoreKitManager : MonoBehaviour
{
}

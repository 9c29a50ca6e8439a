// Stand-in for Prime31's GoogleIABManager: the object the billing service reports its answers to, raised as static events.
using System;
using UnityEngine;

/// <summary>
/// Raises the billing events. On a device the billing service calls in with its answers; here GoogleIAB does.
/// </summary>
public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    internal static void billingSupported()
    {
        if (billingSupportedEvent != null)
            billingSupportedEvent();
    }

    internal static void purchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseSucceededEvent != null)
            purchaseSucceededEvent(purchase);
    }

    internal static void purchaseFailed(string error)
    {
        if (purchaseFailedEvent != null)
            purchaseFailedEvent(error);
    }

    /// <summary>The app starts afresh: nothing listens any more.</summary>
    internal static void Reset()
    {
        billingSupportedEvent = null;
        purchaseSucceededEvent = null;
        purchaseFailedEvent = null;
    }
}

/// <summary>A purchase the store has been paid for.</summary>
public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased,
        Canceled,
        Refunded
    }

    internal GooglePurchase(string productId, string developerPayload)
    {
        this.productId = productId;
        this.developerPayload = developerPayload;
        orderId = Guid.NewGuid().ToString();
        purchaseState = GooglePurchaseState.Purchased;
    }

    public string orderId { get; private set; }
    public string productId { get; private set; }
    public string developerPayload { get; private set; }
    public GooglePurchaseState purchaseState { get; private set; }
}

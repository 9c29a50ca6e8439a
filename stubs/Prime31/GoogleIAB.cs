// Stand-in for Prime31's Google Play in-app billing plugin (GoogleIAB): the store's billing service on the device.
using UnityEngine;

/// <summary>
/// Google Play billing. Each call is logged and answered through GoogleIABManager's events: billing is supported,
/// and a purchase is refused as unpaid unless a test has had the store take the payment (Prime31.StandIn.Store).
/// </summary>
public static class GoogleIAB
{
    /// <summary>Binds to the billing service; the key checks the signatures of the store's answers.</summary>
    public static void init(string publicKey)
    {
        Debug.Log("GoogleIAB.init");
        GoogleIABManager.billingSupported();
    }

    /// <summary>Asks the store to sell the product; the payload comes back with the purchase.</summary>
    public static void purchaseProduct(string sku, string developerPayload)
    {
        Debug.Log("GoogleIAB.purchaseProduct: " + sku + " | " + developerPayload);
        if (Prime31.StandIn.Store.TakePayment(sku))
        {
            GoogleIABManager.purchaseSucceeded(new GooglePurchase(sku, developerPayload));
        }
        else
        {
            GoogleIABManager.purchaseFailed("unpaid: " + sku);
        }
    }

    /// <summary>Uses up a bought product so that it can be bought again.</summary>
    public static void consumeProduct(string sku)
    {
        Debug.Log("GoogleIAB.consumeProduct: " + sku);
    }
}

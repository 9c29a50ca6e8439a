using System;
using SkyVuEngine.SkyVuNetwork.Client.Managers;
using UnityEngine;

/// <summary>
/// The game's side of in-app purchases: binds to the store's billing service (GoogleIAB), buys one product at a time
/// for the signed-in player, checks that the store's purchase is the one asked for by this player, and tells the
/// shops how each purchase went through <see cref="IAPTransactionResponseEvent"/>.
/// </summary>
public class IAPRequestController : MonoBehaviour
{
    /// <summary>
    /// How a purchase went.
    /// </summary>
    public enum IAPTransactionResponse
    {
        None,
        /// <summary>The store took the payment.</summary>
        Completed,
        /// <summary>The store gave back a purchase made before.</summary>
        Restored,
        /// <summary>The store did not sell the product (not paid, cancelled, or unavailable).</summary>
        Failed,
        /// <summary>The store's purchase is not the one this player asked for.</summary>
        VerifyFailed,
        /// <summary>The purchase is checked: the product is the player's.</summary>
        VerifySucceeded,
        /// <summary>The store's answer could not be read.</summary>
        ReceptError
    }

    /// <summary>
    /// The app's licence key, with which the billing service checks the store's signatures.
    /// </summary>
    [SerializeField]
    private string _publicKey;

    private static IAPRequestController _instance;

    private bool _isReady;

    /// <summary>
    /// The product being bought, or null when no purchase is under way.
    /// </summary>
    private string _pendingProductId;

    /// <summary>
    /// What the purchase under way carries to the store and must carry back: the buyer's user id.
    /// </summary>
    private string _pendingPayload;

    private event Action<IAPTransactionResponse, string> _iapTransactionResponseEvent;

    private event Action _iapRequestControllerIsReadyEvent;

    /// <summary>
    /// Gets the purchase controller, making it (kept across scenes) the first time.
    /// </summary>
    public static IAPRequestController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject instance = new GameObject("IAPRequestController");
                _instance = instance.AddComponent<IAPRequestController>();
                DontDestroyOnLoad(instance);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Gets or sets the user manager whose current user makes the purchases.
    /// </summary>
    public UserManager CurrentUserManager { get; set; }

    /// <summary>
    /// Raised with each step of a purchase and its product id.
    /// </summary>
    public event Action<IAPTransactionResponse, string> IAPTransactionResponseEvent
    {
        add { _iapTransactionResponseEvent += value; }
        remove { _iapTransactionResponseEvent -= value; }
    }

    /// <summary>
    /// Raised when the billing service is bound and purchases can be made.
    /// </summary>
    public event Action IAPRequestControllerIsReadyEvent
    {
        add { _iapRequestControllerIsReadyEvent += value; }
        remove { _iapRequestControllerIsReadyEvent -= value; }
    }

    void Awake()
    {
        _instance = this;
        GoogleIABManager.billingSupportedEvent += BillingSupported;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
        GoogleIAB.init(_publicKey);
    }

    void OnDestroy()
    {
        GoogleIABManager.billingSupportedEvent -= BillingSupported;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
    }

    /// <summary>
    /// Whether the billing service is bound.
    /// </summary>
    public bool IAPIsReady()
    {
        return _isReady;
    }

    /// <summary>
    /// Whether a purchase can start now: billing is bound and no other purchase is under way.
    /// </summary>
    public bool CanMakePurchases()
    {
        return _isReady && _pendingProductId == null;
    }

    /// <summary>
    /// Buys a product from the store for the current user. The outcome comes through IAPTransactionResponseEvent.
    /// </summary>
    public void MakePurchase(string productId)
    {
        if (!CanMakePurchases())
        {
            RaiseResponse(IAPTransactionResponse.Failed, productId);
            return;
        }

        _pendingProductId = productId;
        _pendingPayload = BuyerId();
        GoogleIAB.purchaseProduct(productId, _pendingPayload);
    }

    private string BuyerId()
    {
        if (CurrentUserManager == null || CurrentUserManager.CurrentUser == null)
        {
            return string.Empty;
        }

        return CurrentUserManager.CurrentUser.UserId.ToString();
    }

    private void BillingSupported()
    {
        _isReady = true;
        if (_iapRequestControllerIsReadyEvent != null)
        {
            _iapRequestControllerIsReadyEvent();
        }
    }

    /// <summary>
    /// The store was paid: the purchase completes, then is checked against what was asked for and used up.
    /// </summary>
    private void PurchaseSucceeded(GooglePurchase purchase)
    {
        string productId = _pendingProductId;
        string payload = _pendingPayload;
        _pendingProductId = null;
        _pendingPayload = null;

        if (purchase == null || purchase.productId == null)
        {
            RaiseResponse(IAPTransactionResponse.ReceptError, productId);
            return;
        }

        RaiseResponse(IAPTransactionResponse.Completed, purchase.productId);

        if (purchase.productId == productId &&
            purchase.developerPayload == payload &&
            purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
        {
            GoogleIAB.consumeProduct(purchase.productId);
            RaiseResponse(IAPTransactionResponse.VerifySucceeded, purchase.productId);
        }
        else
        {
            RaiseResponse(IAPTransactionResponse.VerifyFailed, purchase.productId);
        }
    }

    private void PurchaseFailed(string error)
    {
        string productId = _pendingProductId;
        _pendingProductId = null;
        _pendingPayload = null;
        Debug.Log("IAPRequestController: purchase of " + productId + " failed: " + error);
        RaiseResponse(IAPTransactionResponse.Failed, productId);
    }

    private void RaiseResponse(IAPTransactionResponse response, string productId)
    {
        if (_iapTransactionResponseEvent != null)
        {
            _iapTransactionResponseEvent(response, productId);
        }
    }
}

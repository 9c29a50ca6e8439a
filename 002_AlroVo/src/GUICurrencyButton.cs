using System;
using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

/// <summary>
/// Represents a single currency button in the GUI shop that manages the purchasing of different currency packages.
/// </summary>
public class GUICurrencyButton : GUIButton
{
    /// <summary>
    /// A serialized field that stores a <see cref="TextMesh"/> instance that will display the currency quantity that
    /// this button will yield.
    /// </summary>
    [SerializeField]
    private TextMesh _quantityTextMesh;

    /// <summary>
    /// A serialized field that stores a <see cref="TextMesh"/> instance that will display the price in USD of this
    /// currency quantity.
    /// </summary>
    [SerializeField]
    private TextMesh _priceTextMesh;

    /// <summary>
    /// A serialized field that stores the product ID of this item on the app store.
    /// </summary>
    [SerializeField]
    private string _productId;

    /// <summary>
    /// A serialized field that stores the quantity of currency that this button will yield.
    /// </summary>
    [SerializeField]
    private int _currencyQuantity;

    /// <summary>
    /// A serialized field that stores the price in USD of this currency package.
    /// </summary>
    [SerializeField]
    private float _price;

    /// <summary>
    /// Gets or sets the quantity of currency that this button will yield.
    /// </summary>
    /// <value>The quantity of currency that this button will yield.</value>
    public int CurrencyQuantity
    {
        get { return _currencyQuantity; }
        set { _currencyQuantity = value; }
    }

    /// <summary>
    /// Gets or sets the price in USD of this currency package.
    /// </summary>
    /// <value>The price in USD of this currency package.</value>
    public float Price
    {
        get { return _price; }
        set { _price = value; }
    }

    /// <summary>
    /// Gets or sets the product ID of this item on the app store.
    /// </summary>
    /// <value>The product ID of this item on the app store.</value>
    public string ProductID
    {
        get
        {
            // Lowercasing on read as well covers ids set in the inspector, which bypass the
            // setter. A null id throws here.
            _productId = _productId.ToLower();
            return _productId;
        }

        set
        {
            _productId = value;
            _productId = _productId.ToLower();
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected virtual void Start()
    {
        // A matching package overrides the serialized quantity; without one, the inspector value
        // stays. IAPManager.Instance must exist before this Start runs.
        IapPackageEntity iapEntity = IAPManager.Instance.GetIapEntity(ProductID);

        if (iapEntity != null)
        {
            _currencyQuantity = iapEntity.QtyGas;
        }

        // Example: 12500 shows as "12,500". A quantity of 0 shows as an empty string, because the
        // pattern has only optional digits.
        _quantityTextMesh.text = string.Format("{0:#,###,###.##}", _currencyQuantity);
        // Uses the float's current-culture text, so 4.99 shows as "$4.99" and 5 as "$5". The price
        // always comes from the serialized field, never from the package entity.
        _priceTextMesh.text = "$" + _price;
    }
}

/*
 * Handles in-app purchases of coins, gems and extra tower slots. Start registers the single
 * instance, listens for transaction results from IAPRequestController and loads the server's
 * package list into DataManager.Instance.IAPDictionary, keyed by lower-case product label.
 * RequestIAP finds the smallest package that covers a shortfall, asks the player through an
 * Android alert and starts the purchase. A verified transaction then credits currency or a tower
 * slot, saves locally, syncs with LoginManager and logs an analytics event. Inspector defaults are
 * used as the package list when the dictionary is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    [SerializeField]
    private List<DefaultIAPEntity> _defaultIaps;

    // Monobehaviors
    private void Start()
    {
        // A second IAPManager leaves Instance pointing at the first and neither subscribes nor
        // loads settings.
        if (Instance != null)
            return;

        Instance = this;
        IAPRequestController.Instance.IAPTransactionResponseEvent += TransactionResponse;

        StartCoroutine(GetIAPSettings());
    }

    private List<IapPackageEntity> DefaultIAPList
    {
        get
        {
            List<IapPackageEntity> iaps = new List<IapPackageEntity>();

            foreach (var i in _defaultIaps)
            {
                // Each read also lowercases the default labels in place, which GetIapEntity
                // compares against a lowercased label.
                i.Label = i.Label.ToLower();
                iaps.Add(i.IapEntity);
            }

            return iaps;
        }
    }

    // Functions
    public static IAPManager Instance { get; private set; }

    private event Action _towerSpaceUpgradeEvent;

    public event Action TowerSpaceUpgradeEvent
    {
        add { this._towerSpaceUpgradeEvent += value; }
        remove { this._towerSpaceUpgradeEvent -= value; }
    }

    /// <summary>
    /// Server packages win over defaults with the same label; returns null when neither has it.
    /// </summary>
    public IapPackageEntity GetIapEntity(string label)
    {
        label = label.ToLower();
        if (DataManager.Instance.IAPDictionary.ContainsKey(label))
            return DataManager.Instance.IAPDictionary[label];

        foreach (DefaultIAPEntity iap in _defaultIaps)
            if (iap.Label == label)
                return iap.IapEntity;

        return null;
    }

    private void TransactionResponse(IAPRequestController.IAPTransactionResponse responseType, string productID)
    {
        switch (responseType)
        {
            case IAPRequestController.IAPTransactionResponse.ReceptError:
                break;
            case IAPRequestController.IAPTransactionResponse.VerifySucceeded:
                Dictionary<string, string> events = new Dictionary<string, string>();
                events.Add("product ID", productID);

                // Any product id containing "tower" grants the next tower slot, separately from
                // the currency lookup below.
                if (productID.ToLower().Contains("tower"))
                {
                    // Tower purchasing opportunity increased
                    HandleTowerSpaceUpgrade();
                }

                IapPackageEntity iap = GetIapEntity(productID);
                events.Add("has IAP entity", (iap != null).ToString());

                if (iap != null)
                {
                    events.Add("product Label", iap.ProductLabel);

                    // The product label decides the currency: "coin" adds QtyGas to Freemium,
                    // otherwise "gem" adds it to Premium; a label with neither credits nothing but
                    // is still saved and synced.
                    if (iap.ProductLabel.ToLower().Contains("coin"))
                    {
                        DataManager.Instance.Freemium += iap.QtyGas;
                        events.Add("qty coins", iap.QtyGas.ToString());
                    }
                    else if (iap.ProductLabel.ToLower().Contains("gem"))
                    {
                        DataManager.Instance.Premium += iap.QtyGas;
                        events.Add("qty gems", iap.QtyGas.ToString());
                    }
                    DataManager.Instance.SaveDataLocally();
                    LoginManager.Instance.UpdateEconomy(false);
                }

                FlurryLoggingManager.Instance.LogEvent("IAP Successfully Completed", events, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Grants the slot after the current maximum: at 3 towers id 80, at 4 id 81, at 5 id 82. At 6
    /// nothing is added, but data is still saved and TowerSpaceUpgradeEvent still fires.
    /// </summary>
    private void HandleTowerSpaceUpgrade()
    {
        switch (FindMaxAllowableTowers())
        {
            case 3:
                DataManager.Instance.AddOwnedLabelId(80);
                LoginManager.Instance.CreateUserItem(80);
                break;
            case 4:
                DataManager.Instance.AddOwnedLabelId(81);
                LoginManager.Instance.CreateUserItem(81);
                break;
            case 5:
                DataManager.Instance.AddOwnedLabelId(82);
                LoginManager.Instance.CreateUserItem(82);
                break;
            default:
                break;
        }

        DataManager.Instance.SaveDataLocally();
        if (_towerSpaceUpgradeEvent != null)
            _towerSpaceUpgradeEvent();
    }

    private int FindMaxAllowableTowers()
    {
        int towerCount = 3;

        HashSet<int> purchasedIds = DataManager.Instance.GetOwnedLabelIds();

        // The highest owned slot id sets the count: owning 80 and 81 gives 5, since 81 is checked
        // before 80.
        if (purchasedIds.Contains(82))
            towerCount = 6;
        else if (purchasedIds.Contains(81))
            towerCount = 5;
        else if (purchasedIds.Contains(80))
            towerCount = 4;

        return towerCount;
    }

    public void RequestIAP(int freemium, int premium)
    {
        // Gems take priority; when both amounts are zero or less, no request is made.
        if (premium > 0)
            RequestIAP(premium, true);
        else if (freemium > 0)
            RequestIAP(freemium);
    }

    public void RequestIAP(int amount, bool premium = false)
    {
        this.StartCoroutine(PromptIAPRequestRoutine(amount, premium));
    }

    private IEnumerator PromptIAPRequestRoutine(int amount, bool premium = false)
    {
        IAPRequestController.Instance.CurrentUserManager = FortressGameManager.Instance.UserManager;
        // Shortfall against the current balance: an amount of 500 with 320 coins gives 180, so
        // only coin packages of at least 180 qualify.
        int requiredCurrency = amount - DataManager.Instance.Freemium;
        string label = "coin";
        if (premium)
        {
            requiredCurrency = amount - DataManager.Instance.Premium;
            label = "gem";
        }

        List <IapPackageEntity> _iapList;
        if (DataManager.Instance.IAPDictionary == null || DataManager.Instance.IAPDictionary.Count == 0)
            _iapList = DefaultIAPList;
        else
            _iapList = new List<IapPackageEntity>(DataManager.Instance.IAPDictionary.Values);

        IapPackageEntity iapEnt = null;
        foreach (IapPackageEntity iap in _iapList)
        {
            if (iap.ProductLabel.ToLower().Contains(label) && iap.QtyGas >= requiredCurrency)
            {
                // Keeps the smallest qualifying package: with packages of 200 and 1000 coins and a
                // shortfall of 180, the 200 package is chosen.
                if (iapEnt == null || iapEnt.QtyGas > iap.QtyGas)
                {
                    iapEnt = iap;
                    iapEnt.ProductLabel = iapEnt.ProductLabel.ToLower();
                }
            }
        }

        // No package is large enough, so the routine ends without showing anything.
        if (iapEnt == null)
            yield break;

        bool exit = false;
        bool proceed = false;

        string amountString = string.Format("{0:#,###,###.##}", iapEnt.QtyGas);

        string message = "You need " + string.Format("{0:#,###,###.##}", requiredCurrency) +  " more " + label + "s to complete your purchase. " +
                         "Buy " + amountString + " " + label + "s?";
        EtceteraAndroid.showAlert("Get Loot", message, "Yes", "No");
        // Any button other than "No" counts as consent; "No" sets exit before proceed, so the
        // check after the wait stops the purchase.
        EtceteraAndroidManager.alertButtonClickedEvent += (text) => 
        {
            if (text == "No")
                exit = true;

            proceed = true;
        };

        if (exit)
            yield break;

        // In the editor the wait is skipped, since no Android alert answers there, and the
        // purchase goes ahead unless exit is already set.
        while (!proceed && !Application.isEditor)
            yield return null;

        if (exit)
            yield break;

        IAPRequestController.Instance.MakePurchase(iapEnt.ProductLabel);
        yield return null;
    }

    private IEnumerator GetIAPSettings()
    {
        List<IapPackageEntity> iaps = new List<IapPackageEntity>();
        while (FortressGameManager.Instance == null)
            yield return new WaitForSeconds(0.2f);

        // Retries every 0.2 seconds until the settings manager reports the sales list; iaps is
        // filled through ref.
        while (!FortressGameManager.Instance.SettingsManager.GetGameSales(ref iaps))
            yield return new WaitForSeconds(0.2f);

        if (iaps != null)
        {
            Dictionary<string, IapPackageEntity> dict = DataManager.Instance.IAPDictionary;
            if (dict == null)
            {
                dict = new Dictionary<string, IapPackageEntity>();
                DataManager.Instance.IAPDictionary = dict;
            }

            foreach (var iap in iaps)
            {
                // Labels are lowercased before use as keys so that GetIapEntity, which also
                // lowercases, can find them; a repeated label replaces the earlier package.
                iap.ProductLabel = iap.ProductLabel.ToLower();
                if (dict.ContainsKey(iap.ProductLabel))
                    dict[iap.ProductLabel] = iap;
                else
                    dict.Add(iap.ProductLabel, iap);
            }
        }
    }

    /// <summary>
    /// Serializable so the Inspector can list fallback packages by label and quantity.
    /// </summary>
    [Serializable]
    private class DefaultIAPEntity
    {
        public string Label = string.Empty;
        public int Qty = 0;

        /// <summary>
        /// Builds a new package on each read, with the label lowercased and Qty copied to QtyGas.
        /// </summary>
        public IapPackageEntity IapEntity
        {
            get
            {
                IapPackageEntity iap = new IapPackageEntity();
                iap.ProductLabel = Label;
                iap.ProductLabel = iap.ProductLabel.ToLower();
                iap.QtyGas = Qty;
                return iap;
            }
        }
    }
}

/*
 * Shows a gem price for the serialized campaign choice when the popup wakes, and handles its two
 * buttons. A buy-button release first charges the player through PlayerController. Only after the
 * charge succeeds does it unlock and save the campaign, tell the world map and close the popup.
 * The exit button only closes the popup.
 */
using UnityEngine;
using SkyVuEngine.SkyVuNetwork.Client;
using SkyVuEngine.Core.Enums;
using ExitGames.Client.Photon;

/// <summary>
/// Popup that sells one extra campaign for gems; the serialized choice decides both the price
/// shown and what gets unlocked.
/// </summary>
public class BuyCampaignMenuController : IButtonListener
{
    [SerializeField]
    CampaignToPurchase _campaign = CampaignToPurchase.Campaign3;
    [SerializeField]
    TextMesh _priceTextMesh = null;

    int _price = 0;

    enum CampaignToPurchase
    {
        Campaign3,
        Campaign4
    }

    #region Mono
    void Awake()
    {
        switch (_campaign)
        {
            case CampaignToPurchase.Campaign3:
                {
                    _price = (int) CampaignManager.Instance.Campaign3Price;
                }
                break;
                
            case CampaignToPurchase.Campaign4:
                {
                }
                break;
        }

        // The custom format groups thousands and drops the unused fraction for an int, so 12500 is
        // shown as "12,500".
        _priceTextMesh.text = string.Format("{0:#,###,###.##}", _price);        
    }
    #endregion

    #region Methods
    void BuyButton()
    {
        // If Spend reports false, the method returns here, before any unlock or save.
        if (!PlayerController.Instance.Spend(0, _price, true))
        {
            return;
        }

        switch (_campaign)
        {
            case CampaignToPurchase.Campaign3:
                {
                    // The flag is set and saved locally before the world map is told, so the
                    // unlock is persisted even when no map is open.
                    DataManager.Instance.Campaign3Unlocked = true;
                    DataManager.Instance.SaveDataLocally();

                    // The world map is only notified when an instance exists.
                    if (WorldMapController.Instance != null)
                    {
                        WorldMapController.Instance.BoughtCampaign3();
                    }

                    Destroy(this.gameObject);
                }
                break;
                
            case CampaignToPurchase.Campaign4:
                {
                }
                break;
        }
    }
    #endregion

    #region Overriden Methods
    public override void ButtonUnpressed(GUIButton button)
    {
        // Button names are matched exactly, and any other name is ignored.
        switch (button.name)
        {
            case "BuyButton":
                BuyButton();
                break;

            case "ExitButton":
                Destroy(this.gameObject);
                break;
        }
    }
    #endregion
}

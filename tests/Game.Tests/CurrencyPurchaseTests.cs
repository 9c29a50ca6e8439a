/*
 * Tests of the currency shop's coin pack. The tests build the managers, the shop popup and a
 * camera, then tap the pack with the mouse so the shop's own raycast starts the purchase. Each
 * purchase answer from IAPRequestController is recorded as "response productId", and the coin
 * balance shows whether IAPManager credited the 500 coins. Prime31.StandIn.Store decides whether a
 * purchase is paid; PayFor pays for one.
 */
using System;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The currency shop's purchases: GetCurrencyMenuController hands a pack's product to IAPRequestController, which
/// buys it from the billing stand-in; IAPManager credits the pack only once the purchase is paid and checked.
/// </summary>
public class CurrencyPurchaseTests : SaveFolderTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with an empty list.
    /// </summary>
    readonly List<string> _responses = new List<string>();

    public CurrencyPurchaseTests()
    {
        // This clears any payment left by another test, so a tap is unpaid unless the test calls
        // PayFor.
        Prime31.StandIn.Store.Reset();
    }

    /// <summary>The boot managers, the shop's 500-coin pack "coins_1", and the shop popup open on a one-pixel-one-unit camera.</summary>
    void OpenShop()
    {
        GameObject camera = Player.CreatePrefab("MainCamera");
        camera.transform.position = new Vector3(0f, 0f, -100f);
        Inspector.Set(camera.AddComponent<CameraManager>(), "_camera", camera.AddComponent<Camera>());
        // The camera and shop prefabs are instantiated so that live copies run in the scene.
        UnityEngine.Object.Instantiate(camera);
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<DataManager>();
        managers.AddComponent<GameOptions>();
        managers.AddComponent<FortressGameManager>();
        managers.AddComponent<IAPManager>();
        managers.AddComponent<LoginManager>();
        Player.RunFrame();
        DataManager.Instance.IAPDictionary = new Dictionary<string, IapPackageEntity>
        {
            { "coins_1", new IapPackageEntity { ProductLabel = "coins_1", QtyGas = 500 } }
        };

        GameObject shop = Player.CreatePrefab("GetCurrencyMenu");
        GameObject pack = new GameObject("GetCoinsButton1");
        pack.transform.parent = shop.transform;
        pack.transform.position = new Vector3(-150f, 50f, 0f);
        pack.AddComponent<BoxCollider>().size = new Vector3(120f, 80f, 1f);
        GUICurrencyButton packButton = pack.AddComponent<GUICurrencyButton>();
        // The button holds "Coins_1", while the dictionary and the asserted responses use
        // "coins_1".
        Inspector.Set(packButton, "_productId", "Coins_1");
        Inspector.Set(packButton, "_price", 0.99f);
        Inspector.Set(packButton, "_quantityTextMesh", CampaignBoard.Child(pack, "Quantity").AddComponent<TextMesh>());
        Inspector.Set(packButton, "_priceTextMesh", CampaignBoard.Child(pack, "Price").AddComponent<TextMesh>());
        GetCurrencyMenuController menu = shop.AddComponent<GetCurrencyMenuController>();
        Inspector.Set(menu, "_coinButtons", new GUICurrencyButton[] { packButton });
        Inspector.Set(menu, "_gemButtons", new GUICurrencyButton[0]);
        Inspector.Set(menu, "_getFreeStuffObject", CampaignBoard.Child(shop, "GetFreeStuff"));
        Inspector.Set(menu, "_nativeX", CampaignBoard.Child(shop, "W3iButton"));
        UnityEngine.Object.Instantiate(shop);
        Player.RunFrame();

        IAPRequestController.Instance.IAPTransactionResponseEvent += (response, productId) => _responses.Add(response + " " + productId);
    }

    /// <summary>Taps the coin pack (the shop raycasts the mouse itself).</summary>
    static void TapPack()
    {
        // The pack sits at world (−150, 50). With one pixel per unit, that is 150 left of and 50
        // above the screen point (512, 384).
        Vector2 onPack = new Vector2(512f - 150f, 384f + 50f);
        Player.SetMouse(onPack, true);
        Player.RunFrame();
        Player.SetMouse(onPack, false);
        Player.RunFrame();
    }

    [Fact]
    public void CoinPackTappedInTheShopIsRefusedWhileTheStoreIsUnpaidAndCreditsNothing()
    {
        OpenShop();
        int coins = DataManager.Instance.Freemium;

        TapPack();

        Assert.Equal(new[] { "Failed coins_1" }, _responses);
        Assert.Equal(coins, DataManager.Instance.Freemium);
        // After a refusal, purchases are still reported as possible.
        Assert.True(IAPRequestController.Instance.CanMakePurchases());
    }

    [Fact]
    public void CoinPackPaidForAtTheStoreIsCheckedThenCreditedOnceAndCanBeBoughtAgain()
    {
        OpenShop();
        // A signed-in user is set before the purchase that is checked and credited.
        FortressGameManager.Instance.UserManager.CurrentUser = new UserEntity { UserId = 7, GamerTag = "Buyer", Catalog = "session-token" };
        int coins = DataManager.Instance.Freemium;

        Prime31.StandIn.Store.PayFor("coins_1");
        TapPack();
        Assert.Equal(new[] { "Completed coins_1", "VerifySucceeded coins_1" }, _responses);
        Assert.Equal(coins + 500, DataManager.Instance.Freemium);

        _responses.Clear();
        // PayFor paid for one purchase, so this second tap reaches the store again but is refused,
        // and the balance keeps only the first 500.
        TapPack();
        Assert.Equal(new[] { "Failed coins_1" }, _responses);
        Assert.Equal(coins + 500, DataManager.Instance.Freemium);
    }
}

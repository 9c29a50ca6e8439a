/*
 * Checks that content set on the game network's service reaches the game once a new player is
 * logged in. SignUp resets the Photon server, builds the network managers with a BundleManager,
 * gives a gamer tag and runs frames until LoginManager reports a login. RunUntil is the waiting
 * step for every asynchronous result, and Part wires child components into menus built by hand.
 * The tests then read the tuned values, or drive a menu's release handler, and check what it shows
 * or spends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkyVu.StandIn;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game network's content as its staff would enter it (settings, game items, a bundle), reaching
/// the game once a new player has signed up through LoginManager.
/// </summary>
public class GameContentTests : ServiceTest
{
    public GameContentTests()
    {
        // Every test here runs on the same device's save folder.
        UseDevice("phone");
    }

    /// <summary>The first scene's managers; the name select menu's gamer tag, then the login manager makes the account and logs in.</summary>
    static void SignUp()
    {
        // The Photon server is reset before the managers are created, so nothing from an earlier
        // test is carried into this login.
        Photon.StandIn.Server.Reset();
        NetworkManagers().AddComponent<BundleManager>();
        Player.RunFrame();
        DataManager.Instance.UserSelectedName = "Alice";
        RunUntil(() => LoginManager.Instance.IsLoggedIn);
    }

    static void RunUntil(Func<bool> done)
    {
        // RunUntil gives up after at most 1000 frames; the check after the loop turns a timeout
        // into a test failure rather than a hang.
        for (int frame = 0; frame < 1000 && !done(); frame++)
        {
            Player.RunFrame();
        }
        Assert.True(done());
    }

    /// <summary>
    /// Part creates a named child under parent and adds the component to it, so a menu's serialized
    /// fields can point at it.
    /// </summary>
    static T Part<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }

    [Fact]
    public void TheServicesSettingsGiveTheRankChangesOfARankedMatchAndTheNewsTabText()
    {
        _server.GameSettings.Add(new GameSettingEntity { LabelName = "luf", Value = "-9" });
        _server.GameSettings.Add(new GameSettingEntity { LabelName = "nws", Value = "Season two starts on Friday." });
        SignUp();
        // Settings arrive some frames after login, so the test waits until the rank change is no
        // longer 0 before checking that it is −9.
        RunUntil(() => DataManager.Instance.LoseDeltaRank(FortressGameManager.RankStatus.Unfavored) != 0);

        // What the end of a ranked match loss takes from the rank (a win's is seen in VersusMatchTests).
        Assert.Equal(-9, DataManager.Instance.LoseDeltaRank(FortressGameManager.RankStatus.Unfavored));

        // The game network menu's news tab, as its prefab holds it.
        GameObject newsPrefab = Player.CreatePrefab("WrappedTextMeshesPrefab");
        Part<TextMesh>(newsPrefab, "News").gameObject.AddComponent<WrappedTextMesh>();
        // The news prefab is registered under its name so the menu can load it by that name.
        Player.Register("WrappedTextMeshesPrefab", newsPrefab);
        GameObject menuObject = new GameObject("SkyVuNetworkMenu");
        SkyVuNetworkMainMenuController menu = menuObject.AddComponent<SkyVuNetworkMainMenuController>();
        Inspector.Set(menu, "_viewportCamera", Part<Camera>(menuObject, "Viewport"));
        Inspector.Set(menu, "_gamerTagText", new List<TextMesh>());
        Inspector.Set(menu, "_titleText", new List<TextMesh> { Part<TextMesh>(menuObject, "Title") });
        GameObject scrolling = new GameObject("Scrolling");
        scrolling.transform.parent = menuObject.transform;
        Inspector.Set(menu, "_scrollingObject", scrolling);
        GUIScrollController scroll = Part<GUIScrollController>(menuObject, "Scroll");
        // The scroll controller is disabled, so Unity runs no update on it in the frame that
        // follows.
        scroll.enabled = false;
        Inspector.Set(menu, "_guiScrollController", scroll);
        Player.RunFrame();

        // No touch is simulated; the menu's release handler is called with a new button named
        // NewsButton.
        menu.ButtonUnpressed(new GameObject("NewsButton").AddComponent<GUIButton>());

        // The news text is looked for in a WrappedTextMesh anywhere below the menu.
        WrappedTextMesh news = menuObject.GetComponentInChildren<WrappedTextMesh>();
        Assert.Equal("Season two starts on Friday.", news.Text);
    }

    [Fact]
    public void ATowerIsPricedByItsItemAndItsBundleIsOfferedRefusedUnpaidAndBoughtOnce()
    {
        GameItem knightItem = new GameItem { GameItemId = 42, Title = "Knight", Description = "Guards a lane.", JouleCost = 1800, GasCost = 9 };
        _server.GameItems.Add(103, knightItem);
        _server.Bundles.Add(new BundleEntity { BundleId = 5, Title = "Knight pack", Description = "A knight, fully trained.", ImageUrl = _server.Url + "/knight-pack.png", Gas = 30 });
        _server.BundleItems.Add(new BundleItemEntity { BundleId = 5, GameItemId = 42 });
        SignUp();
        Tower knight = TowerInfo.Instance.GetTower(TowerName.Knight);
        // Prices are read only after the service item with id 42 has been tied to the Knight
        // tower.
        RunUntil(() => knight.GameItemId == 42);

        Assert.Equal(1800, knight.TowerFreemiumPrice);
        // The freemium price comes from JouleCost, 1800, and the premium price from GasCost, 9.
        Assert.Equal(9, knight.TowerPremiumPrice);

        // The pre-game menu offers the bundle and opens its window.
        BundleManager.Instance.RefreshBundles();
        Assert.Equal("Knight pack", Assert.Single(BundleManager.Instance.Bundles).Title);
        GameObject window = new GameObject("BundleDealWindow");
        BundleDealWindowController deal = window.AddComponent<BundleDealWindowController>();
        TextMesh title = Part<TextMesh>(window, "Title");
        TextMesh price = Part<TextMesh>(window, "Price");
        Inspector.Set(deal, "_bundleTitle", title);
        Inspector.Set(deal, "_priceText", price);
        Inspector.Set(deal, "_freemiumSpriteRenderer", Part<MeshRenderer>(window, "Coins"));
        Inspector.Set(deal, "_premiumSpriteRenderer", Part<MeshRenderer>(window, "Gems"));
        Inspector.Set(deal, "_descriptionWrapper", Part<TextMesh>(window, "Description").gameObject.AddComponent<WrappedTextMesh>());
        // The bundle's id is 5, but 0 is given here, and the window still shows the single bundle
        // on offer.
        deal.BundleId = 0;
        Player.RunFrame();
        Assert.Equal("Knight pack", title.text);
        // The price text is the bundle's Gas, 30.
        Assert.Equal("30", price.text);

        GUIButton buy = new GameObject("BundleBuyButton").AddComponent<GUIButton>();
        DataManager.Instance.Premium = 29;
        // With 29 gems against a price of 30, the purchase is refused: nothing is spent and the
        // tower is not owned.
        deal.ButtonUnpressed(buy);
        Assert.Equal(29, DataManager.Instance.Premium);
        Assert.False(DataManager.Instance.OwnsTower(TowerName.Knight));

        DataManager.Instance.Premium = 70;
        deal.ButtonUnpressed(buy);
        deal.ButtonUnpressed(buy);
        // Two presses starting from 70 leave 40, so only one 30-gem purchase went through.
        Assert.Equal(40, DataManager.Instance.Premium);
        Assert.True(DataManager.Instance.OwnsTower(TowerName.Knight));
        Assert.Equal(new List<int> { 5, 5, 5, 5, 1 }, DataManager.Instance.SavedUpgradeData[TowerName.Knight]);
        BundleManager.Instance.RefreshBundles();
        // Once bought, the bundle is no longer offered.
        Assert.Empty(BundleManager.Instance.Bundles);
    }

    [Fact]
    public void TheContentTheStandInStartsWithGivesTheRankChangeTheAchievementsTheBundlesAndThePacksToTheStart()
    {
        SkyVu.StandIn.Program.LoadContent(_server);
        IntroScene.Load();
        Player.RunFrame();
        DataManager.Instance.UserSelectedName = "Alice";
        RunUntil(() => LoginManager.Instance.IsLoggedIn && DataManager.Instance.WinDeltaRank(FortressGameManager.RankStatus.Equal) != 0);
        // Bundles are refreshed on every frame until both preset bundles have arrived.
        RunUntil(() =>
        {
            BundleManager.Instance.RefreshBundles();
            return BundleManager.Instance.Bundles.Count == 2;
        });

        Assert.Equal(24, DataManager.Instance.WinDeltaRank(FortressGameManager.RankStatus.Equal));
        Assert.Equal(new[] { "Knight pack", "Campaign 3" }, BundleManager.Instance.Bundles.Select(bundle => bundle.Title));
        Assert.Contains(GameAchievementManager.Instance.LockedAchievements, achievement => achievement.Label == "F01" && achievement.Title == "Generator grab");

        // One gem short of the Knight pack, the smallest gem pack on sale is offered.
        RunUntil(() => DataManager.Instance.IAPDictionary.Count == 6);
        // With 39 gems against a cost of 40, the player is one gem short, and the logged offer
        // names that gap.
        DataManager.Instance.Premium = 39;
        string log = Logged(() => PlayerController.Instance.Spend(0, 40, true));
        Assert.Contains("Get Loot | You need 1 more gems to complete your purchase. Buy 10 gems?", log);
    }
}

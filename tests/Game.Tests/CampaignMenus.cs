using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Plays the editor's part for the menus a campaign level opens before and after play: the enemy
/// sign, the hero menu with its upgrade panel, the tower menu with its upgrade panel and the tower
/// boxes, the in-game HUD with its buttons and grenade, the grenade tutorial's pieces and the
/// after-action menu, each built from the game's own components with the serialized values a
/// prefab would carry. Buttons are pressed with the mouse through their menu's GUIController.
/// </summary>
static class CampaignMenus
{
    /// <summary>The tower boxes the tower menu lists, by kind (generator, offense, defence, demo).</summary>
    static readonly string[][] TowerBoxes =
    {
        new[] { "GeneratorBox", "TemporaryGeneratorBox" },
        new[] { "BasicAttackBox", "KnightBox" },
        new[] { "MeleeTowerBox" },
        new[] { "PlaceableBombBox" }
    };

    /// <summary>The heroes of the hero menu and their two weapons.</summary>
    static readonly string[][] Heroes =
    {
        new[] { "Oliver", "OliverRifle", "OliverKatana" },
        new[] { "Graham", "GrahamAttack", "GrahamGenerator" },
        new[] { "Astoria", "AstoriaRifle", "AstoriaTrap" },
        new[] { "Riggs", "RiggsMiniGun", "RiggsLaser" },
        new[] { "Tillman", "TillmanMortar", "TillmanPhatman" }
    };

    /// <summary>
    /// The managers the first scene holds beside the board's (player, login, loading, bundles and IAP),
    /// and every prefab the menus load.
    /// </summary>
    public static void Register(CampaignBoard board)
    {
        board.Managers.AddComponent<PlayerController>();
        board.Managers.AddComponent<LoginManager>();
        board.Managers.AddComponent<LoadingManager>();
        board.Managers.AddComponent<BundleManager>();
        IAPManager iap = board.Managers.AddComponent<IAPManager>();
        Inspector.Set(iap, "_defaultIaps", Activator.CreateInstance(typeof(IAPManager).GetField("_defaultIaps", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType));
        Player.RunFrame();

        // The lanes' tiles take touches through their colliders.
        foreach (Tile tile in ((GameObject)Resources.Load("Lanes")).GetComponentsInChildren<Tile>())
        {
            tile.gameObject.AddComponent<BoxCollider>().size = new Vector3(70f, 80f, 1f);
        }
        // The tile highlight's sprites and particles, tinted by whether the dragged tower fits.
        GameObject highlight = (GameObject)Resources.Load("TileHighlight");
        TileHighlight tileHighlight = highlight.GetComponent<TileHighlight>();
        Inspector.Set(tileHighlight, "_boxSprite", highlight.AddComponent<tk2dSprite>());
        Inspector.Set(tileHighlight, "_arrowSprite", Find(highlight, "Arrow").AddComponent<tk2dSprite>());
        Inspector.Set(tileHighlight, "_particleSystem", Find(highlight, "TileParticleController").AddComponent<ParticleSystem>());
        RegisterCampaign2();
        CampaignBoard.Huggable("BlueHuggable", EnemyName.BlueHuggable, 20f, 3);
        foreach (string[] kind in TowerBoxes)
        {
            foreach (string box in kind) TowerBox(box);
        }
        Prefab("AddTowerSpaceBox");
        SignMenu();
        HeroMenu();
        TowerMenu();
        Hud();
        AfterActionMenu();
        AwardWindow("LevelUpWindow", "LevelUp");
        foreach (string piece in new[] { "TutorialArrow", "TutorialDragAndDrop", "Explosion", "OliverAvatar" })
        {
            Prefab(piece);
        }
        Text(Prefab("TextMeshesPrefab"), "Text");
        GameObject textBox = Prefab("TutorialTextBox");
        Child(textBox, "Text").AddComponent<TextMesh>().gameObject.AddComponent<WrappedTextMesh>();
        GameObject select = Prefab("MultiplayerSelectMenu");
        Controller(select, select.AddComponent<MultiplayerSelectController>());
    }

    static GameObject Prefab(string path)
    {
        GameObject prefab = Player.CreatePrefab(path);
        Player.Register(path, prefab);
        return prefab;
    }

    static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y, z);
        return child;
    }

    static TextMesh Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<TextMesh>();
    }

    static List<TextMesh> Texts(GameObject parent, string name, int count)
    {
        List<TextMesh> texts = new List<TextMesh>();
        for (int i = 0; i < count; i++) texts.Add(Text(parent, name + i));
        return texts;
    }

    static List<Renderer> Renderers(GameObject parent, string name, int count)
    {
        List<Renderer> renderers = new List<Renderer>();
        for (int i = 0; i < count; i++) renderers.Add(Child(parent, name + i).AddComponent<MeshRenderer>());
        return renderers;
    }

    /// <summary>A sprite with its renderer and a sprite collection to look names up in.</summary>
    static T Sprite<T>(GameObject parent, string name) where T : tk2dSprite
    {
        GameObject go = Child(parent, name);
        go.AddComponent<MeshRenderer>();
        T sprite = go.AddComponent<T>();
        sprite.collection = go.AddComponent<tk2dSpriteCollectionData>();
        return sprite;
    }

    /// <summary>A button of the GUI layer, 60 by 40, at a local position of its menu.</summary>
    static T Button<T>(GameObject menu, string name, float x, float y) where T : GUIButton
    {
        GameObject button = Child(menu, name, x, y, -1f);
        button.AddComponent<BoxCollider>().size = new Vector3(60f, 40f, 1f);
        return button.AddComponent<T>();
    }

    static GUIButton Button(GameObject menu, string name, float x, float y)
    {
        return Button<GUIButton>(menu, name, x, y);
    }

    static void Controller(GameObject menu, IButtonListener listener)
    {
        GUIController controller = menu.AddComponent<GUIController>();
        Inspector.Set(controller, "_listener", listener);
        Inspector.Set(controller, "layerMask", (LayerMask)1);
    }

    static Animation Appear(GameObject menu)
    {
        Animation animation = menu.AddComponent<Animation>();
        animation.clip = new AnimationClip { name = "Appear" };
        return animation;
    }

    /// <summary>Campaign 2's level manager, as campaign 1's is on the board.</summary>
    static void RegisterCampaign2()
    {
        GameObject levelManager = Player.CreatePrefab("LevelManager2");
        Player.Register("Campaign2/LevelManager2", levelManager);
        LevelManager manager = levelManager.AddComponent<LevelManager>();
        GameObject jouleBox = Child(levelManager, "JouleBox", 50f, 600f);
        Inspector.Set(manager, "_joulesMoveTo", jouleBox);
        Inspector.Set(manager, "_startingEconomy", 100);
    }

    /// <summary>A tower's box: its button, its cost text, its box and a collider.</summary>
    static void TowerBox(string name)
    {
        GameObject box = Prefab(name);
        box.tag = "TowerButton";
        box.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
        Inspector.Set(box.AddComponent<GUITowerButton>(), "_towerName", name.Substring(0, name.Length - 3).Replace("BasicAttack", "AttackTower"));
        Child(box, "Cost").AddComponent<TextMesh>();
        box.AddComponent<TowerBox>();
    }

    static void SignMenu()
    {
        GameObject sign = Prefab("PregameSignMenu");
        PregameSignMenu menu = sign.AddComponent<PregameSignMenu>();
        Inspector.Set(menu, "_objectContainer", Child(sign, "Enemies").transform);
        Inspector.Set(menu, "_appearAnimation", Appear(sign));
        Controller(sign, menu);
    }

    /// <summary>
    /// The hero menu: the five heroes with their two weapon buttons, Next and Play, the upgrade
    /// button and the hero upgrade panel (its talents A to D and Buy, "hm_" buttons).
    /// </summary>
    static void HeroMenu()
    {
        GameObject heroMenu = Prefab("PreGameHeroMenu");
        PreGameHeroMenuController menu = heroMenu.AddComponent<PreGameHeroMenuController>();
        Controller(heroMenu, menu);
        Inspector.Set(menu, "_titleText", Text(heroMenu, "Title"));
        Inspector.Set(menu, "_heroBox", Sprite<tk2dSprite>(heroMenu, "HeroBox"));
        Inspector.Set(menu, "_weaponConfirmSprite", Sprite<tk2dSprite>(heroMenu, "WeaponConfirm"));
        Inspector.Set(menu, "_playButton", Button(heroMenu, "PlayButton", 400f, -340f));
        Inspector.Set(menu, "_mapButton", Button(heroMenu, "MapButton", -400f, -340f));
        Inspector.Set(menu, "_topPlank", Child(heroMenu, "TopPlank"));
        Inspector.Set(menu, "_heroSelectCover", Child(heroMenu, "HeroSelectCover"));
        Inspector.Set(menu, "_heroWeaponSelectCover", Child(heroMenu, "HeroWeaponSelectCover"));
        Inspector.Set(menu, "_viewportCamera", Child(heroMenu, "Viewport").AddComponent<Camera>());
        Inspector.Set(menu, "_upgradeButton", Button(heroMenu, "UpgradeButton", 300f, -340f).transform);
        Inspector.Set(menu, "_menuButton", Child(heroMenu, "MenuButton").transform);
        Button(heroMenu, "NextButton", 200f, -340f);

        GameObject heroes = Child(heroMenu, "Heroes");
        GameObject[] heroObjects = new GameObject[Heroes.Length];
        for (int i = 0; i < Heroes.Length; i++)
        {
            GameObject hero = Child(heroes, Heroes[i][0]);
            HeroSpriteController sprite = hero.AddComponent<HeroSpriteController>();
            Inspector.Set(sprite, "_heroName", Heroes[i][0]);
            sprite.WeaponNameA = (TowerName)Enum.Parse(typeof(TowerName), Heroes[i][1]);
            sprite.WeaponNameB = (TowerName)Enum.Parse(typeof(TowerName), Heroes[i][2]);
            // The menu lays the heroes out in two columns from (108, 10); each shows its two weapons.
            Inspector.Set(sprite, "_weaponA", Button(hero, "HeroButton" + Heroes[i][1], -30f, 0f).gameObject);
            Inspector.Set(sprite, "_weaponB", Button(hero, "HeroButton" + Heroes[i][2], 30f, 0f).gameObject);
            Inspector.Set(sprite, "_heroSprite", Sprite<tk2dSprite>(hero, "Sprite"));
            Inspector.Set(menu, "_" + Heroes[i][0].ToLower() + "HeroSprite", sprite);
            heroObjects[i] = hero;
        }
        Inspector.Set(menu, "_heroTowersPrefab", heroObjects);

        GameObject panel = Child(heroMenu, "HeroUpgradeMenu");
        HeroUpgradeMenuController upgrade = panel.AddComponent<HeroUpgradeMenuController>();
        Inspector.Set(menu, "_heroUpgradeMenuTransform", panel.transform);
        Inspector.Set(menu, "_heroUpgradeMenuController", upgrade);
        Inspector.Set(upgrade, "_heroMenuController", menu);
        Inspector.Set(upgrade, "_highlightTransform", Child(panel, "Highlight").transform);
        Inspector.Set(upgrade, "_highlightPostions", new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero });
        Inspector.Set(upgrade, "_darkRenderers", Renderers(panel, "Dark", 4));
        // The panel's buttons stand left of the heroes.
        Inspector.Set(upgrade, "_buyButton", Button(panel, "hm_BuyButton", -350f, -100f));
        Inspector.Set(upgrade, "_titleText", Text(panel, "Title"));
        Inspector.Set(upgrade, "_talentTitleText", Texts(panel, "TalentTitle", 1));
        Inspector.Set(upgrade, "_descriptionText", Texts(panel, "Description", 1));
        Inspector.Set(upgrade, "_priceText", Text(panel, "Price"));
        Inspector.Set(upgrade, "_talentLevelTextMeshes", Texts(panel, "Level", 3));
        Inspector.Set(upgrade, "_talentLevelBgTextMeshes", Texts(panel, "LevelBg", 3));
        foreach (string icon in new[] { "A", "B", "C", "D" })
        {
            Inspector.Set(upgrade, "_talentIcon" + icon, Sprite<tk2dAnimatedSprite>(panel, "Icon" + icon));
            Button(panel, "hm_Talent" + icon, -450f, -60f * "ABCD".IndexOf(icon));
        }
        Inspector.Set(upgrade, "_currencySpritePremium", Sprite<tk2dSprite>(panel, "Gem"));
        Inspector.Set(upgrade, "_currencySpriteFreemium", Sprite<tk2dSprite>(panel, "Coin"));
        Inspector.Set(upgrade, "_descriptionWrappedTextmesh", new List<WrappedTextMesh>());
    }

    /// <summary>
    /// The tower menu: the boxes of TowerBoxes under its list, Play, the upgrade button and the
    /// tower upgrade panel (its talents, the premium talent and Buy, "um_" buttons).
    /// </summary>
    static void TowerMenu()
    {
        GameObject towerMenu = Prefab("PreGameTowerMenu");
        PreGameMenuController menu = towerMenu.AddComponent<PreGameMenuController>();
        Controller(towerMenu, menu);
        menu._preGameState = PreGameState.TowerSelect;
        Inspector.Set(menu, "_titleText", Text(towerMenu, "Title"));
        Inspector.Set(menu, "_heroBox", Sprite<tk2dSprite>(towerMenu, "HeroBox"));
        Inspector.Set(menu, "_weaponConfirmSprite", Sprite<tk2dSprite>(towerMenu, "WeaponConfirm"));
        GUIButton play = Button(towerMenu, "PlayButton", 400f, -300f);
        Inspector.Set(menu, "_playButton", play);
        Inspector.Set(menu, "_nextButton", play);
        Inspector.Set(menu, "_mapButton", Button(towerMenu, "MapButton", -400f, -300f));
        Inspector.Set(menu, "_heroButton", Button(towerMenu, "HeroButton", -300f, -300f));
        Inspector.Set(menu, "_upgradeHeroesButton", Button(towerMenu, "UpgradeHeroesButton", -200f, -300f));
        Inspector.Set(menu, "_upgradeButton", Button(towerMenu, "UpgradeButton", 300f, -300f).transform);
        Button(towerMenu, "AllTabButton", -400f, 300f);
        Inspector.Set(menu, "_upgradeButtonPosition", new Vector3(300f, -300f, -1f));
        Inspector.Set(menu, "_topPlank", Child(towerMenu, "TopPlank"));
        Inspector.Set(menu, "_framePrefab", Player.CreatePrefab("Frame"));
        Inspector.Set(menu, "_saleRibbonPrefab", Player.CreatePrefab("SaleRibbon"));
        GameObject arrow = Player.CreatePrefab("UpgradeArrow");
        arrow.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
        arrow.AddComponent<GUIButton>();
        Inspector.Set(menu, "_upgradeArrowPrefab", arrow);
        Inspector.Set(menu, "_upgradeArrowTabPrefab", Player.CreatePrefab("UpgradeArrowTab"));
        Inspector.Set(menu, "_viewportCamera", Child(towerMenu, "Viewport").AddComponent<Camera>());
        // The list of boxes fills the menu from its top left.
        Inspector.Set(menu, "_towerBoxParentTransform", Child(towerMenu, "Towers", -450f, 150f).transform);
        Inspector.Set(menu, "_fortressMenuTransform", Child(towerMenu, "FortressMenu").transform);
        Inspector.Set(menu, "_generatorTowerPrefabNames", TowerBoxes[0]);
        Inspector.Set(menu, "_offenseTowerPrefabNames", TowerBoxes[1]);
        Inspector.Set(menu, "_defenceTowerPrefabNames", TowerBoxes[2]);
        Inspector.Set(menu, "_demoTowerPrefabNames", TowerBoxes[3]);
        Inspector.Set(menu, "_towerHighlight", Child(towerMenu, "TowerHighlight").transform);
        Inspector.Set(menu, "_recommendedTransform", Child(towerMenu, "Recommended").transform);
        GameObject bundle = Child(towerMenu, "BundleDeal");
        bundle.AddComponent<BoxCollider>();
        Inspector.Set(menu, "_bundleDealMesh", bundle.AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_bundleButtonDefaultTransform", Child(towerMenu, "BundleButton").transform);
        Inspector.Set(menu, "_recommendedTowerSlots", new List<Transform>());
        Inspector.Set(menu, "_menuButton", Child(towerMenu, "MenuButton").transform);
        Inspector.Set(menu, "_grenadePriceText", Text(towerMenu, "GrenadePrice"));
        Inspector.Set(menu, "_grenadeFreemiumRenderer", Child(towerMenu, "GrenadeCoin").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_grenadePremiumRenderer", Child(towerMenu, "GrenadeGem").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_freeCurrencyTransform", Child(towerMenu, "FreeCurrency").transform);
        Inspector.Set(menu, "_iconMoveSpeed", 2000f);

        // Shown at (150, -135) of the menu once a tower is picked for upgrading.
        GameObject panel = Child(towerMenu, "UpgradeMenu", 150f, -800f, -1f);
        UpgradeMenuController upgrade = panel.AddComponent<UpgradeMenuController>();
        Inspector.Set(menu, "_upgradeTransform", panel.transform);
        Inspector.Set(menu, "_upgradeMenu", upgrade);
        Inspector.Set(upgrade, "_preGameMenu", menu);
        Inspector.Set(upgrade, "_buyButton", Button(panel, "um_BuyButton", 0f, -100f));
        foreach (string talent in new[] { "A1", "A2", "B1", "B2" })
        {
            Inspector.Set(upgrade, "_talentLevelText" + talent, Text(panel, "Level" + talent));
            Button(panel, "um_Talent" + talent, -200f + 100f * (talent[1] - '1') + 200f * (talent[0] - 'A'), 0f);
        }
        Button(panel, "um_TalentPremium", 200f, 0f);
        Inspector.Set(upgrade, "_currentTowerText", Text(panel, "Tower"));
        Inspector.Set(upgrade, "_currentTalentDescriptionText", Texts(panel, "Description", 1));
        Inspector.Set(upgrade, "_currentTalentTitleText", Texts(panel, "TalentTitle", 1));
        Inspector.Set(upgrade, "_currentTalentPriceText", Text(panel, "Price"));
        Inspector.Set(upgrade, "_selectionTransform", Child(panel, "Selection").transform);
        Inspector.Set(upgrade, "_towerLock", Child(panel, "TowerLock").AddComponent<MeshRenderer>());
        Inspector.Set(upgrade, "_padlocks", Renderers(panel, "Padlock", 5));
        Inspector.Set(upgrade, "_stars", Renderers(panel, "Star", 3));
        List<tk2dAnimatedSprite> icons = new List<tk2dAnimatedSprite>();
        for (int i = 0; i < 5; i++) icons.Add(Sprite<tk2dAnimatedSprite>(panel, "Icon" + i));
        Inspector.Set(upgrade, "_icons", icons);
        Inspector.Set(upgrade, "_salesRibbonRenderer", Child(panel, "SaleRibbon").AddComponent<MeshRenderer>());
        Inspector.Set(upgrade, "_currencySpriteFreemium", Sprite<tk2dSprite>(panel, "Coin"));
        Inspector.Set(upgrade, "_currencySpritePremium", Sprite<tk2dSprite>(panel, "Gem"));
        Inspector.Set(upgrade, "_descriptionWrapper", new List<WrappedTextMesh>());
        Inspector.Set(upgrade, "_towerBoxLocation", new Vector3(-300f, 100f, -1f));
    }

    /// <summary>
    /// The in-game HUD: pause, deconstruct and the grenade button (whose consumable drags the
    /// "GrenadeDrag" object), with the GUIController that hands it the presses.
    /// </summary>
    static void Hud()
    {
        GameObject hud = Prefab("InGameHUD");
        GameHUDMenuController hudMenu = hud.AddComponent<GameHUDMenuController>();
        Controller(hud, hudMenu);
        Button(hud, "PauseButton", 450f, 300f);
        Inspector.Set(hudMenu, "_deconstructButton", Button<GUIToggleButton>(hud, "DeconstructButton", 450f, 240f));
        GUIConsumableButton grenade = Button<GUIConsumableButton>(hud, "GrenadeButton", 450f, -300f);
        grenade.tag = "ConsumableButton";
        Inspector.Set(grenade, "_consumableType", ConsumableType.Grenade);
        Consumable consumable = grenade.gameObject.AddComponent<Consumable>();
        Inspector.Set(consumable, "_type", ConsumableType.Grenade);
        Inspector.Set(grenade, "_consumable", consumable);
        Inspector.Set(hudMenu, "_grenadeButton", grenade.gameObject);
        Inspector.Set(hudMenu, "_grenadeDotRenderers", Renderers(hud, "GrenadeDot", 3));
        Inspector.Set(hudMenu, "_towerCreateSound", string.Empty);
        Inspector.Set(hudMenu, "_towerSelectSound", string.Empty);
        Inspector.Set(hudMenu, "_towerRecycleSound", string.Empty);
    }

    /// <summary>
    /// The campaign results screen: its texts, stars and level bar, the window of the towers a level awards, and
    /// the Forward button.
    /// </summary>
    static void AfterActionMenu()
    {
        GameObject afterAction = Prefab("AfterActionMenu");
        AfterActionMenuController menu = afterAction.AddComponent<AfterActionMenuController>();
        Controller(afterAction, menu);
        Inspector.Set(menu, "_awardWindowPrefab", AwardWindow("TowerAwardWindow", "TowerAward"));
        foreach (string field in new[] { "_textLevelNumber", "_textCampaignNumber", "_textEnemiesKilled", "_textTowersDestroyed", "_textFreemiumEarned", "_textPremiumEarned", "_textExperience", "_textExperienceBg", "_textExperienceNext", "_textExperienceNextBg", "_textPlayerLevel" })
        {
            Inspector.Set(menu, field, Text(afterAction, field));
        }
        Inspector.Set(menu, "_appearAnimation", Appear(afterAction));
        Inspector.Set(menu, "_darkSprite", Sprite<tk2dSprite>(afterAction, "Dark"));
        Inspector.Set(menu, "_star1", Child(afterAction, "Star1").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_star2", Child(afterAction, "Star2").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_star3", Child(afterAction, "Star3").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_starParticles", new List<ParticleSystem>());
        Inspector.Set(menu, "_levelBarTransform", Child(afterAction, "LevelBar").transform);
        Inspector.Set(menu, "_nextButton", Button(afterAction, "ForwardButton", 400f, -300f));
    }

    /// <summary>The window of a level-up's rewards, or of a level's towers, with the button that closes it.</summary>
    static GameObject AwardWindow(string path, string type)
    {
        GameObject window = Prefab(path);
        AwardWindowController award = window.AddComponent<AwardWindowController>();
        Controller(window, award);
        Inspector.Set(award, "_awardWindowType", Enum.Parse(typeof(AwardWindowController).GetNestedType("AwardWindowType", System.Reflection.BindingFlags.NonPublic), type));
        Inspector.Set(award, "_transform", window.transform);
        Inspector.Set(award, "_levelText", Text(window, "Level"));
        GameObject wrapper = Child(window, "Text");
        wrapper.AddComponent<TextMesh>();
        Inspector.Set(award, "_textWrapper", wrapper.AddComponent<WrappedTextMesh>());
        GameObject grenadeBox = Child(window, "GrenadeBox");
        Inspector.Set(award, "_grenadeBoxTransform", grenadeBox.transform);
        Inspector.Set(award, "_grenadeText1", Text(grenadeBox, "Count"));
        Inspector.Set(award, "_grenadeText2", Text(grenadeBox, "CountBg"));
        Inspector.Set(award, "_grenadeRenderer", grenadeBox.AddComponent<MeshRenderer>());
        Inspector.Set(award, "_gemRenderer", Child(window, "Gem").AddComponent<MeshRenderer>());
        List<Transform> positions = new List<Transform>();
        for (int i = 0; i < 4; i++) positions.Add(Child(window, "AwardPosition" + i).transform);
        Inspector.Set(award, "_awardPositions", positions);
        Button(window, "AwardButton", -200f, 0f);
        return window;
    }

    /// <summary>
    /// Loads a level through the board, the camera standing 100 behind its anchor as the first scene's does, so
    /// that the menus put in front of the anchor (the results screen at 15) are in front of the camera.
    /// </summary>
    public static void LoadLevel(CampaignBoard board, int campaignNumber, int levelNumber)
    {
        board.LoadLevel(campaignNumber, levelNumber);
        board.Camera.transform.position = new Vector3(0f, 0f, -100f);
        Find(board.Camera, "Anchor").transform.localPosition = new Vector3(0f, 0f, 100f);
    }

    /// <summary>The world point of the camera's screen pixel.</summary>
    public static Vector2 ScreenPoint(Vector3 world)
    {
        Vector3 camera = CameraManager.MainCamera.transform.position;
        return new Vector2(world.x - camera.x + Screen.width * 0.5f, world.y - camera.y + Screen.height * 0.5f);
    }

    /// <summary>A click on the button: the mouse goes down on it in one frame and up in the next.</summary>
    public static void Click(GameObject button)
    {
        Vector2 point = ScreenPoint(button.transform.position);
        Player.SetMouse(point, true);
        Player.RunFrame();
        Player.SetMouse(point, false);
        Player.RunFrame();
    }

    /// <summary>The live object of this name under the root (depth first).</summary>
    public static GameObject Find(GameObject root, string name)
    {
        foreach (Transform t in root.GetComponentsInChildren<Transform>())
        {
            if (t.name == name || t.name == name + "(Clone)") return t.gameObject;
        }
        return null;
    }

    /// <summary>Clicks the button of this name in the live menu of this type.</summary>
    public static void Click<T>(string button) where T : Component
    {
        Component menu = UnityEngine.Object.FindObjectOfType(typeof(T)) as Component;
        Click(Find(menu.gameObject, button));
    }
}

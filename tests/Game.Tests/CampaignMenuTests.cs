using System;
using System.Linq;
using SkyVu.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Campaign levels played through the menus they open, buttons pressed through their GUIControllers: the enemy
/// sign, the hero and tower menus and their upgrade panels, the HUD's tower buttons, tiles and grenade, the
/// results screen and leaving the level. The maker's service runs on this machine for the menus that call it.
/// </summary>
public class CampaignMenuTests : FrameLoopTest, IDisposable
{
    readonly GameServer _server = new GameServer();

    public CampaignMenuTests()
    {
        _server.Start(0);
        Environment.SetEnvironmentVariable("SKYVU_SERVICE_URL", _server.Url);
    }

    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("SKYVU_SERVICE_URL", null);
        _server.Stop();
        Dispose();
    }

    /// <summary>The board with the menus, for a player who owns the two first towers.</summary>
    static CampaignBoard Board()
    {
        CampaignBoard board = new CampaignBoard();
        CampaignMenus.Register(board);
        DataManager.Instance.AddTower(TowerName.AttackTower);
        DataManager.Instance.AddTower(TowerName.Generator);
        return board;
    }

    static void RunUntil(Func<bool> done, int frames = 3000)
    {
        for (int frame = 0; frame < frames && !done() && Player.Exceptions.Count == 0; frame++)
        {
            Player.RunFrame();
        }
        Assert.Empty(Player.Exceptions);
        Assert.True(done());
    }

    static T Live<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
    }

    /// <summary>The level's hero, standing by once the HUD is up (a scene object the scripts do not make).</summary>
    static void HeroStandsBy()
    {
        RunUntil(() => GameHUDMenuController.Instance != null);
        HeroBase hero = new GameObject("Oliver").AddComponent<HeroBase>();
        hero.enabled = false;
        GameHUDMenuController.Instance.Hero = hero;
    }

    /// <summary>The tower menu's All tab, the boxes picked one by one as each lands in the bar, then Play.</summary>
    static void PickTowersAndPlay(params string[] boxes)
    {
        RunUntil(() => Live<PreGameMenuController>() != null);
        Player.RunFrame();
        CampaignMenus.Click<PreGameMenuController>("AllTabButton");
        foreach (string box in boxes)
        {
            CampaignMenus.Click<PreGameMenuController>(box);
            Player.RunFrames(60);
        }
        CampaignMenus.Click<PreGameMenuController>("PlayButton");
    }

    /// <summary>A finger down at one world point, moved to another and held there a while, then lifted.</summary>
    static void Drag(Vector3 from, Vector3 to)
    {
        Player.SetTouches((CampaignMenus.ScreenPoint(from), Vector2.zero, TouchPhase.Began));
        Player.RunFrame();
        Player.SetTouches((CampaignMenus.ScreenPoint(to), CampaignMenus.ScreenPoint(to) - CampaignMenus.ScreenPoint(from), TouchPhase.Moved));
        Player.RunFrames(20);
        Player.SetTouches((CampaignMenus.ScreenPoint(to), Vector2.zero, TouchPhase.Ended));
        Player.RunFrame();
        Player.SetTouches();
        Player.RunFrame();
    }

    static GameObject HudButton(string tower)
    {
        return GameHUDMenuController.Instance.GetComponentsInChildren<GUITowerButton>().Single(b => b.TowerName == tower).gameObject;
    }

    /// <summary>
    /// Level 1 of campaign 1 from its hero menu to the win (two attack towers a lane, at the fastest game
    /// speed), until the results screen opens.
    /// </summary>
    static AfterActionMenuController WinLevel1(CampaignBoard board)
    {
        CampaignMenus.LoadLevel(board, 1, 1);
        HeroStandsBy();
        RunUntil(() => LevelManager.Instance != null && LevelManager.Instance.LevelStarted);
        for (int lane = 1; lane <= CampaignBoard.Lanes; lane++)
        {
            board.PlaceTower("AttackTower", lane, 0);
            board.PlaceTower("AttackTower", lane, 1);
        }
        GameOptions.Instance.GameSpeed = GameSpeed.Fastest;
        RunUntil(() => Live<AfterActionMenuController>() != null, 50 * 100);
        return Live<AfterActionMenuController>();
    }

    static bool Counted(AfterActionMenuController menu)
    {
        return !CampaignMenus.Find(menu.gameObject, "ForwardButton").GetComponent<GUIButton>().isDisabled();
    }

    static string Shown(AfterActionMenuController menu, string text)
    {
        return CampaignMenus.Find(menu.gameObject, text).GetComponent<TextMesh>().text;
    }

    [Fact]
    public void FirstClearReachingExactly500AfterTheTowerAwardLevelsUpOnceAndCountsTo0Of750()
    {
        using (CampaignBoard board = new CampaignBoard())
        {
            // One first clear (250) made already; this one makes 500 and awards the Generator, not owned yet.
            CampaignMenus.Register(board);
            DataManager.Instance.AddTower(TowerName.AttackTower);
            DataManager.Instance.Experience = 250;
            AfterActionMenuController menu = WinLevel1(board);
            Assert.Equal("500", Shown(menu, "_textExperienceNext"));
            RunUntil(() => Live<AwardWindowController>() != null);
            Player.RunFrames(30);
            CampaignMenus.Click<AwardWindowController>("AwardButton");

            // The level-up window opens when the count reaches 500, and the level's rewards are given.
            RunUntil(() => GameObject.Find("LevelUpWindow(Clone)") != null);
            Player.RunFrames(30);
            Assert.Equal(500, DataManager.Instance.Experience);
            Assert.True(DataManager.Instance.OwnsTower(TowerName.Generator));
            Assert.Equal(2, DataManager.Instance.ConsumableGrenade);
            Assert.Contains("OliverAvatar", DataManager.Instance.Avatars);
            CampaignMenus.Click<AwardWindowController>("AwardButton");
            RunUntil(() => Counted(menu));
            Assert.Null(Live<AwardWindowController>());
            Assert.Equal(new[] { "2", "0", "750" }, new[] { "_textPlayerLevel", "_textExperience", "_textExperienceNext" }.Select(text => Shown(menu, text)));
        }
    }

    [Fact]
    public void ForwardOnTheResultsScreenLeavesTheLevelForTheMap()
    {
        using (CampaignBoard board = Board())
        {
            AfterActionMenuController menu = WinLevel1(board);
            RunUntil(() => Counted(menu));

            CampaignMenus.Click<AfterActionMenuController>("ForwardButton");
            RunUntil(() => Application.loadedLevelName == "MapScene");
            Assert.Null(Live<AttackTowerController>());
            Assert.Null(Live<AfterActionMenuController>());
        }
    }

    [Fact]
    public void Campaign2Level1sTowerPicksBecomeTheHudsTowerButtons()
    {
        using (CampaignBoard board = Board())
        {
            CampaignMenus.LoadLevel(board, 2, 1);
            PickTowersAndPlay("GeneratorBox", "BasicAttackBox");
            RunUntil(() => FortressGameManager.Instance.IsStarted);

            Assert.Equal(FortressGameManager.HeroEnum.GrahamAttack, FortressGameManager.Instance.SelectedHero);
            Assert.Null(Live<PreGameMenuController>());
            Assert.Equal(new[] { "Generator", "AttackTower" }, GameHUDMenuController.Instance.GetComponentsInChildren<GUITowerButton>().Select(b => b.TowerName));
        }
    }

    [Fact]
    public void Level2TakesTowersDraggedOntoFreeTilesWithTheJoulesForThem()
    {
        using (CampaignBoard board = Board())
        {
            // The level pays 10 joules every 5 seconds of play.
            Inspector.Set(((GameObject)Resources.Load("Campaign1/LevelManager1")).GetComponent<LevelManager>(), "_incomeRate", 10);
            CampaignMenus.LoadLevel(board, 1, 2);
            HeroStandsBy();
            RunUntil(() => LevelManager.Instance != null && LevelManager.Instance.LevelStarted);
            Vector3 tileA = CampaignBoard.TilePosition(4, 0);
            Vector3 tileB = CampaignBoard.TilePosition(4, 1);

            Drag(HudButton("AttackTower").transform.position, tileA);
            Assert.Equal(25, LevelManager.Instance.Economy);
            // 50 joules for a generator: not yet.
            Drag(HudButton("Generator").transform.position, tileB);
            Assert.Null(Live<GeneratorTowerController>());
            RunUntil(() => LevelManager.Instance.Economy >= 50);
            int economy = LevelManager.Instance.Economy;
            Drag(HudButton("Generator").transform.position, tileA);
            Assert.Null(Live<GeneratorTowerController>());
            Assert.Equal(economy, LevelManager.Instance.Economy);
            // A tower too dear to pick, dragged onto a tile while another is picked, clears the pick and
            // builds nothing.
            Drag(HudButton("Generator").transform.position, HudButton("Generator").transform.position);
            Drag(HudButton("AttackTower").transform.position, CampaignBoard.TilePosition(4, 2));
            Assert.Null(Live<GeneratorTowerController>());
            Assert.Equal(economy, LevelManager.Instance.Economy);
            Drag(HudButton("Generator").transform.position, tileB);

            Assert.Equal(economy - 50, LevelManager.Instance.Economy);
            Assert.Equal(tileA.x, Live<AttackTowerController>().transform.position.x);
            Assert.Equal(tileB.x, Live<GeneratorTowerController>().transform.position.x);
        }
    }

    /// <summary>The menu's buy button refuses the first talent's first level one coin short, and buys it for 1000.</summary>
    static void BuyFirstTalentFor1000Coins<T>(string buyButton, TowerName tower) where T : Component
    {
        DataManager.Instance.Freemium = 999;
        CampaignMenus.Click<T>(buyButton);
        Assert.Equal(0, DataManager.Instance.SavedUpgradeData[tower][0]);
        Assert.Equal(999, DataManager.Instance.Freemium);
        DataManager.Instance.Freemium = 1000;
        CampaignMenus.Click<T>(buyButton);
        Assert.Equal(1, DataManager.Instance.SavedUpgradeData[tower][0]);
        Assert.Equal(0, DataManager.Instance.Freemium);
    }

    [Fact]
    public void HeroAndTowerTalentsAreBoughtInThePreGameMenusWithTheCoinsForThem()
    {
        using (CampaignBoard board = Board())
        {
            // Tower talents are bought while logged in to the maker's service.
            DataManager.Instance.UserSelectedName = "Talented";
            RunUntil(() => LoginManager.Instance.IsLoggedIn);
            // A player with grenades, so the tower menu's tutorial of buying them does not run.
            DataManager.Instance.ConsumableGrenade = 1;
            CampaignMenus.LoadLevel(board, 1, 3);
            RunUntil(() => Live<PreGameHeroMenuController>() != null);
            Player.RunFrame();

            // Oliver's rifle, the hero chosen: its first talent's first level costs 1000 coins.
            CampaignMenus.Click<PreGameHeroMenuController>("UpgradeButton");
            CampaignMenus.Click<PreGameHeroMenuController>("hm_TalentA");
            BuyFirstTalentFor1000Coins<PreGameHeroMenuController>("hm_BuyButton", TowerName.OliverRifle);

            CampaignMenus.Click<PreGameHeroMenuController>("NextButton");
            RunUntil(() => Live<PreGameMenuController>() != null);
            Player.RunFrame();
            // Towers not owned are listed for sale.
            Assert.True(CampaignMenus.Find(Live<PreGameMenuController>().gameObject, "KnightBox").GetComponent<GUITowerButton>().IsPurchaseTower);
            CampaignMenus.Click<PreGameMenuController>("AllTabButton");
            CampaignMenus.Click<PreGameMenuController>("GeneratorBox");
            Player.RunFrames(60);
            // The generator's upgrades open on its first talent, 1000 coins.
            CampaignMenus.Click<PreGameMenuController>("UpgradeButton");
            BuyFirstTalentFor1000Coins<PreGameMenuController>("um_BuyButton", TowerName.Generator);
        }
    }

    [Fact]
    public void GrenadeTutorialEndsWhenAGrenadeIsDraggedAndDroppedAndIsMarkedDone()
    {
        using (CampaignBoard board = Board())
        {
            DataManager.Instance.ConsumableGrenade = 2;
            CampaignMenus.LoadLevel(board, 1, 3);
            RunUntil(() => Live<PreGameHeroMenuController>() != null);
            Player.RunFrame();
            CampaignMenus.Click<PreGameHeroMenuController>("NextButton");
            PickTowersAndPlay("GeneratorBox", "BasicAttackBox");
            HeroStandsBy();
            Assert.Equal(Tutorial.Grenade, TutorialManager.Instance.Tutorial);
            // The first enemy out brings three more; five seconds on, the game stops at the drag step.
            RunUntil(() => TutorialManager.Instance.TutorialState == TutorialState.DragGrenade);
            Assert.Equal(0f, Time.timeScale);

            GameObject grenade = CampaignMenus.Find(GameHUDMenuController.Instance.gameObject, "GrenadeButton");
            Drag(grenade.transform.position, CampaignBoard.TilePosition(4, 3));

            Assert.Equal(Tutorial.None, TutorialManager.Instance.Tutorial);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(DataManager.Instance.GrenadeTutorialDone);
            Assert.Equal(1, DataManager.Instance.ConsumableGrenade);
            Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        }
    }

    [Fact]
    public void QuickMatchPlayedWithNoWinsLoadsTheComputerMatchAndClosesTheMenus()
    {
        using (CampaignBoard board = Board())
        {
            FortressGameManager.Instance.CurrentGameType = SkyVuEngine.Core.Enums.GameType.Multiplayer;
            FortressGameManager.Instance.CurrentGameMode = SkyVuEngine.Core.Enums.GameMode.Multiplayer;
            board.BuildScene();
            GameObject menu = UnityEngine.Object.Instantiate(Resources.Load("PreGameTowerMenu")) as GameObject;
            menu.transform.parent = GameObject.Find("Anchor").transform;
            PickTowersAndPlay("GeneratorBox", "BasicAttackBox");

            Assert.Equal("MultiplayerAI", Application.loadedLevelName);
            Assert.True(FortressGameManager.Instance.IsMultiplayerAIMatch);
            Assert.Equal(new[] { "GeneratorBox", "BasicAttackBox" }, FortressGameManager.Instance.MultiplayerTowers);
            Assert.Null(Live<GUIController>());
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Plays the editor's and the boot scene's part for the campaign tests: the managers the first
/// scene holds, the camera, and the prefabs a campaign level loads (lanes, spawner, map, level
/// manager, fortress, level, huggables, an attack tower and its projectile, the HUD and the menus it
/// opens), each with the serialized values a prefab would carry.
/// </summary>
sealed class CampaignBoard : IDisposable
{
    public const int Lanes = 5;
    public const float LaneStartX = 900f;
    public const float LaneEndX = 0f;
    public const float FortressX = 100f;

    readonly string _dataFolder;

    public GameObject Managers { get; private set; }
    public GameObject Camera { get; private set; }

    public CampaignBoard()
    {
        _dataFolder = Path.Combine(Path.GetTempPath(), "gameplay-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dataFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dataFolder);
        Photon.StandIn.Server.Reset();
        PhotonNetwork.offlineMode = true;

        Managers = new GameObject("GameManager");
        Managers.AddComponent<FortressGameManager>();
        Managers.AddComponent<DataManager>();
        Managers.AddComponent<GameOptions>();
        AudioController audio = Managers.AddComponent<AudioController>();
        Inspector.Set(audio, "_musicAudio", Child(Managers, "Music").AddComponent<AudioSource>());
        Inspector.Set(audio, "_effectsAudio", Child(Managers, "Effects").AddComponent<AudioSource>());
        Inspector.Set(audio, "_voiceAudio", Child(Managers, "Voice").AddComponent<AudioSource>());
        Managers.AddComponent<MatchMaking>();
        Managers.AddComponent<LoadingMenuController>();
        Inspector.Set(Managers.AddComponent<GameAchievementManager>(), "_achievements", new List<GameAchievement>());

        RegisterCampaignPrefabs();
        Player.RunFrame();
        GameOptions.Instance.DialogueOn = false;
    }

    /// <summary>
    /// What the campaign scene holds: the camera with its anchor, and the menu input under it.
    /// </summary>
    void BuildCampaignScene()
    {
        // Made as a prefab first, so the camera manager wakes up with its fields set.
        GameObject cameraPrefab = Player.CreatePrefab("Camera");
        Camera camera = cameraPrefab.AddComponent<Camera>();
        tk2dCamera tk2d = cameraPrefab.AddComponent<tk2dCamera>();
        CameraManager cameraManager = cameraPrefab.AddComponent<CameraManager>();
        Inspector.Set(cameraManager, "_camera", camera);
        Inspector.Set(cameraManager, "_cameraComponent", tk2d);
        cameraPrefab.AddComponent<InteractionController>();
        GameObject anchor = Child(cameraPrefab, "Anchor");
        anchor.AddComponent<tk2dCameraAnchor>();
        Child(anchor, "Menu").AddComponent<GUIController>();
        Camera = UnityEngine.Object.Instantiate(cameraPrefab) as GameObject;
        Camera.name = "Camera";
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        try { Directory.Delete(_dataFolder, true); } catch (IOException) { }
    }

    static GameObject Prefab(string path, string name = null)
    {
        GameObject prefab = Player.CreatePrefab(name ?? path);
        Player.Register(path, prefab);
        return prefab;
    }

    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static BoxCollider Box(GameObject go, float width, float height)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, 10f);
        return box;
    }

    public static float LaneY(int lane)
    {
        return 500f - (lane - 1) * 90f;
    }

    public static string TileName(int lane, int column)
    {
        return "Tile" + lane + "_" + column;
    }

    public static Vector3 TilePosition(int lane, int column)
    {
        return new Vector3(200f + column * 75f, LaneY(lane), 0f);
    }

    void RegisterCampaignPrefabs()
    {
        GameObject campaignManager = Prefab("CampaignManager");
        campaignManager.AddComponent<DontDestroy>();
        CampaignManager campaign = campaignManager.AddComponent<CampaignManager>();
        Inspector.Set(campaign, "_numberOfLevels", 10);
        Inspector.Set(campaign, "_numberOfCampaigns", 3);

        // Five lanes from x 900 down to x 0 (the fortresses stand at x 100), 90 apart from y 500.
        GameObject lanes = Prefab("Lanes");
        lanes.AddComponent<LaneManager>();
        List<Lane> laneList = new List<Lane>();
        for (int i = 1; i <= Lanes; i++)
        {
            Lane lane = Child(lanes, "Lane" + i).AddComponent<Lane>();
            Inspector.Set(lane, "_number", i);
            Inspector.Set(lane, "_beginning", new Vector3(LaneStartX, LaneY(i), 0f));
            Inspector.Set(lane, "_end", new Vector3(LaneEndX, LaneY(i), 0f));
            laneList.Add(lane);
            // Nine tiles a lane, 75 apart from x 200.
            for (int column = 0; column < 9; column++)
            {
                GameObject tile = Child(lane.gameObject, TileName(i, column));
                tile.layer = LayerMask.NameToLayer("Tile");
                tile.transform.position = TilePosition(i, column);
                Inspector.Set(tile.AddComponent<Tile>(), "_laneName", "Lane" + i);
            }
        }
        PlayerLanes playerLanes = lanes.AddComponent<PlayerLanes>();
        Inspector.Set(playerLanes, "_lanes", laneList);
        Inspector.Set(playerLanes, "_playerNumber", 1);

        GameObject spawner = Prefab("Spawner");
        spawner.AddComponent<EnemySpawner>();
        for (int i = 1; i <= Lanes; i++)
        {
            SpawnPoint point = Child(spawner, "Point" + i).AddComponent<SpawnPoint>();
            Inspector.Set(point, "_laneName", "Lane" + i);
        }

        Prefab("Map");
        Prefab("Campaign1/Background1");

        GameObject levelManager = Prefab("Campaign1/LevelManager1", "LevelManager1");
        LevelManager manager = levelManager.AddComponent<LevelManager>();
        GameObject jouleBox = Child(levelManager, "JouleBox");
        jouleBox.transform.position = new Vector3(50f, 600f, 0f);
        Inspector.Set(manager, "_joulesMoveTo", jouleBox);
        Inspector.Set(manager, "_startingEconomy", 100);

        GameObject fortress = Prefab("Fortress01");
        fortress.layer = LayerMask.NameToLayer("Tower");
        fortress.tag = "Fortress";
        Box(fortress, 60f, 80f);
        FortressTowerController fortressTower = fortress.AddComponent<FortressTowerController>();
        Inspector.Set(fortressTower, "_photonView", fortress.AddComponent<PhotonView>());
        Inspector.Set(fortressTower, "_towerName", TowerName.Fortress01);
        Inspector.Set(fortressTower, "_maxHealth", 20f);
        Inspector.Set(fortressTower, "_damageSound", string.Empty);
        Inspector.Set(fortressTower, "_stateAnimationNames", new string[0]);
        Inspector.Set(fortressTower, "_upgradesValuesA", new float[0]);

        GameObject level = Prefab("Level");
        level.AddComponent<PhotonView>();
        level.AddComponent<Level>();

        Huggable("RedHuggable", EnemyName.RedHuggable, 10f, 2, 15);
        Huggable("PinkHuggable", EnemyName.PinkHuggable, 15f, 3);

        Prefab("TowerExplosion");
        // The after-action menu's own work is not played here: its controller only marks the menu
        // loaded as it wakes.
        Prefab("AfterActionMenu").AddComponent<AfterActionMenuController>().enabled = false;
        Prefab("HealthBar");

        // The basic attack tower: 5 damage a shot, a shot every second, 600 range; its projectile
        // flies 300 a second.
        GameObject projectile = Prefab("BasicProjectile");
        Box(projectile, 10f, 10f);
        projectile.AddComponent<ProjectileController>();
        GameObject attackTower = Prefab("AttackTower");
        attackTower.layer = LayerMask.NameToLayer("Tower");
        Box(attackTower, 50f, 60f);
        AttackTowerController attack = attackTower.AddComponent<AttackTowerController>();
        Inspector.Set(attack, "_photonView", attackTower.AddComponent<PhotonView>());
        Inspector.Set(attack, "_towerName", TowerName.AttackTower);
        Inspector.Set(attack, "_projectilePrefab", projectile);
        Inspector.Set(attack, "_amountOfDamage", 5f);
        Inspector.Set(attack, "_coolDown", 1f);
        Inspector.Set(attack, "_range", 600f);
        Inspector.Set(attack, "_maxHealth", 10f);
        Inspector.Set(attack, "_attackSound", string.Empty);
        Inspector.Set(attack, "_windUpSound", string.Empty);
        Inspector.Set(attack, "_attackClip", string.Empty);
        Inspector.Set(attack, "_idleClip", string.Empty);
        Inspector.Set(attack, "_onFireParticles", new List<ParticleSystem>());

        // The generator: hugs the first huggable within 100 ahead in its lane, a 10-joule coin and
        // a quarter of the huggable's health every second.
        GameObject coin = Prefab("Coin");
        CoinScript coinScript = coin.AddComponent<CoinScript>();
        Inspector.Set(coinScript, "_minScale", 1f);
        Inspector.Set(coinScript, "_maxScale", 2f);
        Inspector.Set(coinScript, "_maxAmountOfJoulesForScaleScale", 100f);
        GameObject arms = Prefab("GeneratorArms");
        arms.AddComponent<tk2dAnimatedSprite>();
        arms.AddComponent<ArmsController>();
        GameObject generator = Prefab("Generator");
        generator.layer = LayerMask.NameToLayer("Tower");
        Box(generator, 50f, 60f);
        GeneratorTowerController generatorTower = generator.AddComponent<GeneratorTowerController>();
        Inspector.Set(generatorTower, "_photonView", generator.AddComponent<PhotonView>());
        Inspector.Set(generatorTower, "_sprite", generator.AddComponent<tk2dAnimatedSprite>());
        Inspector.Set(generatorTower, "_towerName", TowerName.Generator);
        Inspector.Set(generatorTower, "_generatorArms", arms);
        Inspector.Set(generatorTower, "_coinPrefab", coin);
        Inspector.Set(generatorTower, "_towerSpecial1", 10f);
        Inspector.Set(generatorTower, "_amountOfDamage", 25f);
        Inspector.Set(generatorTower, "_range", 100f);
        Inspector.Set(generatorTower, "_maxHealth", 10f);
        Inspector.Set(generatorTower, "_attackClip", string.Empty);
        Inspector.Set(generatorTower, "_idleClip", string.Empty);

        GameObject gameOver = Prefab("GameOverMenu");
        GameOverMenuController gameOverMenu = gameOver.AddComponent<GameOverMenuController>();
        GameObject tip = Child(gameOver, "Tip");
        tip.AddComponent<TextMesh>();
        Inspector.Set(gameOverMenu, "_textTip", tip.AddComponent<WrappedTextMesh>());

        GameObject tileHighlight = Prefab("TileHighlight");
        tileHighlight.AddComponent<MeshRenderer>();
        TileHighlight highlight = tileHighlight.AddComponent<TileHighlight>();
        GameObject arrow = Child(tileHighlight, "Arrow");
        arrow.AddComponent<MeshRenderer>();
        GameObject particles = Child(tileHighlight, "TileParticleController");
        particles.AddComponent<MeshRenderer>();
        Inspector.Set(highlight, "_arrow", arrow);
        Inspector.Set(highlight, "_particleController", particles);

        GameObject speedButton = Prefab("SpeedButton");
        GUISwitchButton speedSwitch = speedButton.AddComponent<GUISwitchButton>();
        Inspector.Set(speedSwitch, "_clips", new[] { "X1", "X2", "X3" });

        GameObject progress = Prefab("LevelProgress");
        LevelProgressController progressController = progress.AddComponent<LevelProgressController>();
        Inspector.Set(progressController, "_progressBar", Child(progress, "Bar").AddComponent<tk2dSprite>());
        GameObject meter = Child(progress, "Meter");
        meter.AddComponent<MeshRenderer>();
        Inspector.Set(progressController, "_alphaCutoffMeter", meter.AddComponent<AlphaCutoffMeter>());
        Prefab("WaveMarker");

        GameObject hud = Prefab("InGameHUD");
        GameHUDMenuController hudMenu = hud.AddComponent<GameHUDMenuController>();
        Inspector.Set(hudMenu, "_grenadeButton", Child(hud, "GrenadeButton"));
        Inspector.Set(hudMenu, "_towerCreateSound", string.Empty);
        Inspector.Set(hudMenu, "_towerSelectSound", string.Empty);
        Inspector.Set(hudMenu, "_towerRecycleSound", string.Empty);
        Inspector.Set(hudMenu, "_grenadeDotRenderers", new List<Renderer>());
    }

    /// <summary>
    /// A huggable prefab: walks 40 units a second, hits towers in front of it for 2 a second.
    /// </summary>
    public static GameObject Huggable(string name, EnemyName enemyName, float health, int threat, int bounty = 0)
    {
        GameObject huggable = Prefab(name);
        huggable.layer = LayerMask.NameToLayer("EnemyLeft");
        huggable.AddComponent<PhotonView>();
        Box(huggable, 30f, 40f);
        SpawnData spawnData = huggable.AddComponent<SpawnData>();
        Inspector.Set(spawnData, "_threat", threat);
        EnemyBase enemy = huggable.AddComponent<EnemyBase>();
        Inspector.Set(enemy, "_enemyName", enemyName);
        Inspector.Set(enemy, "_maxHealth", health);
        Inspector.Set(enemy, "_speed", 40f);
        Inspector.Set(enemy, "_damage", 2f);
        Inspector.Set(enemy, "_bounty", bounty);
        return huggable;
    }

    int _towersPlaced;

    /// <summary>
    /// Places a tower as the HUD does: through Photon, with its name, tile, enemy layer, a start
    /// half a second ahead and the saved talent levels.
    /// </summary>
    public GameObject PlaceTower(string towerName, int lane, int column)
    {
        object[] data = { towerName + _towersPlaced++, TileName(lane, column), "EnemyLeft", PhotonNetwork.time + 0.5, new int[5] };
        return PhotonNetwork.Instantiate(towerName, TilePosition(lane, column), Quaternion.identity, 0, data);
    }

    /// <summary>
    /// Loads level 1 or 2 of campaign 1 (they open the hero menu) through the campaign manager, plays the pre-game menu's part (the
    /// HUD it makes, then ready) and runs frames until the level has begun.
    /// </summary>
    public Level StartLevel(int levelNumber)
    {
        Prefab("PreGameHeroMenu");
        // As a world-map button would, from within a frame: the campaign scene replaces this one at
        // its end.
        CampaignManager campaign = CampaignManager.Instance;
        new GameObject("Button").AddComponent<FrameAction>().Action = () => campaign.LoadAndStartLevel(levelNumber, 1, true, false);
        Player.RunFrame();
        BuildCampaignScene();
        for (int i = 0; i < 1000 && !FortressGameManager.Instance.IsStarted && Player.Exceptions.Count == 0; i++)
        {
            if (GameHUDMenuController.Instance == null && GameObject.Find("PreGameHeroMenu(Clone)") != null)
            {
                // The pre-game menu's Play: the HUD with the picked towers, then ready.
                GameHUDMenuController hud = (UnityEngine.Object.Instantiate(Resources.Load("InGameHUD")) as GameObject).GetComponent<GameHUDMenuController>();
                hud.transform.parent = Camera.transform;
                hud.Towers = new GameObject[0];
                FortressGameManager.Instance.IsReady = true;
            }
            Player.RunFrame();
        }
        Player.RunFrames(5);
        if (GameHUDMenuController.Instance != null)
        {
            // The level's hero, standing by (it only voices the player's distress here).
            HeroBase hero = new GameObject("Oliver").AddComponent<HeroBase>();
            hero.enabled = false;
            GameHUDMenuController.Instance.Hero = hero;
        }
        return LevelManager.Instance != null ? LevelManager.Instance.CurrentLevel : null;
    }

    /// <summary>
    /// Loads a level of a campaign through the campaign manager as a world-map button does, and
    /// builds the campaign scene once it has loaded; the menus the level opens are the registered ones.
    /// </summary>
    public void LoadLevel(int campaignNumber, int levelNumber)
    {
        CampaignManager campaign = CampaignManager.Instance;
        new GameObject("Button").AddComponent<FrameAction>().Action = () => campaign.LoadAndStartLevel(levelNumber, campaignNumber, true, false);
        Player.RunFrame();
        BuildCampaignScene();
    }

    /// <summary>The camera a menu is opened under, with its anchor, as the campaign scene holds it.</summary>
    public void BuildScene()
    {
        BuildCampaignScene();
    }
}

/// <summary>Runs an action once, in its first Update, as a button handler would.</summary>
sealed class FrameAction : MonoBehaviour
{
    public System.Action Action;

    void Update()
    {
        if (Action != null)
        {
            System.Action action = Action;
            Action = null;
            action();
        }
    }
}

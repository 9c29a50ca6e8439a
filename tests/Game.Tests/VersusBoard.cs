using System;
using System.Collections.Generic;
using System.Reflection;
using SkyVu.StandIn;
using SkyVuEngine.Core.Enums;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Plays the editor's part for the versus matches, on top of the campaign board's managers and
/// prefabs: the multiplayer menu's scene, each side's lanes (five a side, nine tiles a lane), maps,
/// spawn points and level manager, the heroes, the computer player, the tutorial's arrows and text
/// boxes, the RPC manager and the after-action menu. Player 1's side is the left one: its enemies
/// walk from x -100 to x -850 past its fortresses at x -750; player 2's walk from x 260 to x 1010
/// past its fortresses at x 910.
/// </summary>
sealed class VersusBoard : IDisposable
{
    public const float ScrollLeft = -400f;
    public const float ScrollRight = 400f;

    readonly CampaignBoard _campaign;

    public GameObject Camera { get; private set; }

    GameServer _server;

    /// <summary>The game network's service stand-in, online.</summary>
    public GameServer Server { get { return _server; } }

    /// <summary>
    /// Online, the game network's service stand-in runs on this machine and the login manager signs
    /// the player up once it has a name (see SignUp).
    /// </summary>
    public VersusBoard(bool online = false)
    {
        if (online)
        {
            _server = new GameServer();
            _server.Start(0);
            Environment.SetEnvironmentVariable("SKYVU_SERVICE_URL", _server.Url);
        }
        _campaign = new CampaignBoard();
        _campaign.Managers.AddComponent<FriendObserver>();
        _campaign.Managers.AddComponent<LoadingManager>();
        RegisterVersusPrefabs();
        if (online)
        {
            _campaign.Managers.AddComponent<PlayerController>();
            _campaign.Managers.AddComponent<LoginManager>();
        }
        Player.RunFrames(2);
    }

    /// <summary>
    /// The player picks a name and the login manager signs it up (a login drops Photon); then the
    /// game is back on Photon as after single-player play (the campaign board plays offline).
    /// </summary>
    public void SignUp(string gamerTag)
    {
        DataManager.Instance.UserSelectedName = gamerTag;
        for (int frame = 0; frame < 1000 && !(LoginManager.Instance.IsLoggedIn && MatchMaking.Instance.State == MatchMakingState.NotConnected); frame++)
        {
            Player.RunFrame();
        }
        MatchMaking.Instance.SinglePlayerEnded();
        Player.RunFrames(3);
    }

    public void Dispose()
    {
        if (_server != null)
        {
            Environment.SetEnvironmentVariable("SKYVU_SERVICE_URL", null);
            _server.Stop();
        }
        _campaign.Dispose();
    }

    static GameObject Prefab(string path)
    {
        GameObject prefab = Player.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
        Player.Register(path, prefab);
        return prefab;
    }

    static T Field<T>(object component, string field)
    {
        for (Type t = component.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                return (T)info.GetValue(component);
            }
        }
        throw new MissingFieldException(component.GetType().Name, field);
    }

    /// <summary>
    /// The scene a level is built in: the camera (scrolling between the two sides) with its anchor,
    /// and the menu input under it.
    /// </summary>
    public void BuildScene()
    {
        Camera = new GameObject("Camera");
        Camera.SetActive(false);
        CameraManager cameraManager = Camera.AddComponent<CameraManager>();
        Inspector.Set(cameraManager, "_camera", Camera.AddComponent<Camera>());
        Inspector.Set(cameraManager, "_cameraComponent", Camera.AddComponent<tk2dCamera>());
        Camera.AddComponent<InteractionController>();
        MultiplayerCamera scroll = Camera.AddComponent<MultiplayerCamera>();
        Inspector.Set(scroll, "_maxScrollLeft", ScrollLeft);
        Inspector.Set(scroll, "_maxScrollRight", ScrollRight);
        GameObject anchor = CampaignBoard.Child(Camera, "Anchor");
        anchor.AddComponent<tk2dCameraAnchor>();
        CampaignBoard.Child(anchor, "Menu").AddComponent<GUIController>();
        Camera.SetActive(true);
    }

    /// <summary>
    /// The multiplayer menu's scene: the menu under the camera's anchor, with the enemies it offers.
    /// </summary>
    public MultiplayerMenuController OpenMultiplayerMenu()
    {
        BuildScene();
        GameObject menuObject = CampaignBoard.Child(Camera.transform.FindChild("Anchor").gameObject, "MultiplayerMenu");
        menuObject.SetActive(false);
        MultiplayerMenuController menu = menuObject.AddComponent<MultiplayerMenuController>();
        Inspector.Set(menu, "_enemies", new List<EnemyName> { EnemyName.RedHuggable, EnemyName.PinkHuggable });
        menuObject.SetActive(true);
        Player.RunFrames(5);
        return menu;
    }

    /// <summary>The button the player lets go of, as GUIController hands it to the menu.</summary>
    public static T Press<T>(T menu, string buttonName, string tag = "Untagged") where T : IButtonListener
    {
        GUIButton button = new GameObject(buttonName).AddComponent<GUIButton>();
        button.tag = tag;
        menu.ButtonUnpressed(button);
        return menu;
    }

    /// <summary>The HUD's enemy button pressed: sends a red huggable to the other side.</summary>
    public static void SendHuggable()
    {
        GameObject buttonObject = new GameObject("RedHuggableBox");
        buttonObject.tag = "EnemyButton";
        buttonObject.SetActive(false);
        GUIEnemyButton button = buttonObject.AddComponent<GUIEnemyButton>();
        Inspector.Set(button, "_enemyName", EnemyName.RedHuggable);
        button.Cost = 20f;
        GameHUDMenuController.Instance.ButtonPressed(button);
    }

    /// <summary>Two fingers dragged across the screen by dx pixels, over a frame.</summary>
    public static void DragTwoFingers(float dx)
    {
        Player.SetTouches((new Vector2(500f, 300f), new Vector2(dx, 0f), TouchPhase.Moved), (new Vector2(600f, 300f), new Vector2(dx, 0f), TouchPhase.Moved));
        Player.RunFrame();
        Player.SetTouches();
    }

    /// <summary>A tap: one finger down for a frame, up the next.</summary>
    public static void Tap()
    {
        Player.SetTouches((new Vector2(500f, 300f), Vector2.zero, TouchPhase.Began));
        Player.RunFrame();
        Player.SetTouches((new Vector2(500f, 300f), Vector2.zero, TouchPhase.Ended));
        Player.RunFrame();
        Player.SetTouches();
    }

    public static float LaneY(int lane)
    {
        return CampaignBoard.LaneY(lane);
    }

    void RegisterVersusPrefabs()
    {
        Prefab("PreGameHeroMenu");
        Prefab("MultiplayerWaitDropDown");
        Prefab("DefaultAvatar");

        // The enemies the versus level data lists, beside the campaign board's red and pink ones.
        CampaignBoard.Huggable("BlueHuggable", EnemyName.BlueHuggable, 20f, 4);
        CampaignBoard.Huggable("GreenHuggable", EnemyName.GreenHuggable, 20f, 4);
        CampaignBoard.Huggable("OrangeHuggable", EnemyName.OrangeHuggable, 20f, 4);

        for (int player = 1; player <= 2; player++)
        {
            RegisterSide(player);
        }

        GameObject spawner = Prefab("Multiplayer/MultiplayerSpawner");
        MultiplayerSpawner spawnerComponent = spawner.AddComponent<MultiplayerSpawner>();
        // Each player's spawn points send its enemies down the other side's lanes.
        for (int player = 1; player <= 2; player++)
        {
            GameObject[] points = new GameObject[CampaignBoard.Lanes];
            for (int lane = 1; lane <= CampaignBoard.Lanes; lane++)
            {
                points[lane - 1] = CampaignBoard.Child(spawner, "Player" + player + "SpawnPoint" + lane);
                Inspector.Set(points[lane - 1].AddComponent<SpawnPoint>(), "_laneName", "Player" + (3 - player) + "Lane" + lane);
            }
            Inspector.Set(spawnerComponent, "_player" + player + "SpawnPoints", points);
        }

        for (int level = 1; level <= 3; level++)
        {
            GameObject levelManager = Prefab("Multiplayer/LevelManager" + level);
            Inspector.Set(levelManager.AddComponent<LevelManager>(), "_joulesMoveTo", CampaignBoard.Child(levelManager, "JouleBox"));
        }

        // The heroes: both weapons' clips, the ammo meter over them.
        GameObject clips = Player.CreatePrefab("HeroAnimations");
        tk2dSpriteAnimation library = clips.AddComponent<tk2dSpriteAnimation>();
        string[] clipNames = { "idle", "pickup", "weaponIdle", "drop", "attack", "annoyed" };
        library.clips = Array.ConvertAll(clipNames, clip => new tk2dSpriteAnimationClip { name = clip, frames = new[] { new tk2dSpriteAnimationFrame() }, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
        foreach (string path in new[] { "Recharge", "Recharge2" })
        {
            GameObject recharge = Prefab(path);
            GameObject meter = CampaignBoard.Child(recharge, "Meter");
            meter.AddComponent<MeshRenderer>();
            Inspector.Set(recharge.AddComponent<HeroRechargeController>(), "_alphaCutoffMeter", meter.AddComponent<AlphaCutoffMeter>());
        }
        foreach (string heroName in new[] { "Oliver", "Graham", "Riggs" })
        {
            GameObject heroPrefab = Prefab(heroName);
            heroPrefab.AddComponent<tk2dAnimatedSprite>().anim = library;
            HeroBase hero = heroPrefab.AddComponent<HeroBase>();
            Inspector.Set(hero, "_rechargeHUD", Resources.Load("Recharge"));
            Inspector.Set(hero, "_weapon1Ammo", 5);
            Inspector.Set(hero, "_weapon2Ammo", 5);
            foreach (string list in new[] { "_weapon1Sounds", "_weapon2Sounds", "_distressedSounds", "_excitedSounds", "_finishRechargingSounds", "_startRechargingSounds", "_annoyedSounds" })
            {
                Inspector.Set(hero, list, new List<string>());
            }
            Inspector.Set(hero, "_weapon1PickupSound", string.Empty);
            Inspector.Set(hero, "_weapon2PickupSound", string.Empty);
            Inspector.Set(hero, "_idleClip", "idle");
            foreach (string weapon in new[] { "1", "2" })
            {
                Inspector.Set(hero, "_weaponPickup" + weapon, "pickup");
                Inspector.Set(hero, "_weaponIdle" + weapon, "weaponIdle");
                Inspector.Set(hero, "_weaponDrop" + weapon, "drop");
                Inspector.Set(hero, "_attackClip" + weapon, "attack");
            }
            Inspector.Set(hero, "_annoyedClip", "annoyed");
        }
        GameObject names = Prefab("TextMeshesPrefab");
        CampaignBoard.Child(names, "Name").AddComponent<TextMesh>();
        CampaignBoard.Child(names, "Shadow").AddComponent<TextMesh>();

        Prefab("AIPlayer").AddComponent<AIPlayerController>();
        GameObject melee = Prefab("MeleeTower");
        melee.layer = LayerMask.NameToLayer("Tower");
        MeleeTowerController meleeTower = melee.AddComponent<MeleeTowerController>();
        Inspector.Set(meleeTower, "_photonView", melee.AddComponent<PhotonView>());
        Inspector.Set(meleeTower, "_towerName", TowerName.MeleeTower);
        Inspector.Set(meleeTower, "_maxHealth", 10f);
        foreach (string clip in new[] { "_attackSound", "_attackClip", "_idleClip", "_brokenAnimation", "_flashAnimation" })
        {
            Inspector.Set(meleeTower, clip, string.Empty);
        }

        // The tutorial's pointers and words.
        GameObject textBox = Prefab("TutorialTextBox");
        CampaignBoard.Child(textBox, "Text").AddComponent<TextMesh>().gameObject.AddComponent<WrappedTextMesh>();
        foreach (string path in new[] { "TutorialArrow", "TutorialHand" })
        {
            Prefab(path).AddComponent<BoucingArrow>();
        }
        Prefab("TutorialLongArrow");

        // The HUD's enemy box and recycle button.
        GameObject hud = Resources.Load("InGameHUD") as GameObject;
        Inspector.Set(hud.GetComponent<GameHUDMenuController>(), "_deconstructButton", CampaignBoard.Child(hud, "DeconstructButton").AddComponent<GUIToggleButton>());
        JoulesBoxEnemyMultController jouleBox = CampaignBoard.Child(hud, "JoulesBox").AddComponent<JoulesBoxEnemyMultController>();
        jouleBox.enabled = false;
        Inspector.Set(jouleBox, "_lightBulbRenderers", new Renderer[0]);
        Inspector.Set(jouleBox, "_jouleGlowSprite", jouleBox.gameObject.AddComponent<tk2dSprite>());

        // The room's RPC manager (its joiner keeps it over the level load) and the match's splash.
        GameObject rpcManager = Prefab("RPCManager");
        rpcManager.AddComponent<PhotonView>();
        rpcManager.AddComponent<RPCManager>();
        rpcManager.AddComponent<DontDestroy>();
        Prefab("MultiplayerSplash").AddComponent<MultiplayerSplashController>();

        RegisterRoomMenu();
        RegisterAfterActionMenu();
    }

    /// <summary>A custom room's lobby: each player's card with its avatar's place.</summary>
    static void RegisterRoomMenu()
    {
        GameObject roomMenu = Prefab("MultiplayerRoomMenu");
        roomMenu.SetActive(false);
        MultiplayerRoomMenuController room = roomMenu.AddComponent<MultiplayerRoomMenuController>();
        foreach (string text in new[] { "_gamerTag1", "_rank1", "_winLoss1", "_gamerTag2", "_rank2", "_winLoss2", "_countdownText", "_waitingForInviteText", "_waitingForGamerTagText", "_timeoutCounterText" })
        {
            Inspector.Set(room, text, CampaignBoard.Child(roomMenu, text.Substring(1)).AddComponent<TextMesh>());
        }
        foreach (string part in new[] { "_leaveButton", "_playButton", "_kickButton", "_playerCard2", "_opponentDarkCover" })
        {
            Inspector.Set(room, part, CampaignBoard.Child(roomMenu, part.Substring(1)));
        }
        Inspector.Set(room, "_playerAvatarPosition1", CampaignBoard.Child(roomMenu, "Avatar1").transform);
        Inspector.Set(room, "_playerAvatarPosition2", CampaignBoard.Child(roomMenu, "Avatar2").transform);
        Inspector.Set(room, "_levelSprite", CampaignBoard.Child(roomMenu, "Level").AddComponent<tk2dAnimatedSprite>());
        Inspector.Set(room, "_grayoutSprites", new GameObject[0]);
        roomMenu.SetActive(true);
    }

    /// <summary>The name of the avatar a room menu shows in that player's card, or null.</summary>
    public static string AvatarShown(MultiplayerRoomMenuController room, int player)
    {
        Transform place = Field<Transform>(room, "_playerAvatarPosition" + player);
        return place.childCount == 1 && place.parent == room.transform ? place.GetChild(0).name : null;
    }

    /// <summary>A versus level's scene: the camera and the match's loader.</summary>
    public void BuildVersusScene()
    {
        BuildScene();
        GameObject loader = new GameObject("Loader");
        loader.SetActive(false);
        Inspector.Set(loader.AddComponent<MultiplayerLoader>(), "_level", 1);
        loader.SetActive(true);
    }

    /// <summary>The multiplayer select menu's quick match, the ranked one.</summary>
    public static void RankedQuickMatch()
    {
        MultiplayerSelectController selectMenu = new GameObject("MultiplayerSelectMenu").AddComponent<MultiplayerSelectController>();
        Player.RunFrame();
        Press(selectMenu, "QuickMatchButton");
    }

    /// <summary>One player's lanes with their tiles, and its map with its background.</summary>
    static void RegisterSide(int player)
    {
        bool right = player == 2;
        GameObject lanes = Prefab("Multiplayer/Player" + player + "Lanes");
        if (!right)
        {
            lanes.AddComponent<LaneManager>();
        }
        List<Lane> laneList = new List<Lane>();
        for (int i = 1; i <= CampaignBoard.Lanes; i++)
        {
            Lane lane = CampaignBoard.Child(lanes, "Player" + player + "Lane" + i).AddComponent<Lane>();
            Inspector.Set(lane, "_number", i);
            Inspector.Set(lane, "_isPlayer2", right);
            Inspector.Set(lane, "_beginning", new Vector3(right ? 260f : -100f, LaneY(i), 0f));
            Inspector.Set(lane, "_end", new Vector3(right ? 1010f : -850f, LaneY(i), 0f));
            laneList.Add(lane);
            for (int column = 0; column < 9; column++)
            {
                GameObject tile = CampaignBoard.Child(lane.gameObject, "Player" + player + "Tile" + i + "_" + column);
                tile.layer = LayerMask.NameToLayer("Tile");
                tile.transform.position = new Vector3((right ? 420f : -700f) + column * 55f, LaneY(i), 0f);
                Inspector.Set(tile.AddComponent<Tile>(), "_laneName", lane.name);
            }
        }
        PlayerLanes playerLanes = lanes.AddComponent<PlayerLanes>();
        Inspector.Set(playerLanes, "_lanes", laneList);
        Inspector.Set(playerLanes, "_playerNumber", player);

        GameObject map = Prefab("Multiplayer/Player" + player + "Map");
        CampaignBoard.Child(map, "BGPlayer" + player).transform.position = new Vector3(right ? 600f : -500f, 300f, 10f);
    }

    /// <summary>The results screen: only the win or loss it shows is played here.</summary>
    static void RegisterAfterActionMenu()
    {
        GameObject menuPrefab = Prefab("MultiplayerAfterActionMenu");
        AfterActionMenuController menu = menuPrefab.AddComponent<AfterActionMenuController>();
        menu.enabled = false;
        FieldInfo menuType = typeof(AfterActionMenuController).GetField("_menuType", BindingFlags.Instance | BindingFlags.NonPublic);
        Inspector.Set(menu, "_menuType", Enum.ToObject(menuType.FieldType, 2));
        tk2dSpriteCollectionData sprites = Player.CreatePrefab("AfterActionSprites").AddComponent<tk2dSpriteCollectionData>();
        sprites.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "after_action_defeat" }, new tk2dSpriteDefinition { name = "after_action_victory" } };
        tk2dSprite winLose = CampaignBoard.Child(menuPrefab, "WinLose").AddComponent<tk2dSprite>();
        winLose.collection = sprites;
        Inspector.Set(menu, "_winLoseSprite", winLose);
        for (int player = 1; player <= 2; player++)
        {
            GameObject text = CampaignBoard.Child(menuPrefab, "DeltaRank" + player);
            MeshRenderer textRenderer = text.AddComponent<MeshRenderer>();
            Inspector.Set(menu, "_player" + player + "DeltaRankText", text.AddComponent<TextMesh>());
            Inspector.Set(menu, player == 1 ? "_greenMaterial" : "_redMaterial", textRenderer.material);
        }
    }

    /// <summary>The victory or defeat the after-action menu shows, or null when none is open.</summary>
    public static string AfterActionResult()
    {
        AfterActionMenuController shown = UnityEngine.Object.FindObjectOfType(typeof(AfterActionMenuController)) as AfterActionMenuController;
        if (shown == null)
        {
            return null;
        }
        tk2dSprite winLose = Field<tk2dSprite>(shown, "_winLoseSprite");
        return winLose.spriteId == winLose.GetSpriteIdByName("after_action_victory") ? "victory" : "defeat";
    }
}

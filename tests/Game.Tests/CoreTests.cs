/*
 * Tests for the first scene's core managers. They are all added to one "GameManager" object and
 * driven frame by frame through Player: saved options, the gem wallet, experience levels and
 * Photon matchmaking. A simulated restart is Player.Reset followed by Boot, so whatever survives
 * it must have come from the save in the SaveFolderTest folder. Other players' actions are made
 * directly on Photon.StandIn.Server. Prefabs the game spawns at run time are registered with
 * Player.Register before the code that creates them runs.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game's core as the first scene holds it (the "GameManager" object with DataManager, GameOptions,
/// PlayerController, FortressGameManager and MatchMaking): the saved options, the wallet, experience levels
/// and matchmaking rooms. Saves go to a folder of the test's own.
/// </summary>
public class CoreTests : SaveFolderTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test and rooms
    /// made by one test never show up in another's room list.
    /// </summary>
    public CoreTests()
    {
        Photon.StandIn.Server.Reset();
    }

    /// <summary>The first scene's managers, started as the engine starts them; the saved data is loaded.</summary>
    static void Boot()
    {
        GameObject gameManager = new GameObject("GameManager");
        gameManager.AddComponent<DataManager>();
        gameManager.AddComponent<GameOptions>();
        gameManager.AddComponent<PlayerController>();
        gameManager.AddComponent<FortressGameManager>();
        gameManager.AddComponent<MatchMaking>();
        // The components' startup, including loading the save, runs in this one frame; the assert
        // stops the test here if loading has not finished after it.
        Player.RunFrame();
        Assert.True(DataManager.Instance.HasLoaded);
    }

    /// <summary>
    /// The three sources are wired with Inspector.Set as the scene would wire them; no frame is
    /// run, so the caller runs one to let the controller's startup apply the options.
    /// </summary>
    static AudioController MakeAudioController()
    {
        GameObject audio = new GameObject("AudioController");
        AudioController controller = audio.AddComponent<AudioController>();
        Inspector.Set(controller, "_musicAudio", new GameObject("Music").AddComponent<AudioSource>());
        Inspector.Set(controller, "_effectsAudio", new GameObject("Effects").AddComponent<AudioSource>());
        Inspector.Set(controller, "_voiceAudio", new GameObject("Voice").AddComponent<AudioSource>());
        return controller;
    }

    static AudioSource Source(AudioController controller, string field)
    {
        // The private field is read by reflection; a wrong name makes GetField return null and
        // GetValue then throws.
        return (AudioSource)typeof(AudioController).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controller);
    }

    [Fact]
    public void MusicSwitchedOffMutesTheMusicAndStaysOffAfterTheSaveIsLoadedAgain()
    {
        Boot();
        AudioController audio = MakeAudioController();
        Player.RunFrame();
        // After one frame the music source is not muted, since MusicOn starts true on a fresh
        // save.
        Assert.False(Source(audio, "_musicAudio").mute);

        GameOptions.Instance.MusicOn = false;
        // The mute is asserted with no frame in between, so setting MusicOn reaches the controller
        // at once.
        Assert.True(Source(audio, "_musicAudio").mute);
        // Without this explicit save the restart below would load no MusicOn = false.
        DataManager.Instance.SaveDataLocally();

        // The game is started again: the options come back from the save.
        Player.Reset();
        // This boot starts from an empty scene and rebuilds everything from the save written
        // above.
        Boot();
        AudioController audioAfterRestart = MakeAudioController();
        Player.RunFrame();

        Assert.False(GameOptions.Instance.MusicOn);
        // SoundOn staying true, and the effects source staying unmuted, show that only the music
        // option was stored as off.
        Assert.True(GameOptions.Instance.SoundOn);
        Assert.True(Source(audioAfterRestart, "_musicAudio").mute);
        Assert.False(Source(audioAfterRestart, "_effectsAudio").mute);
    }

    [Fact]
    public void RoomMadeThroughMatchMakingIsListedWithItsSettingsAndCompletesWhenAnotherPlayerJoins()
    {
        Boot();
        DataManager.Instance.UserSelectedName = "Alice";
        RegisterRpcManager();
        int completions = 0;
        MatchMaking.Instance.OnRoomComplete += () => completions++;
        // Two frames let MatchMaking connect and reach the matchmaking screen.
        Player.RunFrames(2);
        Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);

        MatchMaking.Instance.CreateCustomRoom("Alice", "secret", MatchMakingMap.Canyon, null);
        Player.RunFrames(2);

        Assert.Equal(MatchMakingState.WaitForCustomOpponent, MatchMaking.Instance.State);
        // The room's creator is player number 1.
        Assert.Equal(1, FortressGameManager.Instance.MyNumber);
        Assert.NotNull(RPCManager.Instance);
        RoomInfo listed = Array.Find(PhotonNetwork.GetRoomList(), room => room.name == "Alice");
        // The map is listed as the enum's int value, next to the password and the creator's name,
        // in the room's custom properties.
        Assert.Equal((int)MatchMakingMap.Canyon, listed.customProperties["map"]);
        Assert.Equal("secret", listed.customProperties["password"]);
        Assert.Equal("Alice", listed.customProperties["creatorName"]);
        // A room holding only its creator is not complete yet.
        Assert.Equal(0, completions);

        // The server puts "Bob" into the room; the two frames that follow deliver the join to
        // MatchMaking, which then raises OnRoomComplete exactly once.
        Photon.StandIn.Server.JoinRoom("Alice", "Bob");
        Player.RunFrames(2);

        Assert.Equal(1, completions);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
    }

    [Fact]
    public void JoiningAnotherPlayersRoomMakesThisPlayerNumberTwoAndAFailedJoinIsReported()
    {
        Boot();
        DataManager.Instance.UserSelectedName = "Bob";
        Hashtable properties = new Hashtable();
        properties["map"] = (int)MatchMakingMap.Jungle;
        properties["password"] = string.Empty;
        properties["creatorName"] = "Alice";
        Photon.StandIn.Server.CreateRoom("Alice", "Alice", properties, new[] { "map", "password", "creatorName" }, 2);
        int joins = 0, failures = 0, completions = 0;
        MatchMaking.Instance.MatchmakingJoinedRoom += () => joins++;
        MatchMaking.Instance.MatchmakingJoinRoomFailed += () => failures++;
        MatchMaking.Instance.OnRoomComplete += () => completions++;
        Player.RunFrames(2);

        // A room name that is not listed raises the failure event and sends the state back to the
        // matchmaking screen.
        MatchMaking.Instance.JoinCustomRoom("Nobody");
        Player.RunFrames(2);
        Assert.Equal(1, failures);
        Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);

        // Joining fills the room, so the joiner also sees OnRoomComplete and gets number 2, while
        // the creator keeps 1.
        MatchMaking.Instance.JoinCustomRoom("Alice");
        Player.RunFrames(2);

        Assert.Equal(1, joins);
        Assert.Equal(1, completions);
        Assert.Equal(MatchMakingState.JoinedCustomRoom, MatchMaking.Instance.State);
        Assert.Equal(2, FortressGameManager.Instance.MyNumber);
        // The Photon player name is taken from UserSelectedName.
        Assert.Equal("Bob", PhotonNetwork.player.name);
    }

    static TextMesh Text(string name)
    {
        return new GameObject(name).AddComponent<TextMesh>();
    }

    /// <summary>
    /// The button is a new object carrying only its name, so the name is what decides which action
    /// the menu takes on ButtonUnpressed.
    /// </summary>
    static T Press<T>(T menu, string buttonName) where T : IButtonListener
    {
        GUIButton button = new GameObject(buttonName).AddComponent<GUIButton>();
        menu.ButtonUnpressed(button);
        return menu;
    }

    /// <summary>
    /// This registers the prefab under "CampaignManager" so that game code creating it by that name
    /// gets this object.
    /// </summary>
    static void RegisterCampaignManager()
    {
        GameObject campaignManager = Player.CreatePrefab("CampaignManager");
        campaignManager.AddComponent<CampaignManager>();
        Player.Register("CampaignManager", campaignManager);
    }

    static BuyCampaignMenuController MakeBuyCampaign3Menu(out TextMesh price)
    {
        GameObject menuObject = new GameObject("BuyCampaign3Menu");
        // The object stays inactive while fields are set, so the menu's startup on SetActive(true)
        // already sees _priceTextMesh; the price text is asserted with no frame run.
        menuObject.SetActive(false);
        BuyCampaignMenuController menu = menuObject.AddComponent<BuyCampaignMenuController>();
        price = Text("Price");
        Inspector.Set(menu, "_priceTextMesh", price);
        menuObject.SetActive(true);
        return menu;
    }

    [Fact]
    public void BuyingCampaign3WithEnoughGemsUnlocksItAndSavesTheUnlock()
    {
        Boot();
        RegisterCampaignManager();
        DataManager.Instance.Premium = 130;
        TextMesh price;
        BuyCampaignMenuController menu = MakeBuyCampaign3Menu(out price);
        Assert.Equal("100", price.text);
        Assert.False(DataManager.Instance.Campaign3Unlocked);

        Press(menu, "BuyButton");
        // The frame lets the menu's destruction complete; Unity's == then reports the destroyed
        // menu as null.
        Player.RunFrame();

        Assert.True(menu == null);
        Assert.Equal(30, DataManager.Instance.Premium);
        Assert.True(DataManager.Instance.Campaign3Unlocked);

        // No SaveDataLocally call is made here, so the unlock and the 30 gems found after the
        // restart were saved by the purchase itself.
        Player.Reset();
        Boot();
        Assert.True(DataManager.Instance.Campaign3Unlocked);
        Assert.Equal(30, DataManager.Instance.Premium);
    }

    [Fact]
    public void BuyingCampaign3WithTooFewGemsIsRefusedAndChangesNothing()
    {
        Boot();
        RegisterCampaignManager();
        // 99 gems is one short of 100; the 5000 coins show that coins are not accepted for this
        // purchase either.
        DataManager.Instance.Premium = 99;
        DataManager.Instance.Freemium = 5000;
        TextMesh price;
        BuyCampaignMenuController menu = MakeBuyCampaign3Menu(out price);

        Press(menu, "BuyButton");
        Player.RunFrame();

        // A refused purchase leaves the menu open.
        Assert.False(menu == null);
        Assert.Equal(99, DataManager.Instance.Premium);
        Assert.Equal(5000, DataManager.Instance.Freemium);
        Assert.False(DataManager.Instance.Campaign3Unlocked);
    }

    /// <summary>The "LevelUpWindow" prefab: an AwardWindowController of the level-up kind.</summary>
    static void RegisterLevelUpWindow()
    {
        GameObject window = Player.CreatePrefab("LevelUpWindow");
        AwardWindowController award = window.AddComponent<AwardWindowController>();
        // AwardWindowType is a private nested enum, so it is found with NonPublic and "LevelUp" is
        // parsed by name.
        Inspector.Set(award, "_awardWindowType", Enum.Parse(typeof(AwardWindowController).GetNestedType("AwardWindowType", System.Reflection.BindingFlags.NonPublic), "LevelUp"));
        Inspector.Set(award, "_transform", window.transform);
        Inspector.Set(award, "_levelText", window.AddComponent<TextMesh>());
        GameObject wrapper = new GameObject("Text");
        wrapper.transform.parent = window.transform;
        wrapper.AddComponent<TextMesh>();
        Inspector.Set(award, "_textWrapper", wrapper.AddComponent<WrappedTextMesh>());
        GameObject grenadeBox = new GameObject("GrenadeBox");
        grenadeBox.transform.parent = window.transform;
        Inspector.Set(award, "_grenadeBoxTransform", grenadeBox.transform);
        Inspector.Set(award, "_grenadeText1", grenadeBox.AddComponent<TextMesh>());
        Inspector.Set(award, "_grenadeText2", grenadeBox.AddComponent<TextMesh>());
        Inspector.Set(award, "_grenadeRenderer", grenadeBox.AddComponent<MeshRenderer>());
        Inspector.Set(award, "_gemRenderer", new GameObject("Gem").AddComponent<MeshRenderer>());
        List<Transform> positions = new List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            GameObject position = new GameObject("AwardPosition" + i);
            position.transform.parent = window.transform;
            positions.Add(position.transform);
        }
        Inspector.Set(award, "_awardPositions", positions);
        Player.Register("LevelUpWindow", window);
        Player.Register("OliverAvatar", Player.CreatePrefab("OliverAvatar"));
    }

    [Fact]
    public void ExperienceOfAClearedLevelCountedPastTheLevelBoundaryGivesTheLevelUpAndItsRewards()
    {
        Boot();
        new GameObject("LoginManager").AddComponent<LoginManager>();
        MakeAudioController();
        GameObject camera = new GameObject("Camera");
        // As with the buy menu, the camera is wired while inactive, so CameraManager's startup
        // sees its Camera.
        camera.SetActive(false);
        CameraManager cameraManager = camera.AddComponent<CameraManager>();
        Inspector.Set(cameraManager, "_camera", camera.AddComponent<Camera>());
        camera.SetActive(true);
        RegisterCampaignManager();
        RegisterLevelUpWindow();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        PlayerController player = PlayerController.Instance;
        // 400 experience is still level 1, short of the 500 needed for level 2.
        DataManager.Instance.Experience = 400;
        Assert.Equal(1, player.CurrentLevel);
        Assert.Equal(500, player.NextLevelExperience);

        // The results screen of a level cleared for the first time (campaign 1, level 1).
        GameObject menuObject = new GameObject("AfterActionMenu");
        menuObject.SetActive(false);
        AfterActionMenuController menu = menuObject.AddComponent<AfterActionMenuController>();
        // Every text field the results screen writes to gets a TextMesh, so none of them is null.
        foreach (string field in new[] { "_textLevelNumber", "_textCampaignNumber", "_textEnemiesKilled", "_textTowersDestroyed", "_textFreemiumEarned", "_textPremiumEarned", "_textExperience", "_textExperienceBg", "_textExperienceNext", "_textExperienceNextBg", "_textPlayerLevel" })
        {
            Inspector.Set(menu, field, Text(field));
        }
        Inspector.Set(menu, "_appearAnimation", menuObject.AddComponent<Animation>());
        Inspector.Set(menu, "_darkSprite", new GameObject("Dark").AddComponent<tk2dSprite>());
        Inspector.Set(menu, "_star1", new GameObject("Star1").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_star2", new GameObject("Star2").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_star3", new GameObject("Star3").AddComponent<MeshRenderer>());
        Inspector.Set(menu, "_starParticles", new List<ParticleSystem>());
        Inspector.Set(menu, "_levelBarTransform", new GameObject("LevelBar").transform);
        GUIButton next = new GameObject("ForwardButton").AddComponent<GUIButton>();
        Inspector.Set(menu, "_nextButton", next);
        // The flag is set before activation so the menu's startup awards first-clear experience.
        menu.FirstTimeCompletion = true;
        menuObject.SetActive(true);
        Player.RunFrame();

        // 400 plus 250 gives 650, which passes the 500 boundary: level 2 with 650 − 500 = 150
        // counted toward the 750 needed for level 3.
        Assert.Equal(650, DataManager.Instance.Experience);
        Assert.Equal(2, player.CurrentLevel);
        Assert.Equal(150, player.CurrentExperience);
        Assert.Equal(750, player.NextLevelExperience);

        AwardWindowController window = null;
        // The window appears only after the results screen has animated, so frames are run one at
        // a time, up to 400, until an AwardWindowController exists.
        for (int frame = 0; frame < 400 && window == null; frame++)
        {
            Player.RunFrame();
            window = UnityEngine.Object.FindObjectOfType(typeof(AwardWindowController)) as AwardWindowController;
        }
        Assert.NotNull(window);
        Player.RunFrames(2);
        // The level-up rewards are applied two frames after the window appears: 2 grenades and the
        // avatar, which is also equipped.
        Assert.Equal(2, DataManager.Instance.ConsumableGrenade);
        Assert.Contains("OliverAvatar", DataManager.Instance.Avatars);
        Assert.Equal("OliverAvatar", DataManager.Instance.CurrentAvatar);

        // The window has scaled in when the player closes it.
        Player.RunFrames(30);
        // Closing the window starts the wait for the forward button; it stays disabled until the
        // results screen finishes, which can take up to 400 frames.
        Press(window, "AwardButton");
        for (int frame = 0; frame < 400 && next.isDisabled(); frame++)
        {
            Player.RunFrame();
        }
        Assert.False(next.isDisabled());
        // The player level text is read through its private field and shows the new level.
        Assert.Equal("2", ((TextMesh)typeof(AfterActionMenuController).GetField("_textPlayerLevel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(menu)).text);
    }

    static void RegisterRpcManager()
    {
        // RPCManager needs a PhotonView on the same object, so both go on the prefab that
        // MatchMaking spawns.
        GameObject rpcManagerPrefab = Player.CreatePrefab("RPCManager");
        rpcManagerPrefab.AddComponent<PhotonView>();
        rpcManagerPrefab.AddComponent<RPCManager>();
        Player.Register("RPCManager", rpcManagerPrefab);
    }

    [Fact]
    public void RankedQuickMatchWithNobodyWaitingMakesARoomOfItsRankBandAndLoadsTheMatchWhenAPlayerJoins()
    {
        Boot();
        new GameObject("LoadingManager").AddComponent<LoadingManager>();
        DataManager.Instance.UserSelectedName = "Alice";
        RegisterRpcManager();
        GameObject splash = Player.CreatePrefab("MultiplayerSplash");
        splash.AddComponent<MultiplayerSplashController>();
        Player.Register("MultiplayerSplash", splash);
        Player.RunFrames(2);

        // Rating 1000 on Jungle with no room open, so MatchMaking makes its own room.
        MatchMaking.Instance.StartSkillMatching(1000, MatchMakingMap.Jungle);
        Player.RunFrames(3);

        Assert.Equal(MatchMakingState.WaitForSkillOpponent, MatchMaking.Instance.State);
        Assert.Equal(1, FortressGameManager.Instance.MyNumber);
        // The server was empty at the start, so the first listed room is this player's; its
        // "skill" property is the band the rating 1000 was put in.
        Assert.Equal(5, PhotonNetwork.GetRoomList()[0].customProperties["skill"]);

        Photon.StandIn.Server.JoinRoom(PhotonNetwork.room.name, "Bob");
        // After Bob joins, five frames carry the state to InMatch and load the level for the
        // Jungle map.
        Player.RunFrames(5);

        Assert.Equal(MatchMakingState.InMatch, MatchMaking.Instance.State);
        Assert.Equal("MultiplayerJungle", Application.loadedLevelName);
        Assert.NotNull(RPCManager.Instance);
        Assert.NotNull(MultiplayerSplashController.Instance);
    }

    [Fact]
    public void SinglePlayerPlayLeavesTheServerForAnOfflineRoomAndEndingItConnectsAgain()
    {
        Boot();
        Player.RunFrames(2);
        Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);
        int disconnects = 0;
        MatchMaking.Instance.MatchmakingDisconnectFromPhoton += () => disconnects++;

        // The world map and then the campaign manager both start single-player play.
        MatchMaking.Instance.SinglePlayerStarted();
        MatchMaking.Instance.SinglePlayerStarted();
        Player.RunFrames(2);

        // Both calls together still leave one offline room, and going offline does not raise
        // MatchmakingDisconnectFromPhoton.
        Assert.True(PhotonNetwork.offlineMode);
        Assert.NotNull(PhotonNetwork.room);
        Assert.Equal(0, disconnects);

        // Ending single-player play turns offline mode off and returns to the matchmaking screen.
        MatchMaking.Instance.SinglePlayerEnded();
        Player.RunFrames(2);

        Assert.False(PhotonNetwork.offlineMode);
        Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);
    }
}


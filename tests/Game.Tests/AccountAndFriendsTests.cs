using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SkyVu.StandIn;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// An account used on several devices, and the friends menu of the multiplayer menu, against the service
/// stand-in each test starts. Each device has its own save folder; the game is started afresh to change device,
/// and the tests play the other Photon clients.
/// </summary>
public class AccountAndFriendsTests : FrameLoopTest, IDisposable
{
    readonly GameServer _server = new GameServer();
    readonly string _devices = Path.Combine(Path.GetTempPath(), "friends-tests-" + Guid.NewGuid().ToString("N"));

    public AccountAndFriendsTests()
    {
        _server.Start(0);
        Environment.SetEnvironmentVariable("SKYVU_SERVICE_URL", _server.Url);
    }

    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("SKYVU_SERVICE_URL", null);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        _server.Stop();
        if (Directory.Exists(_devices)) Directory.Delete(_devices, true);
        Dispose();
    }

    static EtceteraAndroidManager Device { get { return new GameObject("EtceteraAndroidManager").AddComponent<EtceteraAndroidManager>(); } }

    void UseDevice(string device)
    {
        Assert.Empty(Player.Exceptions);
        Player.Reset();
        Photon.StandIn.Server.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(_devices, device));
    }

    /// <summary>Starts the game on a device with the first scene's managers; a saved session is resumed.</summary>
    void StartGame(string device)
    {
        UseDevice(device);
        GameObject managers = new GameObject("GameManager");
        managers.AddComponent<DataManager>();
        managers.AddComponent<GameOptions>();
        managers.AddComponent<PlayerController>();
        managers.AddComponent<FortressGameManager>();
        managers.AddComponent<MatchMaking>();
        managers.AddComponent<LoginManager>();
        managers.AddComponent<FriendObserver>();
        Inspector.Set(managers.AddComponent<GameAchievementManager>(), "_achievements", new List<GameAchievement>());
        RunUntil(() => DataManager.Instance.UserSelectedName.Length < 2 || LoggedIn());
        RunUntil(() => PhotonNetwork.connected);
    }

    static bool LoggedIn()
    {
        UserEntity user = FortressGameManager.Instance.UserManager.CurrentUser;
        return user != null && user.Catalog != null && user.Catalog.Length >= 2;
    }

    void SignUp(string device, string gamerTag)
    {
        StartGame(device);
        DataManager.Instance.UserSelectedName = gamerTag;
        RunUntil(() => LoginManager.Instance.IsLoggedIn);
        Player.RunFrames(10);
    }

    static void RunUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 1000 && !done(); frame++)
        {
            Player.RunFrame();
        }
        Assert.True(done());
    }

    /// <summary>The first start on a device: the name popup's existing-account button, answered with a gamer tag and password.</summary>
    void LogInOnNewDevice(string device, string gamerTag, string password)
    {
        UseDevice(device);
        IntroScene.Load();
        Player.RunFrames(5);
        Vector2 existingButton = new Vector2(512f + 110f, 384f - 60f);
        Player.SetMouse(existingButton, true);
        Player.RunFrame();
        Player.SetMouse(existingButton, false);
        Player.RunFrame();
        Device.twoFieldPromptFinishedWithText(gamerTag + "|||" + password);
    }

    [Fact]
    public void ProgressMadeOnOneDeviceIsThereAfterLoggingInOnAnotherAndTheMainMenuOpens()
    {
        SignUp("phone", "Alice");
        DataManager.Instance.LevelProgress[0] = 3;
        DataManager.Instance.LevelProgress[1] = 2;
        LoginManager.Instance.SaveUserCustomData();
        Player.RunFrames(2);

        LogInOnNewDevice("tablet", "Alice", SystemInfo.deviceUniqueIdentifier);
        RunUntil(() => DataManager.Instance.LevelProgress.Count > 0 && DataManager.Instance.LevelProgress[0] == 3);
        Assert.Equal(30, DataManager.Instance.LevelProgress.Count);
        Assert.Equal(2, DataManager.Instance.LevelProgress[1]);

        // The tablet's next start opens the main menu on Alice's progress.
        UseDevice("tablet");
        IntroScene.Load();
        RunUntil(() => DataManager.Instance.LevelProgress[0] == 3);
        Assert.Equal("Alice", DataManager.Instance.UserSelectedName);
        Assert.Equal(GameState.MainMenu, FortressGameManager.Instance.GameState);
    }

    [Fact]
    public void AWrongPasswordShowsThePasswordAlert()
    {
        SignUp("phone", "Alice");
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            LogInOnNewDevice("tablet", "Alice", "not her password");
            Player.RunFrames(10);
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("EtceteraAndroid.showAlert: Password Error", log.ToString());
        Assert.False(LoginManager.Instance.IsLoggedIn);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using SkyVu.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// A test against the game network's service stand-in, started on this machine for the test
/// (SKYVU_SERVICE_URL points the game at it). Each device has its own save folder; the game is
/// started afresh to change device.
/// </summary>
public abstract class ServiceTest : FrameLoopTest, IDisposable
{
    protected readonly GameServer _server = new GameServer();
    readonly string _devices = Path.Combine(Path.GetTempPath(), "service-tests-" + Guid.NewGuid().ToString("N"));

    protected ServiceTest()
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

    /// <summary>The engine and Photon afresh, on the device's save folder.</summary>
    protected void UseDevice(string device)
    {
        Assert.Empty(Player.Exceptions);
        Player.Reset();
        Photon.StandIn.Server.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(_devices, device));
    }

    /// <summary>What the game logs (the device dialogs among it) while the action runs.</summary>
    protected static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>The first scene's managers that play on the game network, the achievements as the inspector lists them.</summary>
    protected static GameObject NetworkManagers(params GameAchievement[] achievements)
    {
        GameObject managers = new GameObject("GameManager");
        managers.AddComponent<DataManager>();
        managers.AddComponent<GameOptions>();
        managers.AddComponent<PlayerController>();
        managers.AddComponent<FortressGameManager>();
        managers.AddComponent<MatchMaking>();
        managers.AddComponent<LoginManager>();
        Inspector.Set(managers.AddComponent<GameAchievementManager>(), "_achievements", new List<GameAchievement>(achievements));
        return managers;
    }
}

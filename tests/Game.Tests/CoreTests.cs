using System;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game's core as the first scene holds it (the "GameManager" object with DataManager, GameOptions,
/// PlayerController, FortressGameManager and MatchMaking): the saved options, the wallet, experience levels
/// and matchmaking rooms. Saves go to a folder of the test's own.
/// </summary>
public class CoreTests : FrameLoopTest, IDisposable
{
    readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));

    public CoreTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dataFolder);
        Photon.StandIn.Server.Reset();
    }

    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(_dataFolder))
        {
            Directory.Delete(_dataFolder, true);
        }
        Dispose();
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
        Player.RunFrame();
        Assert.True(DataManager.Instance.HasLoaded);
    }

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
        return (AudioSource)typeof(AudioController).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controller);
    }

    [Fact]
    public void MusicSwitchedOffMutesTheMusicAndStaysOffAfterTheSaveIsLoadedAgain()
    {
        Boot();
        AudioController audio = MakeAudioController();
        Player.RunFrame();
        Assert.False(Source(audio, "_musicAudio").mute);

        GameOptions.Instance.MusicOn = false;
        Assert.True(Source(audio, "_musicAudio").mute);
        DataManager.Instance.SaveDataLocally();

        // The game is started again: the options come back from the save.
        Player.Reset();
        Boot();
        AudioController audioAfterRestart = MakeAudioController();
        Player.RunFrame();

        Assert.False(GameOptions.Instance.MusicOn);
        Assert.True(GameOptions.Instance.SoundOn);
        Assert.True(Source(audioAfterRestart, "_musicAudio").mute);
        Assert.False(Source(audioAfterRestart, "_effectsAudio").mute);
    }

    [Fact]
    public void RoomMadeThroughMatchMakingIsListedWithItsSettingsAndCompletesWhenAnotherPlayerJoins()
    {
        Boot();
        DataManager.Instance.UserSelectedName = "Alice";
        GameObject rpcManagerPrefab = Player.CreatePrefab("RPCManager");
        rpcManagerPrefab.AddComponent<PhotonView>();
        rpcManagerPrefab.AddComponent<RPCManager>();
        Player.Register("RPCManager", rpcManagerPrefab);
        int completions = 0;
        MatchMaking.Instance.OnRoomComplete += () => completions++;
        Player.RunFrames(2);
        Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);

        MatchMaking.Instance.CreateCustomRoom("Alice", "secret", MatchMakingMap.Canyon, null);
        Player.RunFrames(2);

        Assert.Equal(MatchMakingState.WaitForCustomOpponent, MatchMaking.Instance.State);
        Assert.Equal(1, FortressGameManager.Instance.MyNumber);
        Assert.NotNull(RPCManager.Instance);
        RoomInfo listed = Array.Find(PhotonNetwork.GetRoomList(), room => room.name == "Alice");
        Assert.Equal((int)MatchMakingMap.Canyon, listed.customProperties["map"]);
        Assert.Equal("secret", listed.customProperties["password"]);
        Assert.Equal("Alice", listed.customProperties["creatorName"]);
        Assert.Equal(0, completions);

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

        MatchMaking.Instance.JoinCustomRoom("Nobody");
        Player.RunFrames(2);
        Assert.Equal(1, failures);
        Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);

        MatchMaking.Instance.JoinCustomRoom("Alice");
        Player.RunFrames(2);

        Assert.Equal(1, joins);
        Assert.Equal(1, completions);
        Assert.Equal(MatchMakingState.JoinedCustomRoom, MatchMaking.Instance.State);
        Assert.Equal(2, FortressGameManager.Instance.MyNumber);
        Assert.Equal("Bob", PhotonNetwork.player.name);
    }
}

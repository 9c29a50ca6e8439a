using System;
using System.IO;
using SkyVuEngine.Core.Enums;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The start: the first scene loads as the player program loads it, and the main menu comes up on the saved data.</summary>
public class StartTests : FrameLoopTest
{
    [Fact]
    public void FirstBootSavesNewDataAndAsksForANameThatTheSecondBootLoads()
    {
        string dataFolder = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
        try
        {
            Photon.StandIn.Server.Reset();
            IntroScene.Load();
            Player.RunFrames(5);

            Assert.True(File.Exists(Path.Combine(dataFolder, "BBFPlayerData.db")));
            Assert.Equal(GameState.MainMenu, FortressGameManager.Instance.GameState);
            Assert.True(FriendObserver.Instance.ShouldUpdate);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(NameSelectMenu)));

            // The name select menu's OkayButton, in front of the main menu (the screen's centre is the world's origin).
            Vector2 okayButton = new Vector2(512f - 110f, 384f - 60f);
            Player.SetMouse(okayButton, true);
            Player.RunFrame();
            Player.SetMouse(okayButton, false);
            Player.RunFrames(2);
            string name = DataManager.Instance.UserSelectedName;
            Assert.NotEqual(string.Empty, name);
            Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(NameSelectMenu)));
            Assert.Empty(Player.Exceptions);

            Player.Reset();
            Photon.StandIn.Server.Reset();
            IntroScene.Load();
            Player.RunFrames(5);

            Assert.Equal(name, DataManager.Instance.UserSelectedName);
            Assert.Equal(GameState.MainMenu, FortressGameManager.Instance.GameState);
            Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(NameSelectMenu)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            Directory.Delete(dataFolder, true);
        }
    }
}

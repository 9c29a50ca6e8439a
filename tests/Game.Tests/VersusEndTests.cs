/*
 * Plays the end of a ranked versus match as player 1. A red huggable in player 2's lane starts 20
 * short of the lane's end. After 50 frames, the test checks that the level is won, the match has
 * ended, and player 1's wins, streak, hero wins and rank have gone up. The room and the RPC
 * manager must exist before the frames run, and the rank status is read beforehand so the expected
 * change is worked from the rank of 1000 set here. A minimal after-action menu prefab is
 * registered so the menu that opens can be read for its rank change and victory sprite.
 */
using System.Reflection;
using SkyVuEngine.Core.Enums;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The end of a versus match: an enemy through a player's end zone tells both players, and each
/// settles its own result.
/// </summary>
public class VersusEndTests : FrameLoopTest
{
    [Fact]
    public void EnemyThroughPlayerTwosEndZoneWinsTheRankedMatchForPlayerOne()
    {
        using (new CampaignBoard())
        {
            // The room comes first so that the networked Instantiate of the RPC manager below has
            // a room to spawn into.
            PhotonNetwork.CreateRoom(null);
            GameObject rpcPrefab = Player.CreatePrefab("RPCManager");
            rpcPrefab.AddComponent<PhotonView>();
            rpcPrefab.AddComponent<RPCManager>();
            Player.Register("RPCManager", rpcPrefab);
            PhotonNetwork.Instantiate("RPCManager", Vector3.zero, Quaternion.identity, 0);

            FortressGameManager match = FortressGameManager.Instance;
            match.CurrentGameType = GameType.Multiplayer;
            match.CurrentGameMode = GameMode.Multiplayer;
            match.MyNumber = 1;
            match.IsRankedMatch = true;
            match.SelectedHeroType = HeroType.Graham;
            match.IsStarted = true;
            // Rank and streak are fixed, and the win counts noted, before play so the asserts can
            // compare against them: a streak of 2 must read 3 after the win.
            DataManager.Instance.PlayerRank = 1000;
            DataManager.Instance.WinStreak = 2;
            int wins = DataManager.Instance.Wins;
            int grahamWins = DataManager.Instance.GetHeroWins(HeroType.Graham);
            Object.Instantiate(Resources.Load("Campaign1/LevelManager1"));

            GameObject camera = new GameObject("MultiplayerCamera");
            camera.AddComponent<MultiplayerCamera>().enabled = false;
            new GameObject("Anchor").transform.parent = camera.transform;

            // The results screen's own work is not played here beyond the win or loss it shows.
            GameObject menuPrefab = Player.CreatePrefab("MultiplayerAfterActionMenu");
            AfterActionMenuController menu = menuPrefab.AddComponent<AfterActionMenuController>();
            menu.enabled = false;
            // The field's enum type is read by reflection and the value is built from it, since
            // that type is not referred to by name here.
            FieldInfo menuType = typeof(AfterActionMenuController).GetField("_menuType", BindingFlags.Instance | BindingFlags.NonPublic);
            Inspector.Set(menu, "_menuType", System.Enum.ToObject(menuType.FieldType, 2));
            tk2dSprite winLose = new GameObject("WinLose").AddComponent<tk2dSprite>();
            winLose.transform.parent = menuPrefab.transform;
            Inspector.Set(menu, "_winLoseSprite", winLose);
            for (int player = 1; player <= 2; player++)
            {
                GameObject text = new GameObject("DeltaRank" + player);
                text.transform.parent = menuPrefab.transform;
                MeshRenderer textRenderer = text.AddComponent<MeshRenderer>();
                Inspector.Set(menu, "_player" + player + "DeltaRankText", text.AddComponent<TextMesh>());
                Inspector.Set(menu, player == 1 ? "_greenMaterial" : "_redMaterial", textRenderer.material);
            }
            Player.Register("MultiplayerAfterActionMenu", menuPrefab);

            // Player 2's lane runs left to right; its huggable is 20 from the end.
            Lane lane = new GameObject("Player2Lane1").AddComponent<Lane>();
            Inspector.Set(lane, "_number", 1);
            Inspector.Set(lane, "_isPlayer2", true);
            Inspector.Set(lane, "_beginning", new Vector3(0f, 500f, 0f));
            Inspector.Set(lane, "_end", new Vector3(900f, 500f, 0f));
            GameObject huggable = Object.Instantiate(Resources.Load("RedHuggable"), new Vector3(880f, 500f, 0f), Quaternion.identity) as GameObject;
            huggable.GetComponent<EnemyBase>().Lane = lane;
            // Taken before the frames, while the rank is still 1000, so that 1000 plus
            // WinDeltaRank(status) is the rank the asserts expect.
            FortressGameManager.RankStatus status = MultiplayerLoader.CalculateRankStatus();

            Player.RunFrames(50);

            // The huggable that crossed player 2's lane is expected on the EnemyRight layer.
            Assert.Equal(LayerMask.NameToLayer("EnemyRight"), huggable.layer);
            Assert.True(LevelManager.Instance.GameWon);
            Assert.False(LevelManager.Instance.GameOver);
            Assert.True(match.IsGameEnded);
            Assert.Equal(wins + 1, DataManager.Instance.Wins);
            Assert.Equal(3, DataManager.Instance.WinStreak);
            Assert.Equal(grahamWins + 1, DataManager.Instance.GetHeroWins(HeroType.Graham));
            Assert.Equal(1000 + DataManager.Instance.WinDeltaRank(status), DataManager.Instance.PlayerRank);
            AfterActionMenuController shown = Object.FindObjectOfType(typeof(AfterActionMenuController)) as AfterActionMenuController;
            Assert.Equal(DataManager.Instance.WinDeltaRank(status), shown.MyDeltaRank);
            Assert.True(shown.MultiplayerMenuCanDoLevelCount);
            Assert.Equal(winLose.GetSpriteIdByName("after_action_victory"), shown.GetComponentInChildren<tk2dSprite>().spriteId);
            // The opened menu is expected under the camera's Anchor, which is why the camera built
            // above carries that child.
            Assert.Same(camera.transform.FindChild("Anchor"), shown.transform.parent);
        }
    }
}

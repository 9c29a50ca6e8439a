using System;
using SkyVuEngine.Core.Enums;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The versus matches, played from the multiplayer menu to their end: a new player's quick match
/// against the computer, and a ranked quick match joining another client's room (that client played
/// through the Photon stand-in's server); which side an end reached belongs to against the computer;
/// the default avatar in a new player's room.
/// </summary>
public class VersusMatchTests : FrameLoopTest
{
    static void RunUntil(Func<bool> done, int maxFrames)
    {
        for (int frame = 0; frame < maxFrames && !done() && Player.Exceptions.Count == 0; frame++)
        {
            Player.RunFrame();
        }
        Assert.Empty(Player.Exceptions);
        Assert.True(done());
    }

    [Fact]
    public void NewPlayersQuickMatchIsAgainstTheComputerWithTheTutorialAndItsResultIsRecorded()
    {
        using (VersusBoard board = new VersusBoard())
        {
            DataManager.Instance.UserSelectedName = "Alice";
            FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.RiggsLaser;
            FortressGameManager.Instance.SelectedHeroType = HeroType.Riggs;
            int rank = DataManager.Instance.PlayerRank;
            MultiplayerMenuController menu = board.OpenMultiplayerMenu();

            VersusBoard.Press(menu, "QuickMatchButton");
            Player.RunFrame();
            Assert.Equal("MultiplayerAI", Application.loadedLevelName);
            board.BuildScene();
            new GameObject("Loader").AddComponent<MultiplayerAILoader>();
            RunUntil(() => TutorialManager.Instance.TutorialState == TutorialState.SpawnEnemy, 3000);

            // The player is on the right, its hero behind its fortresses; the computer's is on the left.
            HeroBase hero = MultiplayerHeroManager.LocalHero;
            Assert.Equal("Riggs(Clone)", hero.name);
            Assert.Equal(2, hero.HeroNumber);
            Assert.False(hero.Primary);
            Assert.True(hero.transform.position.x > 900f);
            Assert.Equal(1, MultiplayerHeroManager.OpponentHero.HeroNumber);
            Assert.Equal(VersusBoard.ScrollRight, board.Camera.transform.position.x);

            VersusBoard.SendHuggable();
            RunUntil(() => TutorialManager.Instance.TutorialState == TutorialState.PanCamera, 400);
            EnemyBase sent = TutorialManager.Instance.Huggable.GetComponent<EnemyBase>();
            Assert.StartsWith("Player1Lane", sent.Lane.name);
            Player.RunFrames(5);
            Assert.Contains(LevelManager.Instance.Towers, tower => tower.GetTowerName() == TowerName.Generator);

            // The player looks at the computer's side and back, as the tutorial asks.
            while (board.Camera.transform.position.x > VersusBoard.ScrollLeft)
            {
                VersusBoard.DragTwoFingers(100f);
            }
            VersusBoard.Tap();
            Assert.Equal(TutorialState.PanCameraBack, TutorialManager.Instance.TutorialState);
            while (board.Camera.transform.position.x < VersusBoard.ScrollRight)
            {
                VersusBoard.DragTwoFingers(-100f);
            }
            Player.RunFrame();
            Assert.Equal(TutorialState.GameOver, TutorialManager.Instance.TutorialState);

            RunUntil(() => VersusBoard.AfterActionResult() != null, 20000);
            // The player built nothing: the computer's enemies got through. The computer has no rank.
            Assert.Equal("defeat", VersusBoard.AfterActionResult());
            Assert.Equal(0, DataManager.Instance.Wins);
            Assert.Equal(1, DataManager.Instance.Losses);
            Assert.Equal(rank, DataManager.Instance.PlayerRank);
        }
    }

    [Fact]
    public void RankedQuickMatchJoiningAnotherPlayersRoomStartsSpawnsReachEachSideAndTheWinRaisesRank()
    {
        using (VersusBoard board = new VersusBoard(true))
        {
            // The game network's rank change for a win between players of equal rank.
            board.Server.GameSettings.Add(new SkyVuEngine.SkyVuNetwork.Client.Entities.GameSettingEntity { LabelName = "weq", Value = "24" });
            board.SignUp("Alice");
            Assert.Equal(MatchMakingState.AtMatchMakingScreen, MatchMaking.Instance.State);
            DataManager.Instance.PlayerRank = 1000;
            DataManager.Instance.Wins = 3;
            DataManager.Instance.Losses = 2;
            FortressGameManager.Instance.SelectedHero = FortressGameManager.HeroEnum.GrahamAttack;
            FortressGameManager.Instance.SelectedHeroType = HeroType.Graham;
            // Bob waits in a room of Alice's rank band, with the RPC manager he made for it.
            ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
            properties["skill"] = 5;
            properties["map"] = (int)MatchMakingMap.Field;
            PhotonPlayer bob = Photon.StandIn.Server.CreateRoom("Bob", "Bob", properties, new[] { "skill", "map" }, 2);
            int rpc = Photon.StandIn.Server.Instantiate(bob, "RPCManager", Vector3.zero, Quaternion.identity, null);
            board.OpenMultiplayerMenu();

            VersusBoard.RankedQuickMatch();
            RunUntil(() => MatchMaking.Instance.State == MatchMakingState.InMatch, 20);
            Assert.Equal(2, FortressGameManager.Instance.MyNumber);
            Assert.Equal(bob.ID, RPCManager.Instance.GetComponent<PhotonView>().ownerId);

            // Bob loads the room's level for both, and sends his stats once loaded.
            Photon.StandIn.Server.RPC(bob, rpc, "RPCLoadLevel", PhotonTargets.Others, "MultiplayerField");
            Photon.StandIn.Server.RPC(bob, rpc, "RPCSendPlayerStats", PhotonTargets.Others, "Bob", 1050, 0, 0, "DefaultAvatar", 10, 4);
            RunUntil(() => Application.loadedLevelName == "MultiplayerField", 20);
            board.BuildVersusScene();
            RunUntil(() => MultiplayerHeroManager.LocalHero != null, 1000);
            HeroBase hero = MultiplayerHeroManager.LocalHero;
            Assert.Equal("Graham(Player2)", hero.name);
            Assert.False(hero.Primary);

            // Bob is ready too: his hero, and the start on both sides.
            Photon.StandIn.Server.RPC(bob, rpc, "RPCSpawnHero", PhotonTargets.All, "Oliver", new Vector3(-800f, 320f, 0.95f), Vector3.zero, 1, true);
            Photon.StandIn.Server.RPC(bob, rpc, "RPCWaitingForOthers", PhotonTargets.Others);
            Photon.StandIn.Server.RPC(bob, rpc, "RPCPlayersReady", PhotonTargets.All);
            Photon.StandIn.Server.RPC(bob, rpc, "RPCPlayerCanStart", PhotonTargets.Others, 1);
            Photon.StandIn.Server.RPC(bob, rpc, "RPCPlayerReady", PhotonTargets.Others, true);
            RunUntil(() => FortressGameManager.Instance.IsStarted, 1000);
            Assert.Equal("Oliver(Player1)", MultiplayerHeroManager.OpponentHero.name);

            // Bob's huggable comes down Alice's second lane; Alice sends one down Bob's side.
            object[] data = { "RedHuggable0(Player1SpawnPoint2)", new Vector3(1010f, VersusBoard.LaneY(2), 0f), "Player2Lane2", false, PhotonNetwork.time, 0 };
            Photon.StandIn.Server.Instantiate(bob, "RedHuggable", new Vector3(260f, VersusBoard.LaneY(2), 0f), Quaternion.identity, data);
            VersusBoard.SendHuggable();
            Player.RunFrames(20);
            EnemyBase bobs = GameObject.Find("RedHuggable0(Player1SpawnPoint2)").GetComponent<EnemyBase>();
            Assert.Equal(bob.ID, bobs.GetComponent<PhotonView>().ownerId);
            Assert.Equal("Player2Lane2", bobs.Lane.name);
            Assert.True(bobs.transform.position.x > 260f);

            // Alice's huggable gets through Bob's end first.
            RunUntil(() => VersusBoard.AfterActionResult() != null, 3000);
            Assert.Equal("victory", VersusBoard.AfterActionResult());
            Assert.Equal(4, DataManager.Instance.Wins);
            Assert.Equal(1024, DataManager.Instance.PlayerRank);
        }
    }

    [Fact]
    public void AnEnemyThePlayerSentThroughTheComputersEndWinsTheMatchAgainstTheComputer()
    {
        using (VersusBoard board = new VersusBoard())
        {
            // A new player's quick match, as the multiplayer menu starts it.
            FortressGameManager.Instance.IsMultiplayerAIMatch = true;
            FortressGameManager.Instance.CurrentGameType = GameType.Campaign;
            FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
            MatchMaking.Instance.SinglePlayerStarted();
            board.BuildScene();
            UnityEngine.Object.Instantiate(Resources.Load("Multiplayer/LevelManager1"));
            int losses = DataManager.Instance.Losses;

            // The computer's first lane ends at x -850; the player's huggable is 20 from it.
            Lane lane = new GameObject("Player1Lane1").AddComponent<Lane>();
            Inspector.Set(lane, "_number", 1);
            Inspector.Set(lane, "_end", new Vector3(-850f, VersusBoard.LaneY(1), 0f));
            GameObject huggable = UnityEngine.Object.Instantiate(Resources.Load("RedHuggable"), new Vector3(-830f, VersusBoard.LaneY(1), 0f), Quaternion.identity) as GameObject;
            huggable.GetComponent<EnemyBase>().Lane = lane;
            RunUntil(() => VersusBoard.AfterActionResult() != null, 100);

            Assert.Equal("victory", VersusBoard.AfterActionResult());
            Assert.True(LevelManager.Instance.GameWon);
            Assert.Equal(1, DataManager.Instance.Wins);
            Assert.Equal(losses, DataManager.Instance.Losses);
        }
    }

    [Fact]
    public void TheThreatBetweenWavesStaysAtTheLevelsMaximumHoweverLongTheMatchRuns()
    {
        using (VersusBoard board = new VersusBoard())
        {
            FortressGameManager.Instance.IsMultiplayerAIMatch = true;
            FortressGameManager.Instance.CurrentGameMode = GameMode.Multiplayer;
            MatchMaking.Instance.SinglePlayerStarted();
            board.BuildScene();
            MultiplayerSpawner spawner = (UnityEngine.Object.Instantiate(Resources.Load("Multiplayer/MultiplayerSpawner")) as GameObject).GetComponent<MultiplayerSpawner>();

            // Nothing starts the match, so no enemy comes: only the waves and the rate updates run.
            // 310 seconds in, the seventh wave has ended, and the updates between waves have
            // raised the threat to the versus level data's maximum of 20 and no further.
            Player.RunFrames(15500);
            Assert.Equal(20, spawner.Area.MaxThreat);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void ANewPlayerWithoutAnAvatarShowsTheDefaultOneInTheRoomItMakesAndInTheOneItJoins()
    {
        using (VersusBoard board = new VersusBoard())
        {
            DataManager.Instance.UserSelectedName = "Alice";
            Assert.Equal(string.Empty, DataManager.Instance.CurrentAvatar);
            board.BuildScene();

            GameObject createObject = new GameObject("MultiplayerCreateRoomMenu");
            createObject.SetActive(false);
            MultiplayerCreateRoomMenuController create = createObject.AddComponent<MultiplayerCreateRoomMenuController>();
            Inspector.Set(create, "_passwordTextMesh", createObject.AddComponent<TextMesh>());
            Inspector.Set(create, "_roomMenuPrefab", Resources.Load("MultiplayerRoomMenu"));
            createObject.SetActive(true);
            VersusBoard.Press(create, "CreateRoomButton");

            GameObject enterObject = new GameObject("MultiplayerEnterPasswordMenu");
            enterObject.SetActive(false);
            MultiplayerEnterPasswordController enter = enterObject.AddComponent<MultiplayerEnterPasswordController>();
            Inspector.Set(enter, "_passwordTextMesh", enterObject.AddComponent<TextMesh>());
            Inspector.Set(enter, "_roomNameText", new GameObject("RoomName").AddComponent<TextMesh>());
            Inspector.Set(enter, "_incorrectPasswordMessage", new GameObject("IncorrectPassword"));
            enterObject.SetActive(true);
            enter.RoomName = "Bob";
            enter.Password = string.Empty;
            VersusBoard.Press(enter, "JoinRoomButton");

            Assert.Equal("DefaultAvatar(Clone)", VersusBoard.AvatarShown(create.GetComponentInChildren<MultiplayerRoomMenuController>(), 1));
            Assert.Equal("DefaultAvatar(Clone)", VersusBoard.AvatarShown(enter.GetComponentInChildren<MultiplayerRoomMenuController>(), 2));
        }
    }
}

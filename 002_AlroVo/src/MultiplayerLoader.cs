/*
 * Builds a two-player match in a coroutine. It creates the level manager, spawner and both
 * players' lanes and maps as the resource manager's priority stages finish, then spawns this
 * player's five fortresses through Photon. It waits for the spawners and the opponent's stats, and
 * shows a disconnect popup and stops if the room is not exactly two players or the RPC manager is
 * gone. Otherwise it logs the match, applies the game speed, adds the HUD and spawns the hero.
 * Finally it subscribes to the RPC manager's PlayersReady event, whose handler unsubscribes, pans
 * the camera and signals that this player can start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.Core.Enums;

public class MultiplayerLoader : MonoBehaviour {

    /// <summary>
    /// Chooses the "LevelManager" + _level prefab, for example 2 gives "LevelManager2". The
    /// multiplayer profile registers numbers 1 to 3.
    /// </summary>
    [SerializeField]
    private int _level;
    [SerializeField]
    private float _gameSpeed = 1.5f;

    /// <summary>
    /// Added to both players' map positions, raising each by 10 units.
    /// </summary>
    private Vector3 _mapoffset = new Vector3(0.0f, 10.0f, 0.0f);
    
    void Start() {
        FriendObserver.Instance.ShouldUpdate = false; //We aren't anymore going to check for friend challenges once the match begins
        StartCoroutine(Load());
    }

    private IEnumerator Load() {
        AudioController.Instance.ClearCachedSounds();
        GameOptions.Instance.ResetTimeScale(false); //Set timeScale back to 1, then set timeScale to the game speed later
        FortressGameManager.Instance.IsReady = false;
        FortressGameManager.Instance.IsStarted = false;
        FortressGameManager.Instance.IsGameEnded = false;
        Resources.UnloadUnusedAssets();
        
        GameObject level = Instantiate(ResourceManager.Instance.GetObject("LevelManager" + _level)) as GameObject;
        level.name = "LevelManager";
        // Waits frame by frame until the level manager singleton is available.
        while(LevelManager.Instance == null) {
            yield return null;
        }
        while(!ResourceManager.Instance.IsHighDone) {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        GameObject spawner = Instantiate(ResourceManager.Instance.GetObject("MultiplayerSpawner")) as GameObject;
        spawner.name = "Spawner";
        // Kept false until every lane has found its beginning tile and the low priority assets
        // have loaded.
        MultiplayerSpawner.Instance.LanesLoaded = false;

        yield return new WaitForEndOfFrame();
        GameObject player1Lanes = Instantiate(ResourceManager.Instance.GetObject("Player1Lanes")) as GameObject;
        player1Lanes.name = "Player1Lanes";

        yield return new WaitForEndOfFrame();
        GameObject player2Lanes = Instantiate(ResourceManager.Instance.GetObject("Player2Lanes")) as GameObject;
        player2Lanes.name = "Player2Lanes";

        yield return new WaitForEndOfFrame();
        GameObject player1Map = Instantiate(ResourceManager.Instance.GetObject("Player1Map")) as GameObject;
        player1Map.name = "Player1Map";
        player1Map.transform.position += _mapoffset;

        yield return new WaitForEndOfFrame();
        GameObject player2Map = Instantiate(ResourceManager.Instance.GetObject("Player2Map")) as GameObject;
        player2Map.name = "Player2Map";
        player2Map.transform.position += _mapoffset;

        yield return null;
        
        yield return null;
        // Same mapping as the campaign, for example fortress level 27 becomes Fortress05 level 2.
        string fortressPrefab = "Fortress01";
        int fortLevel = DataManager.Instance.FortressLevel;
        if(fortLevel >= 6 && fortLevel <= 11) {
            fortLevel -= 6;
            fortressPrefab = "Fortress02";
        } else if(fortLevel >= 12 && fortLevel <= 17) {
            fortLevel -= 12;
            fortressPrefab = "Fortress03";
        } else if(fortLevel >= 18 && fortLevel <= 23) {
            fortLevel -= 18;
            fortressPrefab = "Fortress04";
        } else if(fortLevel >= 25 && fortLevel <= 30) {
            fortressPrefab = "Fortress05";
            fortLevel -= 25;
        } else if(fortLevel >= 35 && fortLevel <= 40) {
            fortressPrefab = "Fortress06";
            fortLevel -= 35;
        }
        // Player 2 places fortresses named "Player2fortress0" to "Player2fortress4" at x=910.
        // Anyone else places "Player1fortress…" at x=-750. Both sets run from y=500 down to y=140
        // in steps of 90.
        if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer && FortressGameManager.Instance.MyNumber == 2) {
            for(int i = 0; i < 5; ++i) {
                // The side is "EnemyRight" only in Multiplayer mode when this player is number 2.
                object[] fdata = new object[] { "Player2fortress" + i.ToString(), (FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || FortressGameManager.Instance.MyNumber == 1) ? ("EnemyLeft") : ("EnemyRight"), PhotonNetwork.time + 0.5, fortLevel};
                PhotonNetwork.Instantiate(fortressPrefab, new Vector3(910, 500 + i * -90, 1.0f - (i + 1) / 100f),
                    Quaternion.identity, 0, fdata);
            }
        } else {
            for(int i = 0; i < 5; ++i) {
                object[] fdata = new object[] { "Player1fortress" + i.ToString(), (FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || FortressGameManager.Instance.MyNumber == 1) ? ("EnemyLeft") : ("EnemyRight"), PhotonNetwork.time + 0.5, fortLevel};
                PhotonNetwork.Instantiate(fortressPrefab, new Vector3(-750, 500 + i * -90, 1.0f - (i + 1) / 100f), 
                    Quaternion.identity, 0, fdata);
            }
        }
        yield return new WaitForEndOfFrame();

        // After a frame, every child of both lane containers must carry a Lane component, which
        // then locates its starting tile.
        for(int i = 0; i < player1Lanes.transform.childCount; ++i)
            player1Lanes.transform.GetChild(i).gameObject.GetComponent<Lane>().FindBeginningTile();
        for(int i = 0; i < player2Lanes.transform.childCount; ++i)
            player2Lanes.transform.GetChild(i).gameObject.GetComponent<Lane>().FindBeginningTile();

        while(!ResourceManager.Instance.IsLowDone) {
            yield return new WaitForEndOfFrame();
        }
        MultiplayerSpawner.Instance.LanesLoaded = true;
        string musicName = LevelManager.Instance.MusicName;
        if (musicName.Length > 0) {
            AudioController.Instance.ThemeLoadAndPlay(LevelManager.Instance.MusicName);
        }

        // Keeps the loading screen up for at least four seconds in total, for example 1 s shown
        // means a 3 s wait.
        var waitTime = Mathf.Clamp(4.0f - LoadingMenuController.Instance.TimeDisplayed, 0.0f, 4.0f);
        yield return new WaitForSeconds(waitTime); 
        while(!MultiplayerSpawner.Instance.SpawnersReady) {
            yield return null;
        }

        // Each frame while waiting for the opponent's stats, it checks that the room still holds
        // exactly two players. If the RPC manager disappears, the loop exits and the check below
        // shows the popup.
        while(RPCManager.Instance != null && !RPCManager.Instance.OpponentStatsAreSet) {
            if(PhotonNetwork.room.playerCount != 2) {
                ShowDisconnectPopup();
                yield break;
            }
            yield return null;
        }
        if(RPCManager.Instance == null) {
            ShowDisconnectPopup();
            yield break;
        }
        // Needs the opponent's rank, which is why the stats wait comes first.
        FortressGameManager.Instance.MyRankStatus = CalculateRankStatus();
        Dictionary<string,string> log = new Dictionary<string,string>();
        log.Add("game mode", FortressGameManager.Instance.CurrentGameMode.ToString());
        log.Add("hero", FortressGameManager.Instance.SelectedHero.ToString());
        // Logs one entry per chosen tower, keyed "selected tower 0", "selected tower 1" and so on.
        for(int towerIndex = 0; towerIndex < FortressGameManager.Instance.MultiplayerTowers.Length; towerIndex++) {
            log.Add("selected tower " + towerIndex, FortressGameManager.Instance.MultiplayerTowers[towerIndex].ToString());
        }
        FlurryLoggingManager.Instance.LogEvent("Multiplayer Match Begun", log, false);

        Time.timeScale = _gameSpeed;

        GameObject hud = Instantiate(Resources.Load("InGameHUD")) as GameObject;
        // The HUD is parented under a scene object named "Anchor", which must exist at this point.
        hud.transform.parent = GameObject.Find("Anchor").transform;
        hud.transform.localPosition = Vector3.zero;

        LoadingManager.Instance.UnloadAllStartGame();
        
        yield return null;

        GUIController.GetActiveController().isActive = false;

        // This player's hero, on its side for both players
        FortressGameManager.Instance.SpawnSelectedHero();

        // Subscribes before WaitForPlayers so the ready event cannot be missed.
        RPCManager.Instance.PlayersReady += PlayersReady;
        RPCManager.Instance.WaitForPlayers();
    }

    /// <summary>
    /// Puts the popup under the multiplayer camera at local position (480, 320, 5).
    /// </summary>
    private void ShowDisconnectPopup() {
        GameObject popup = Instantiate(Resources.Load("DisconnectPopup")) as GameObject;
        GameObject cam = MultiplayerCamera.Instance.gameObject;
        popup.transform.parent = cam.transform;
        popup.transform.localPosition = new Vector3(480, 320, 5);
    }

    private void PlayersReady() {
        StartCoroutine(PlayersReadyCoroutine());
    }

    private IEnumerator PlayersReadyCoroutine() {
        // Unsubscribes first, so a later PlayersReady event does not start this sequence a second
        // time.
        RPCManager.Instance.PlayersReady -= PlayersReady;
        RPCManager.Instance.InvalidatePlayerStats();

        if(MultiplayerSplashController.Instance != null) {
            MultiplayerSplashController.Instance.HideAndDestroy();
            yield return new WaitForEndOfFrame();
        }

        while(MultiplayerHeroManager.LocalHero == null) {
            yield return null;
        }
        // The local hero is disabled during the opening camera pan and enabled again once the pan
        // finishes.
        MultiplayerHeroManager.LocalHero.SetHeroActive(false);

        yield return StartCoroutine(MultiplayerCamera.Instance.PanAtStart());

        MultiplayerHeroManager.LocalHero.SetHeroActive(true);

        // If the RPC manager is gone after the pan, time is frozen and the popup is shown instead
        // of signalling readiness.
        if(RPCManager.Instance == null) {
            Time.timeScale = 0;
            ShowDisconnectPopup();
            yield break;
        }
        RPCManager.Instance.ThisPlayerCanStart();
        RPCManager.Instance.PlayerReady(true);
        GUIController.GetActiveController().isActive = true;  
    }

    public static FortressGameManager.RankStatus CalculateRankStatus() {
        return CalculateRankStatus(DataManager.Instance.PlayerRank, RPCManager.Instance.OpponentRank);
    }
    /// <summary>
    /// Sorts the rank difference into bands. -250 gives Unfavored, -200 and -150 give
    /// SlightlyUnfavored, and -100 through 100 give Equal. 150 and 200 give SlightlyFavored, and
    /// 201 or more gives Favored.
    /// </summary>
    public static FortressGameManager.RankStatus CalculateRankStatus(int myRank, int opponentRank) {
        int scoreDiff = myRank - opponentRank;
        if(scoreDiff < -200) {
            return FortressGameManager.RankStatus.Unfavored;
        } else if(scoreDiff < -100) {
            return FortressGameManager.RankStatus.SlightlyUnfavored;
        } else if(scoreDiff <= 100) {
            return FortressGameManager.RankStatus.Equal;
        } else if(scoreDiff <= 200) {
            return FortressGameManager.RankStatus.SlightlyFavored;
        } else {
            return FortressGameManager.RankStatus.Favored;
        }
    }
}

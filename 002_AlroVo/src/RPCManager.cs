/*
 * Keeps the two clients of a match in step over Photon. Each public sender method calls an [RPC]
 * handler through this object's PhotonView: PhotonTargets.All runs it on every client including
 * the sender, and Others runs it only on the peer. The handlers resolve enemies, towers and heroes
 * by GameObject name and apply the change locally. Match start goes through WaitForPlayers, then
 * RPCPlayersReady, which raises PlayersReady and starts the master's scale loops, then
 * ThisPlayerCanStart from both players. Timed effects wait until PhotonNetwork.time reaches a
 * shared start time. The disconnect and concede paths change the player's rank through
 * DataManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RPCManager : MonoBehaviour {

    /// <summary>
    /// Only the first instance to run Awake claims the singleton, but OnDestroy clears it on any
    /// instance being destroyed.
    /// </summary>
    protected static RPCManager _instance = null;
    public static RPCManager Instance { get { return _instance; } }

    /// <summary>
    /// Every outgoing RPC goes through this view, so Awake throws at once if the GameObject lacks
    /// one.
    /// </summary>
    private PhotonView _pv;

    /// <summary>
    /// One flag per player number: the local player's flag is written by PlayerReady, the
    /// opponent's by RPCPlayerReady, and WaitPlayersReady polls both.
    /// </summary>
    public bool Player1Ready { get; set; }
    public bool Player2Ready { get; set; }
    /// <summary>
    /// Only the opponent's slot is ever written here, by RPCSetPlayerEnemies; the local player's
    /// own slot stays unset in this class.
    /// </summary>
    public string Player1Enemies { get; set; }
    public string Player2Enemies { get; set; }
    public bool GameOver { get; set; }

    /// <summary>
    /// Null means that player has not reported yet; Awake resets both, and RPCSendMaxProgressLevel
    /// fills them.
    /// </summary>
    public int? Player1MaxLevel { get; set; }
    public int? Player2MaxLevel { get; set; }

    /// <summary>
    /// Holds the sender's PhotonNetwork.time from EndGame; it is recorded only on clients where
    /// LevelManager.Instance exists.
    /// </summary>
    public double Player1GameEndTime { get; set; }
    public double Player2GameEndTime { get; set; }

    private List<GameObject> _objectsSpawned;

    /// <summary>
    /// Set by ThisPlayerCanStart locally and by RPCPlayerCanStart remotely; nothing in this class
    /// resets them.
    /// </summary>
    private bool _player1CanStart = false;
    private bool _player2CanStart = false;

    /// <summary>
    /// Seconds between enemy scale steps; each step adds the base scale, so with 120 and 0.5 the
    /// scale goes 1.0, then 1.5 after two minutes, then 2.0 after four.
    /// </summary>
    [SerializeField]
    private float _enemyScaleInterval = 120f;
    [SerializeField]
    private float _baseEnemyScale = 0.5f;
    [SerializeField]
    private float _currentEnemyScale = 1.0f;
    public float CurrentEnemyScale { get { return _currentEnemyScale; } }

    /// <summary>
    /// Same stepping for costs: with 120 and 0.2 the cost scale goes 1.0, then 1.2, then 1.4, one
    /// step every two minutes.
    /// </summary>
    [SerializeField]
    private float _costScaleInterval = 120f;
    [SerializeField]
    private float _baseCostScale = 0.2f;
    [SerializeField]
    private float _currentCostScale = 1.0f;
    public float CurrentCostScale { get { return _currentCostScale; } }
    

    /// <summary>
    /// Backing delegate for PlayersReady; it is raised by RPCPlayersReady on every client and,
    /// separately, by WaitPlayersReady on the local one.
    /// </summary>
    private event System.Action _playersReady;
    public event System.Action PlayersReady {
        add { _playersReady += value; }
        remove { _playersReady -= value; }
    }

    /// <summary>
    /// The master's WaitingForPlayersMaster loops while this is true; receiving RPCWaitingForOthers
    /// sets it false.
    /// </summary>
    public bool WaitingForPlayers { get; set; }

    /// <summary>
    /// True only once both players have signalled that they can start, whichever order the two
    /// signals arrive in.
    /// </summary>
    public bool GameIsStarted {
        get { return _player1CanStart && _player2CanStart; }
    }

    /// <summary>
    /// True only between an RPCSendPlayerStats call and the next InvalidatePlayerStats or
    /// ClearPlayerStats call.
    /// </summary>
    public bool OpponentStatsAreSet { get; private set; }
    public string OpponentGamerTag { get; private set; }
    public int OpponentRank { get; private set; }
    public int OpponentDeltaRank { get; private set; }
    public int OpponentHero { get; private set; }
    public string OpponentAvatarName { get; private set; }
    public int OpponentWins { get; private set; }
    public int OpponentLosses { get; private set; }

    /// <summary>
    /// Copies the Inspector scale settings into DataManager first, so DataManager.Instance must
    /// already exist when this Awake runs.
    /// </summary>
    private void Awake() {
        if(_instance == null) {
            _instance = this;
        }

        DataManager.Instance.EnemyScaleInterval = _enemyScaleInterval;
        DataManager.Instance.CostScaleInterval = _costScaleInterval;
        DataManager.Instance.BaseEnemyScale = _baseEnemyScale;
        DataManager.Instance.BaseCostScale = _baseCostScale;

        Player1MaxLevel = null;
        Player2MaxLevel = null;

        _objectsSpawned = new List<GameObject>();

        _pv = gameObject.GetComponent<PhotonView>();

        if(_pv == null) {
            throw new System.NullReferenceException("RPCManager does not have a PhotonView.");
        }

        // Starts with no opponent stats, so anything waiting on OpponentStatsAreSet waits for the
        // peer's RPCSendPlayerStats.
        InvalidatePlayerStats();
    }

    void OnDestroy() {
        _instance = null;
    }

    /// <summary>
    /// Pausing always drops the connection, and resuming sends the app back to the intro scene, so
    /// a match cannot continue across a pause.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause) {
            PhotonNetwork.Disconnect();
        } else {
            if (PhotonNetwork.connected) {
                PhotonNetwork.Disconnect();
            }

            Application.LoadLevel("IntroScene");
        }
    }

    /// <summary>
    /// Photon callback for losing the local connection. The loss penalty is applied only when a
    /// rank status exists, and it is computed first if it is still None. Time is then frozen and a
    /// popup is placed under the camera object at a fixed local position.
    /// </summary>
    void OnDisconnectedFromPhoton() {
        if (FortressGameManager.Instance.MyRankStatus == FortressGameManager.RankStatus.None) {
            FortressGameManager.Instance.MyRankStatus = MultiplayerLoader.CalculateRankStatus();
        }

        if (FortressGameManager.Instance.MyRankStatus != FortressGameManager.RankStatus.None) {
            int deltaRank = DataManager.Instance.LoseDeltaRank(FortressGameManager.Instance.MyRankStatus);
            DataManager.Instance.PlayerRank += deltaRank;
        }
        Time.timeScale = 0;
        GameObject canvasObject = MultiplayerCamera.Instance.gameObject;
        GameObject popupAssetObject1 = Instantiate(Resources.Load("OnDisconnectedFromPhotonPopup")) as GameObject;
        popupAssetObject1.transform.parent = canvasObject.transform;
        popupAssetObject1.transform.localPosition = new Vector3(480f, 320f, 5f);
    }

    /// <summary>
    /// An opponent who leaves before the match starts is only logged; after the start it counts as
    /// a concede win.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        Debug.LogWarning("Photon Player Disconnected: " + otherPlayer.name);
        if (!FortressGameManager.Instance.IsStarted) return;
        ShowOpponentConceded();
    }

    /// <summary>
    /// Runs only while the game has not ended. It stops spawning, stamps the end time, adds rank,
    /// updates the leaderboard, shows the concede-victory menu, logs the game mode, hero and
    /// towers, adds to the win counters, and finally resets the heroes and opponent stats.
    /// </summary>
    public void ShowOpponentConceded() {
        if (!FortressGameManager.Instance.IsGameEnded) {
            if (MultiplayerSpawner.Instance != null) MultiplayerSpawner.Instance.StopSpawning();
            FortressGameManager.Instance.MultiplayerEndTime = Time.realtimeSinceStartup;

            if(FortressGameManager.Instance.MyRankStatus == FortressGameManager.RankStatus.None) {
                FortressGameManager.Instance.MyRankStatus = MultiplayerLoader.CalculateRankStatus();
            }

            // Stays 0 for unranked matches or an unresolved status; it is still added to the rank
            // and shown in the menu as a zero change.
            int deltaRank = 0;
            if (FortressGameManager.Instance.IsRankedMatch && FortressGameManager.Instance.MyRankStatus != FortressGameManager.RankStatus.None) {
                deltaRank = DataManager.Instance.WinDeltaRank(FortressGameManager.Instance.MyRankStatus);
            }

            DataManager.Instance.PlayerRank += deltaRank;

            LeaderBoardController.Instance.UpdateMultiplayerLeaderBoard();

            GameObject popupAssetObject = Instantiate(Resources.Load("MultiplayerAfterActionMenu")) as GameObject;
            popupAssetObject.transform.parent = MultiplayerCamera.Instance.transform.FindChild("Anchor");
            popupAssetObject.transform.localPosition = new Vector3(0f, 0f, -2f);
            AfterActionMenuController popupController = popupAssetObject.GetComponent<AfterActionMenuController>();
            popupController.TutorialAIMatch = FortressGameManager.Instance.IsMultiplayerAIMatch;
            popupController.MyDeltaRank = deltaRank;
            popupController.ShowConcedeVictory();

            var customParams = new Dictionary<string, string>();
            customParams.Add("game mode", FortressGameManager.Instance.CurrentGameMode.ToString());
            customParams.Add("hero", FortressGameManager.Instance.SelectedHero.ToString());
            // Adds one key per selected tower, named by index, so three towers produce "selected
            // tower 0" through "selected tower 2".
            for (int i = 0; i < FortressGameManager.Instance.MultiplayerTowers.Length; i++) {
                customParams.Add("selected tower " + i, FortressGameManager.Instance.MultiplayerTowers[i].ToString());
            }
            FlurryLoggingManager.Instance.LogEvent("Player Won By Concede", customParams, false);

            DataManager.Instance.WinStreak++;
            DataManager.Instance.Wins++;
            // The hero's win count is read, incremented and written back, so a hero with 4 wins is
            // stored as 5.
            int newWinsForHero = DataManager.Instance.GetHeroWins(FortressGameManager.Instance.SelectedHeroType) + 1;
            DataManager.Instance.SetHeroWins(FortressGameManager.Instance.SelectedHeroType, newWinsForHero);
            LevelManager.CheckMultiplayerWinAchievements();

            popupAssetObject.transform.localPosition = new Vector3(0f, 0f, -3f);
            popupAssetObject.GetComponent<AfterActionMenuController>().MultiplayerMenuCanDoLevelCount = true;

            MultiplayerHeroManager.ResetHeros();
            ClearPlayerStats();
        }
    }

    /// <summary>
    /// Sent only to the peer, which applies its own loss penalty in RPCDisconnectPlayer.
    /// </summary>
    public void DisconnectPlayer() {
        _pv.RPC("RPCDisconnectPlayer", PhotonTargets.Others);
    }

    /// <summary>
    /// Sent to all clients with the sender's synchronized Photon time, so both clients store the
    /// same end timestamp for that player.
    /// </summary>
    public void EndGame(int playerNumber) {
        _pv.RPC("RPCEndGame", PhotonTargets.All, playerNumber, PhotonNetwork.time);
    }

    /// <summary>
    /// Sends the local player's stats; the peer stores them as its Opponent values.
    /// </summary>
    public void SendPlayerStats(string gamerTag, int rank, int deltaRank, int hero, string avatarName, int wins, int losses) {
        _pv.RPC("RPCSendPlayerStats", PhotonTargets.Others, gamerTag, rank, deltaRank, hero, avatarName, wins, losses);
    }

    /// <summary>
    /// Clears only the flag and keeps the old values; ClearPlayerStats also blanks them, except
    /// wins and losses.
    /// </summary>
    public void InvalidatePlayerStats() {
        OpponentStatsAreSet = false;
    }

    public void ClearPlayerStats() {
        OpponentStatsAreSet = false;
        OpponentGamerTag = string.Empty;
        OpponentRank = 0;
        OpponentDeltaRank = 0;
        OpponentAvatarName = string.Empty;
        OpponentHero = 0;
    }

    /// <summary>
    /// Sent to all clients, so both store the level under the sender's player number.
    /// </summary>
    public void SendMaxProgressLevel(int level, int playerNumber) {
        _pv.RPC("RPCSendMaxProgressLevel", PhotonTargets.All, level, playerNumber);
    }

    /// <summary>
    /// This method and the similar senders below address enemies and towers by GameObject name;
    /// each client resolves the name itself, and a name it cannot find is ignored.
    /// </summary>
    public void EnemyDied(string enemyName) {
        _pv.RPC("RPCEnemyDied", PhotonTargets.All, enemyName);
    }

    public void EnemyVaulted(string enemyName, string towerName) {
        _pv.RPC("RPCEnemyVaulted", PhotonTargets.All, enemyName, towerName);
    }

    public void GeneratorGrabHuggable(string generatorName, string huggableName) {
        _pv.RPC("RPCGeneratorGrabHuggable", PhotonTargets.All, generatorName, huggableName);
    }

    public void EnemyChangeLane(string enemyName, int lane) {
        _pv.RPC("RPCEnemyChangeLane", PhotonTargets.All, enemyName, lane);
    }

    public void DamageEnemy(string enemyName, float damage) {
        _pv.RPC("RPCDamageEnemy", PhotonTargets.All, enemyName, damage);
    }

    public void BurnEnemy(string enemyName) {
        _pv.RPC("RPCBurnEnemy", PhotonTargets.All, enemyName);
    }

    public void HeadshotEnemy(string enemyName) {
        _pv.RPC("RPCHeadshotEnemy", PhotonTargets.All, enemyName);
    }

    public void PlayHeroAnimation(string heroName, string clip) {
        _pv.RPC("RPCPlayHeroAnimation", PhotonTargets.All, heroName, clip);
    }

    /// <summary>
    /// startTime is a PhotonNetwork.time value; both clients hold the clip until that moment so
    /// they play it together.
    /// </summary>
    public void PlayTowerAnimation(string towerName, string clip, double startTime) {
        _pv.RPC("RPCPlayTowerAnimation", PhotonTargets.All, towerName, clip, startTime);
    }

    public void SpawnHero(string heroName, Vector3 position, Vector3 rotation, int heroNumber, bool primary) {
        _pv.RPC("RPCSpawnHero", PhotonTargets.All, heroName, position, rotation, heroNumber, primary);
    }

    /// <summary>
    /// Flattens the options into a fixed 16-slot array whose index order must match
    /// WaitToSpawnProjectileWithOptions. Missing keys get defaults. The receiver unboxes the
    /// numeric slots as double, then float, and StackAmount and RandomSeed as int, so callers must
    /// box those exact types or the cast throws.
    /// </summary>
    public void SpawnProjectileWithOptions(double startTime, Dictionary<ProjectileOptions, object> options) {
        object[] optionsArray = new object[16];
        optionsArray[0] = options.ContainsKey(ProjectileOptions.ProjectileName) ? options[ProjectileOptions.ProjectileName] : string.Empty;
        optionsArray[1] = options.ContainsKey(ProjectileOptions.ProjectilePosition) ? options[ProjectileOptions.ProjectilePosition] : Vector3.zero;
        optionsArray[2] = options.ContainsKey(ProjectileOptions.ProjectileRotation) ? options[ProjectileOptions.ProjectileRotation] : Vector3.zero;
        optionsArray[3] = options.ContainsKey(ProjectileOptions.IsPremium) ? options[ProjectileOptions.IsPremium] : false;
        optionsArray[4] = options.ContainsKey(ProjectileOptions.Damage) ? options[ProjectileOptions.Damage] : 0.0;
        optionsArray[5] = options.ContainsKey(ProjectileOptions.DamageOverTime) ? options[ProjectileOptions.DamageOverTime] : 0.0;
        optionsArray[6] = options.ContainsKey(ProjectileOptions.Range) ? options[ProjectileOptions.Range] : 0.0;
        optionsArray[7] = options.ContainsKey(ProjectileOptions.Reverse) ? options[ProjectileOptions.Reverse] : false;
        optionsArray[8] = options.ContainsKey(ProjectileOptions.EnemyLayer) ? options[ProjectileOptions.EnemyLayer] : string.Empty;
        optionsArray[9] = options.ContainsKey(ProjectileOptions.StackAmount) ? options[ProjectileOptions.StackAmount] : 0;
        optionsArray[10] = options.ContainsKey(ProjectileOptions.KnockBack) ? options[ProjectileOptions.KnockBack] : 0.0;
        optionsArray[11] = options.ContainsKey(ProjectileOptions.ParentName) ? options[ProjectileOptions.ParentName] : string.Empty;
        optionsArray[12] = options.ContainsKey(ProjectileOptions.SecondsSlowed) ? options[ProjectileOptions.SecondsSlowed] : 0.0;
        // Unlike the other numeric slots, this one defaults to 1.0 instead of 0.0.
        optionsArray[13] = options.ContainsKey(ProjectileOptions.SlowSpeedModifier) ? options[ProjectileOptions.SlowSpeedModifier] : 1.0;
        optionsArray[14] = options.ContainsKey(ProjectileOptions.StunTime) ? options[ProjectileOptions.StunTime] : 0.0;
        optionsArray[15] = options.ContainsKey(ProjectileOptions.RandomSeed) ? options[ProjectileOptions.RandomSeed] : 0;



        _pv.RPC("RPCSpawnProjectileWithOptions", PhotonTargets.All, startTime, optionsArray);
    }

    /// <summary>
    /// The enemy is identified by its PhotonView id rather than by name.
    /// </summary>
    public void SpawnLightning(int enemyViewId, double startTime, float amountOfDamage) {
        _pv.RPC("RPCSpawnLightning", PhotonTargets.All, enemyViewId, startTime, amountOfDamage);
    }

    /// <summary>
    /// Only the peer loads the level, through LoadingManager; this method does not load it on the
    /// sender.
    /// </summary>
    public void LoadLevel(string levelName) {
        _pv.RPC("RPCLoadLevel", PhotonTargets.Others, levelName);
    }

    /// <summary>
    /// The master polls until the client announces itself; the client just announces once.
    /// </summary>
    public void WaitForPlayers() {
        if (PhotonNetwork.isMasterClient) {
            StartCoroutine(WaitingForPlayersMaster());
        } else {
            StartCoroutine(WaitingForPlayersClient());
        }
    }

    /// <summary>
    /// Broadcasts first, then records the flag under the local player number; any number other than
    /// 1 or 2 is only logged. Every call with true starts another waiting coroutine.
    /// </summary>
    public void PlayerReady(bool ready) {
        _pv.RPC("RPCPlayerReady", PhotonTargets.Others, ready);
        if(FortressGameManager.Instance.MyNumber == 1) {
            Player1Ready = ready;
        } else if(FortressGameManager.Instance.MyNumber == 2) {
            Player2Ready = ready;
        } else {
            Debug.LogError("What the frak?!?!?!?!?!  You are player #" + FortressGameManager.Instance.MyNumber + "!!!  This should never happen!");
        }

        if (ready) {
            StartCoroutine(WaitPlayersReady());
        }
    }

    /// <summary>
    /// Any local number other than 1 is treated as player 2. Whichever signal arrives second, local
    /// or remote, finds both flags set, so each client marks the game started with its own local
    /// realtime clock.
    /// </summary>
    public void ThisPlayerCanStart() {
        if (FortressGameManager.Instance.MyNumber == 1) {
            _player1CanStart = true;
        } else {
            _player2CanStart = true;
        }
        _pv.RPC("RPCPlayerCanStart", PhotonTargets.Others, FortressGameManager.Instance.MyNumber);

        if (GameIsStarted) {
            FortressGameManager.Instance.IsStarted = true;
            FortressGameManager.Instance.MultiplayerStartTime = Time.realtimeSinceStartup;
        }
    }

    public void SetPlayerEnemies(string enemies) {
        _pv.RPC("RPCSetPlayerEnemies", PhotonTargets.Others, enemies);
    }

    public void ActivateConsumable(ConsumableType type, float duration, Vector3 position) {
        _pv.RPC("RPCActivateConsumable", PhotonTargets.All, (int)type, duration, position);
    }

	/// <summary>
	/// Started only on the master, so there is a single source of increments. Each step sends
	/// current plus base to all clients, keeping both clients on the master's value; nothing in
	/// this class stops the loop.
	/// </summary>
	IEnumerator StartEnemyScaleInterval() {
		while (true) {
			yield return new WaitForSeconds(_enemyScaleInterval);
            _pv.RPC("RPCIncreaseEnemyScale", PhotonTargets.All, _currentEnemyScale + _baseEnemyScale);
        }
	}

    IEnumerator StartCostScaleInterval() {
        while (true) {
            yield return new WaitForSeconds(_costScaleInterval);
            _pv.RPC("RPCIncreaseCostScale", PhotonTargets.All, _currentCostScale + _baseCostScale);
        }
    }

    /// <summary>
    /// The enemy name is a Resources path; every client spawns it through MultiplayerSpawner with
    /// the fixed arguments false and 2.
    /// </summary>
    public void MultiplayerSpawn(string enemyName) {
        _pv.RPC("RPCMultiplayerSpawn", PhotonTargets.All, enemyName);
    }

    public void EndVault(string enemyName, Vector3 position) {
        _pv.RPC("RPCEndVault", PhotonTargets.All, enemyName, position);
    }

    #region RPC

    /// <summary>
    /// The peer has announced it is leaving. A loss penalty is applied once if a status exists, and
    /// the status is then reset to None.
    /// </summary>
    [RPC]
    protected void RPCDisconnectPlayer() {
        Debug.LogWarning("RPCDisconnectPlayer");
        if (FortressGameManager.Instance.MyRankStatus == FortressGameManager.RankStatus.None) {
            FortressGameManager.Instance.MyRankStatus = MultiplayerLoader.CalculateRankStatus();
        }

        if (FortressGameManager.Instance.MyRankStatus != FortressGameManager.RankStatus.None) {
            int deltaRank = DataManager.Instance.LoseDeltaRank(FortressGameManager.Instance.MyRankStatus);
            DataManager.Instance.PlayerRank += deltaRank;

            FortressGameManager.Instance.MyRankStatus = FortressGameManager.RankStatus.None;
        }

        ClearPlayerStats();
    }

    /// <summary>
    /// GameOver is set on every client, but the end time and the endzone coroutine need
    /// LevelManager; any player number other than 1 is stored as player 2.
    /// </summary>
    [RPC]
    protected void RPCEndGame(int playerNumber, double time) {
        GameOver = true;
        if (LevelManager.Instance != null) {
            if(playerNumber == 1) {
                Player1GameEndTime = time;
            } else {
                Player2GameEndTime = time;
            }
            StartCoroutine(LevelManager.Instance.OnEnterEndzone(playerNumber));
        }
    }

    [RPC]
    protected void RPCSendPlayerStats(string gamerTag, int rank, int deltaRank, int hero, string avatarName, int wins, int losses) {
        OpponentGamerTag = gamerTag;
        OpponentRank = rank;
        OpponentHero = hero;
        OpponentDeltaRank = deltaRank;
        OpponentAvatarName = avatarName;
        OpponentWins = wins;
        OpponentLosses = losses;
        OpponentStatsAreSet = true;
    }

    [RPC]
    protected void RPCSendMaxProgressLevel(int level, int playerNumber) {
        if(playerNumber == 1) {
            Player1MaxLevel = level;
        } else {
            Player2MaxLevel = level;
        }
    }

    [RPC]
    protected void RPCEnemyDied(string enemyName) {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(enemyName);

        if (enemy != null) {
            enemy.Die();
        }
    }

    /// <summary>
    /// Both the enemy and the tower must resolve; the vault starts against the tower's collider and
    /// needs an EnemyTowerVault component on the enemy.
    /// </summary>
    [RPC]
    protected void RPCEnemyVaulted(string enemyName, string towerName) {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(enemyName);
        BaseTowerController tower = FortressGameManager.Instance.GetTowerComponent(towerName);

        if (enemy != null && tower != null) {
            enemy.GetComponent<EnemyTowerVault>().BeginVault(tower.collider);
        }
    }

    [RPC]
    protected void RPCGeneratorGrabHuggable(string generatorName, string huggableName) {
        BaseTowerController tower = FortressGameManager.Instance.GetTowerComponent(generatorName);
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(huggableName);

        if (tower != null && enemy != null) {
            tower.GetComponent<GeneratorTowerController>().GrabHuggable(enemy.gameObject);
        }
    }

    /// <summary>
    /// The lane-change coroutine runs on this manager rather than on the enemy.
    /// </summary>
    [RPC]
    protected void RPCEnemyChangeLane(string enemyName, int lane) {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(enemyName);

        if (enemy != null) {
            StartCoroutine(enemy.GetComponent<EnemyFlicker>().ChangeLane(lane));
        }
    }

    [RPC]
    protected void RPCDamageEnemy(string enemyName, float damage) {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(enemyName);

        if (enemy != null) {
            enemy.ApplyDamage(damage);
        }
    }

    [RPC]
    protected void RPCBurnEnemy(string enemyName) {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(enemyName);

        if (enemy != null) {
            enemy.Burn();
        }
    }

    [RPC]
    protected void RPCHeadshotEnemy(string enemyName) {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(enemyName);

        if (enemy != null) {
            enemy.Headshot();
        }
    }

    /// <summary>
    /// Finds the hero by comparing names with the local and opponent heroes, which RPCSpawnHero
    /// names "&lt;heroName&gt;(Player&lt;n&gt;)"; a name matching neither is ignored.
    /// </summary>
    [RPC]
    protected void RPCPlayHeroAnimation(string heroName, string clip) {
        HeroBase hero = null;

        if (MultiplayerHeroManager.LocalHero != null && MultiplayerHeroManager.LocalHero.name == heroName) {
            hero = MultiplayerHeroManager.LocalHero;
        } else if (MultiplayerHeroManager.OpponentHero != null && MultiplayerHeroManager.OpponentHero.name == heroName) {
            hero = MultiplayerHeroManager.OpponentHero;
        }

        if (hero != null) {
            hero.PlayRemoteAnimation(clip);
        }
    }

    [RPC]
    protected void RPCPlayTowerAnimation(string towerName, string clip, double startTime) {
        StartCoroutine(WaitToAnimateTower(towerName, clip, startTime));
    }

    /// <summary>
    /// Polls once per frame until the synchronized clock reaches startTime; if that time has
    /// already passed, it runs straight away. The tower is looked up after the wait, so one removed
    /// meanwhile is skipped.
    /// </summary>
    IEnumerator WaitToAnimateTower(string towerName, string clip, double startTime) {
        while (PhotonNetwork.time < startTime) {
            yield return null;
        }

        BaseTowerController tower = FortressGameManager.Instance.GetTowerComponent(towerName);
        if (tower != null && tower.Sprite != null) {
            tower.Sprite.Play(clip);
        }
    }

    /// <summary>
    /// Loads the prefab by name and renames the instance so RPCPlayHeroAnimation can find it. It
    /// tracks the instance in _objectsSpawned and registers it as local or opponent by comparing
    /// heroNumber with MyNumber.
    /// </summary>
    [RPC]
    protected void RPCSpawnHero(string heroName, Vector3 position, Vector3 rotation, int heroNumber, bool primary) {
        Object prefab = Resources.Load(heroName, typeof(GameObject));

        var heroObject = (GameObject)Instantiate(prefab, position, Quaternion.Euler(rotation));
        var hero = heroObject.GetComponent<HeroBase>();
        hero.HeroNumber = heroNumber;
        hero.Primary = primary;

        heroObject.name = heroName + "(Player" + heroNumber + ")";
        _objectsSpawned.Add(heroObject);

        if (heroNumber == FortressGameManager.Instance.MyNumber) {
            MultiplayerHeroManager.LocalHero = hero;
        } else {
            MultiplayerHeroManager.OpponentHero = hero;
        }

        // The opponent's name comes from the first entry of otherPlayers, which assumes a
        // two-player room.
        string playerName = heroNumber == FortressGameManager.Instance.MyNumber ? PhotonNetwork.player.name : PhotonNetwork.otherPlayers[0].name;
        
        // Names longer than 12 characters are cut to 10 plus "...", so a 15-character name becomes
        // 13 characters.
        if(playerName.Length > 12) {
            playerName = playerName.Substring(0, 10) + "...";
        }

        // Both of the prefab's first two TextMesh children get the name; the label offset from the
        // hero depends on whether it is player 1 or 2.
        GameObject textMeshes = Instantiate(Resources.Load("TextMeshesPrefab")) as GameObject;
        TextMesh[] playerNames = textMeshes.GetComponentsInChildren<TextMesh>();
        playerNames[0].text = playerName;
        playerNames[1].text = playerName;

        textMeshes.transform.position = position + (heroNumber == 1 ? new Vector3(-30.0f, 134.0f, -0.8f) : new Vector3(-51.0f, 134.0f, -0.8f));
        textMeshes.transform.localScale = new Vector3(0.611f, 0.611f, 1.0f);
    }

    [RPC]
    protected void RPCSpawnProjectileWithOptions(double startTime, object[] options) {
        StartCoroutine(WaitToSpawnProjectileWithOptions(startTime, options));
    }

    /// <summary>
    /// Waits for startTime, then builds the projectile from the slot array. It is parented before
    /// its world position and rotation are set, so parenting does not shift it.
    /// </summary>
    IEnumerator WaitToSpawnProjectileWithOptions(double startTime, object[] options) {
        while (PhotonNetwork.time < startTime) {
            yield return null;
        }

        Object projectileToSpawn = Resources.Load((string)options[0], typeof(GameObject));
        var projectile = Instantiate(projectileToSpawn) as GameObject;

        string parentName = (string)options[11];
        if(parentName != string.Empty) {
            BaseTowerController parentTower = FortressGameManager.Instance.GetTowerComponent(parentName);
            if(parentTower != null) {
                projectile.transform.parent = parentTower.transform;
            }
        }

        projectile.transform.position = (Vector3)options[1];
        projectile.transform.rotation = Quaternion.Euler((Vector3)options[2]);

        var projectileController = projectile.GetComponent<ProjectileController>();
        projectileController.IsPremium = (bool)options[3];
        projectileController.AmountOfDamage = (float)(double)options[4];
        projectileController.DamageOverTimePerSecond = (float)(double)options[5];
        projectileController.XRange = (float)(double)options[6];
        projectileController.EnemyLayer = (string)options[8];
        projectileController.StackAmount = (int)options[9];
        projectileController.Knockback = (float)(double)options[10];
        projectileController.SlowSeconds = (float)(double)options[12];
        projectileController.SlowSpeedMultiplier = (float)(double)options[13];
        projectileController.StunTime = (float)(double)options[14];
        projectileController.RandomSeed = (int)options[15];
        // Reverse negates whatever speed the prefab carries, so 200 becomes -200.
        bool reverse = (bool)options[7];
        if (reverse) {
            projectileController.Speed *= -1;
        }

        AttackTowerController tower = (AttackTowerController)FortressGameManager.Instance.GetTowerComponent(parentName);
        if(tower != null) {
            tower.FireParticles();
        }

        _objectsSpawned.Add(projectile);
    }

    [RPC]
    protected void RPCSpawnLightning(int enemyViewId, double startTime, float amountOfDamage) {
        StartCoroutine(WaitToSpawnLightning(enemyViewId, startTime, amountOfDamage));
    }

    /// <summary>
    /// The enemy is resolved after the wait; if its view or EnemyBase is gone, no lightning spawns
    /// and no damage is applied. Each client applies the damage to its own copy.
    /// </summary>
    IEnumerator WaitToSpawnLightning(int enemyViewId, double startTime, float amountOfDamage) {
        while (PhotonNetwork.time < startTime) {
            yield return null;
        }
        
        PhotonView enemyView = PhotonView.Find(enemyViewId);
        if(enemyView != null) {
            EnemyBase enemy = enemyView.gameObject.GetComponent<EnemyBase>();
            if(enemy != null)
            {
                Object lightningPrefab = Resources.Load("Level1000000Lightning");
                var lightning = Instantiate(lightningPrefab) as GameObject;
                lightning.transform.position = enemy.transform.position;
                lightning.GetComponent<Level1000000Lightning>().Target = enemy.gameObject;
                enemy.ApplyDamage(amountOfDamage);
            }
        }
    }

    [RPC]
    protected void RPCLoadLevel(string levelName) {
        LoadingManager.Instance.LoadLevelNetworked(levelName);
    }

    /// <summary>
    /// On the master this ends the WaitingForPlayersMaster loop; the client receives it too and
    /// clears its own flag.
    /// </summary>
    [RPC]
    protected void RPCWaitingForOthers() {
        WaitingForPlayers = false;
    }

    /// <summary>
    /// Raises PlayersReady on every client; only the master starts the two scale loops.
    /// </summary>
    [RPC]
    protected void RPCPlayersReady() {
        if (_playersReady != null) {
            _playersReady();
            
        }

        if (PhotonNetwork.isMasterClient) {
            StartCoroutine(StartEnemyScaleInterval());
            StartCoroutine(StartCostScaleInterval());
        }
    }

    /// <summary>
    /// The sender is always the other player, so when the local player is 2 the incoming flag
    /// belongs to player 1.
    /// </summary>
    [RPC]
    protected void RPCPlayerReady(bool ready) {
        if (FortressGameManager.Instance.MyNumber == 2) {
            Player1Ready = ready;
        } else {
            Player2Ready = ready;
        }
    }

    [RPC]
    protected void RPCPlayerCanStart(int player) {
        if (player == 1) {
            _player1CanStart = true;
        } else {
            _player2CanStart = true;
        }

        if (GameIsStarted) {
            FortressGameManager.Instance.IsStarted = true;
            FortressGameManager.Instance.MultiplayerStartTime = Time.realtimeSinceStartup;
        }
    }

    [RPC]
    protected void RPCIncreaseEnemyScale(float scale) {
        _currentEnemyScale = scale;
    }

    /// <summary>
    /// A cost change also refreshes the enemy costs at once; an enemy scale change is only stored
    /// and read later through CurrentEnemyScale.
    /// </summary>
    [RPC] 
    protected void RPCIncreaseCostScale(float scale) {
        _currentCostScale = scale;
        JoulesBoxEnemyMultController.Instance.UpdateEnemyCosts();
    }

    [RPC]
    protected void RPCMultiplayerSpawn(string enemyName) {
        MultiplayerSpawner.Instance.Spawn(Resources.Load(enemyName) as GameObject, false, 2);
    }

    /// <summary>
    /// The enemy component is cast to EnemyTowerVault; the position is set after EndVault so both
    /// clients finish at the sender's position.
    /// </summary>
    [RPC]
    protected void RPCEndVault(string enemyName, Vector3 position) {
        EnemyTowerVault enemy = (EnemyTowerVault)FortressGameManager.Instance.GetEnemyComponent(enemyName);

        if (enemy != null) {
            enemy.EndVault();
            enemy.transform.position = position;
        }
    }

    /// <summary>
    /// As in RPCPlayerReady, the value comes from the opponent, so it fills the opponent's slot.
    /// </summary>
    [RPC]
    protected void RPCSetPlayerEnemies(string enemies) {
        if(FortressGameManager.Instance.MyNumber == 2) {
            Player1Enemies = enemies;
        } else {
            Player2Enemies = enemies;
        }
    }

    /// <summary>
    /// The enum travels as an int; only FreezeEnemies and Grenade have an effect, and any other
    /// type is ignored.
    /// </summary>
    [RPC]
    protected void RPCActivateConsumable(int type, float duration, Vector3 position) {
        ConsumableType consumableType = (ConsumableType)type;

        if (consumableType == ConsumableType.FreezeEnemies) {
            StartCoroutine(FreezeEnemies(duration));
        } else if (consumableType == ConsumableType.Grenade) {
            ExplodeGrenade(position);
        }
    }

    #endregion

    #region IEnumerators

    /// <summary>
    /// Polls once per network send interval (a send rate of 20 gives 0.05 s). Once the client has
    /// announced itself, it tells the others, waits one frame, then broadcasts RPCPlayersReady to
    /// all.
    /// </summary>
    IEnumerator WaitingForPlayersMaster() {
        while (WaitingForPlayers) {
            yield return new WaitForSeconds(1.0f / PhotonNetwork.sendRate);
        }
        _pv.RPC("RPCWaitingForOthers", PhotonTargets.Others);

        yield return null;

        _pv.RPC("RPCPlayersReady", PhotonTargets.All);
    }

    /// <summary>
    /// Waits one frame, then announces itself, which ends the master's polling loop.
    /// </summary>
    IEnumerator WaitingForPlayersClient() {
        Debug.Log("in WaitingForPlayersClient");
        Debug.Log("offline: " + PhotonNetwork.offlineMode);
        Debug.Log("connected: " + PhotonNetwork.connected);


        yield return null;
        _pv.RPC("RPCWaitingForOthers", PhotonTargets.Others);
    }

    /// <summary>
    /// Checks every frame until both ready flags are set, then raises PlayersReady on this client
    /// only.
    /// </summary>
    IEnumerator WaitPlayersReady() {
        while (!Player1Ready || !Player2Ready) {
            yield return null;
        }

        if (_playersReady != null) {
            _playersReady();
        } 

    }

    #endregion

    #region Private Methods

    private void DisconnectPlayerRoutine() {
        Time.timeScale = 0;

        GameObject canvasObject = MultiplayerCamera.Instance.gameObject;
        GameObject popupAssetObject1 = Instantiate(Resources.Load("DisconnectPopup")) as GameObject;
        popupAssetObject1.transform.parent = canvasObject.transform;
        popupAssetObject1.transform.localPosition = new Vector3(480f, 320f, 5f);
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so while timeScale is 0 the freeze does not count down.
    /// </summary>
    IEnumerator FreezeEnemies(float freezeTime) {
        FortressGameManager.Instance.EnemyFreezeConsumableIsActive = true;
        yield return new WaitForSeconds(freezeTime);
        FortressGameManager.Instance.EnemyFreezeConsumableIsActive = false;
    }

    private void ExplodeGrenade(Vector3 position) {
        GameObject explosion = Instantiate(Resources.Load("Explosion")) as GameObject;
        explosion.transform.position = position;
    }

    #endregion

    /// <summary>
    /// The countdown runs on every client through the room menu controller.
    /// </summary>
    public void StartCountDown() {
        _pv.RPC("rpcStartCountdown", PhotonTargets.All);
    }

    [RPC]
    void rpcStartCountdown() {
        MultiplayerRoomMenuController.Instance.StartCountdown();
    }

    /// <summary>
    /// Sent only to the peer, whose room menu then removes that player.
    /// </summary>
    public void KickOpponent()
    {
        _pv.RPC("rpcKick", PhotonTargets.Others);
    }

    [RPC]
    void rpcKick()
    {
        MultiplayerRoomMenuController.Instance.KickThisPlayer();
    }
}

using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;
using UnityEngine;

/// <summary>
/// One per level (the "LevelManager{n}" prefab): the level's joules, its enemies, towers and
/// environment objects, its start and end, and the end zone where a lane's enemies win the game.
/// </summary>
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// The objects that make up the level's scene beside towers and enemies (fortresses, bosses,
	/// monkeys, dropped poo); Lanes wait for Started before they register.
	/// </summary>
	public class LevelEnvironment
	{
		private List<GameObject> _objects = new List<GameObject>();

		public bool Started { get; set; }

		/// <summary>
		/// The boss among the environment objects, if one has been added.
		/// </summary>
		public BossBase Boss { get; private set; }

		public void AddEnvironmentObject(GameObject environmentObject)
		{
			if (!_objects.Contains(environmentObject))
			{
				_objects.Add(environmentObject);
			}

			BossBase boss = environmentObject.GetComponent<BossBase>();
			if (boss != null)
			{
				Boss = boss;
			}
		}

		/// <summary>
		/// Destroys every environment object still in the scene.
		/// </summary>
		public void RemoveAll()
		{
			foreach (GameObject environmentObject in _objects)
			{
				LevelManager.DestroyLevelObject(environmentObject);
			}
			_objects.Clear();
			Boss = null;
		}
	}

	private static LevelManager _instance;

	[SerializeField] private int _startingEconomy = 100;
	[SerializeField] private int _incomeRate;
	[SerializeField] private float _incomeInterval = 5f;
	[SerializeField] private string _musicName = string.Empty;
	[SerializeField] private GameObject _joulesMoveTo;
	[SerializeField] private Animation _jouleBoxGlow;
	[SerializeField] private bool _dialogEnabled = true;

	private int _economy;
	private float _lastIncomeTime;
	private List<EnemyBase> _enemies = new List<EnemyBase>();
	private List<BaseTowerController> _towers = new List<BaseTowerController>();
	private LevelEnvironment _environment = new LevelEnvironment();

	/// <summary>
	/// True while a tower has been hit in the last five seconds.
	/// </summary>
	public bool _isTakingDamage;

	/// <summary>
	/// The level's manager. It is kept when the level is left, so the scripts torn down with the level still
	/// reach it (it compares equal to null once destroyed); the next level's Awake replaces it.
	/// </summary>
	public static LevelManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// The joules the player has to spend in this level.
	/// </summary>
	public int Economy
	{
		get { return _economy; }
	}

	public Level CurrentLevel { get; set; }
	public LevelEnvironment Environment { get { return _environment; } }
	public List<EnemyBase> Enemies { get { return _enemies; } }
	public List<BaseTowerController> Towers { get { return _towers; } }
	public List<string> TowersAwardedOnComplete { get; set; }
	public int TowersDestroyed { get; set; }
	public int Kills { get; set; }
	public float LevelStartTime { get; private set; }
	public float LevelEndTime { get; private set; }
	public bool LevelStarted { get; private set; }
	public bool GameOver { get; private set; }
	public bool GameWon { get; private set; }
	public bool AfterActionMenuLoaded { get; set; }
	public string MusicName { get { return _musicName; } }

	/// <summary>
	/// Where the joule coins fly to.
	/// </summary>
	public GameObject JoulesMoveTo { get { return _joulesMoveTo; } }

	/// <summary>
	/// Whether the level's pre- and post-dialogs may run.
	/// </summary>
	public bool DialogEnabled
	{
		get { return _dialogEnabled; }
		set
		{
			_dialogEnabled = value;
			if (CurrentLevel != null)
			{
				CurrentLevel.DialogEnabled = value;
			}
		}
	}

	void Awake()
	{
		_instance = this;
		_economy = _startingEconomy;
	}

	void Start()
	{
		// The lanes and the objects placed on them belong to a live level from here on.
		_environment.Started = true;
	}

	void Update()
	{
		// Income is paid while a match runs, at the rate raised by IncreaseIncomeRate.
		if (!FortressGameManager.Instance.IsStarted || FortressGameManager.Instance.IsGameEnded)
		{
			_lastIncomeTime = Time.time;
			return;
		}
		if (Time.time >= _lastIncomeTime + _incomeInterval)
		{
			_lastIncomeTime = Time.time;
			if (_incomeRate > 0)
			{
				IncreaseEconomy(_incomeRate);
			}
		}
	}

	/// <summary>
	/// Starts CurrentLevel once the game is ready: clears the level's counters, times the level
	/// from here and begins its waves.
	/// </summary>
	public IEnumerator StartLevel()
	{
		while (CurrentLevel == null || !FortressGameManager.Instance.IsReady)
		{
			yield return null;
		}

		GameOver = false;
		GameWon = false;
		Kills = 0;
		TowersDestroyed = 0;
		CurrentLevel.DialogEnabled = _dialogEnabled;
		CurrentLevel.PostLevelEvent += OnPostLevel;
		LevelStartTime = Time.time;
		CurrentLevel.Begin();
		LevelStarted = true;
	}

	/// <summary>
	/// The waves are over (or the boss is down): the level is won once no enemy is left alive.
	/// </summary>
	private void OnPostLevel()
	{
		if (!GameOver && !GameWon)
		{
			StartCoroutine(WinWhenCleared());
		}
	}

	private IEnumerator WinWhenCleared()
	{
		while (HasLiveEnemies() && !GameOver)
		{
			yield return null;
		}
		if (GameOver || GameWon)
		{
			yield break;
		}

		GameWon = true;
		FortressGameManager.Instance.IsGameEnded = true;
		LevelEndTime = Time.time;
		CurrentLevel.End();
	}

	private bool HasLiveEnemies()
	{
		_enemies.RemoveAll(enemy => enemy == null);
		foreach (EnemyBase enemy in _enemies)
		{
			if (!enemy.IsDead)
			{
				return true;
			}
		}
		return false;
	}

	#region Economy

	public void IncreaseEconomy(int amount)
	{
		_economy += amount;
	}

	/// <summary>
	/// Takes joules away; the economy never goes below zero.
	/// </summary>
	public void DecreaseEconomy(int amount)
	{
		_economy -= amount;
		if (_economy < 0)
		{
			_economy = 0;
		}
	}

	/// <summary>
	/// Raises the joules paid every income interval.
	/// </summary>
	public void IncreaseIncomeRate(int amount)
	{
		_incomeRate += amount;
	}

	/// <summary>
	/// Lights the joule box up as a coin lands in it.
	/// </summary>
	public void JouleBoxGlow()
	{
		if (_jouleBoxGlow != null)
		{
			_jouleBoxGlow.Play();
		}
	}

	#endregion

	#region Enemies, towers and environment

	public void AddEnemy(EnemyBase enemy)
	{
		if (!_enemies.Contains(enemy))
		{
			_enemies.Add(enemy);
		}
	}

	public void RemoveEnemy(EnemyBase enemy)
	{
		_enemies.Remove(enemy);
	}

	public void AddTower(BaseTowerController tower)
	{
		if (!_towers.Contains(tower))
		{
			_towers.Add(tower);
		}
	}

	public void RemoveTower(BaseTowerController tower)
	{
		_towers.Remove(tower);
	}

	/// <summary>
	/// Kills every enemy still alive (a defeated boss takes its army with it); no joules are paid.
	/// </summary>
	public void KillAllEnemies()
	{
		foreach (EnemyBase enemy in _enemies.ToArray())
		{
			if (enemy != null && !enemy.IsDead)
			{
				enemy.Die();
			}
		}
	}

	/// <summary>
	/// Takes every enemy out of the level at once, without death animations.
	/// </summary>
	public void RemoveAllEnemies()
	{
		if (EnemySpawner.Instance != null)
		{
			EnemySpawner.Instance.StopSpawning();
		}
		foreach (EnemyBase enemy in _enemies.ToArray())
		{
			if (enemy != null)
			{
				DestroyLevelObject(enemy.gameObject);
			}
		}
		_enemies.Clear();
	}

	/// <summary>
	/// Takes every tower out of the level without explosions or refunds.
	/// </summary>
	public void RemoveAllTowers()
	{
		foreach (BaseTowerController tower in _towers.ToArray())
		{
			if (tower != null)
			{
				tower.ShouldDieOnDisable = false;
				DestroyLevelObject(tower.gameObject);
			}
		}
		_towers.Clear();
	}

	public void RemoveAllEnvironmentObjects()
	{
		_environment.RemoveAll();
	}

	/// <summary>
	/// Objects made through Photon are removed through Photon, the rest locally.
	/// </summary>
	private static void DestroyLevelObject(GameObject levelObject)
	{
		if (levelObject == null)
		{
			return;
		}
		if (PhotonNetwork.networkingPeer.instantiatedObjects.ContainsValue(levelObject))
		{
			PhotonNetwork.Destroy(levelObject);
		}
		else
		{
			Destroy(levelObject);
		}
	}

	#endregion

	#region End of the game

	/// <summary>
	/// An enemy (or the boss) walked off the end of the local player's lane.
	/// </summary>
	public void OnEnterEndzone()
	{
		StartCoroutine(OnEnterEndzone(FortressGameManager.Instance.MyNumber));
	}

	/// <summary>
	/// Player playerNumber's end zone was entered: that player has lost. The campaign opens the
	/// game-over menu; a versus match settles rank, wins and losses and opens the after-action menu.
	/// </summary>
	public IEnumerator OnEnterEndzone(int playerNumber)
	{
		if (GameOver || GameWon)
		{
			yield break;
		}

		FortressGameManager.Instance.IsGameEnded = true;
		LevelEndTime = Time.time;

		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer || FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			EndMultiplayerMatch(playerNumber != FortressGameManager.Instance.MyNumber);
			yield break;
		}

		GameOver = true;
		if (EnemySpawner.Instance != null)
		{
			EnemySpawner.Instance.StopSpawning();
		}
		// One frame lets the enemy that got through finish its own frame before time stops.
		yield return null;

		GameObject gameOverMenu = Instantiate(Resources.Load("GameOverMenu")) as GameObject;
		if (GameHUDMenuController.Instance != null)
		{
			gameOverMenu.transform.parent = GameHUDMenuController.Instance.transform.parent;
		}
		gameOverMenu.transform.localPosition = new Vector3(0, 0, -15);
	}

	private void EndMultiplayerMatch(bool won)
	{
		GameWon = won;
		GameOver = !won;
		FortressGameManager.Instance.MultiplayerEndTime = Time.realtimeSinceStartup;
		if (MultiplayerSpawner.Instance != null)
		{
			MultiplayerSpawner.Instance.StopSpawning();
		}

		// The computer has no rank (and a match against it no RPC manager to tell one).
		if (FortressGameManager.Instance.MyRankStatus == FortressGameManager.RankStatus.None && !FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			FortressGameManager.Instance.MyRankStatus = MultiplayerLoader.CalculateRankStatus();
		}
		int deltaRank = 0;
		if (FortressGameManager.Instance.IsRankedMatch && FortressGameManager.Instance.MyRankStatus != FortressGameManager.RankStatus.None)
		{
			deltaRank = won ? DataManager.Instance.WinDeltaRank(FortressGameManager.Instance.MyRankStatus) :
				DataManager.Instance.LoseDeltaRank(FortressGameManager.Instance.MyRankStatus);
		}
		DataManager.Instance.PlayerRank += deltaRank;

		if (won)
		{
			DataManager.Instance.WinStreak++;
			DataManager.Instance.Wins++;
			int heroWins = DataManager.Instance.GetHeroWins(FortressGameManager.Instance.SelectedHeroType) + 1;
			DataManager.Instance.SetHeroWins(FortressGameManager.Instance.SelectedHeroType, heroWins);
			CheckMultiplayerWinAchievements();
		}
		else
		{
			DataManager.Instance.WinStreak = 0;
			DataManager.Instance.Losses++;
		}

		if (!FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			// The opponent's after-action menu waits for these.
			string gamerTag = FortressGameManager.Instance.UserManager.CurrentUser != null ? FortressGameManager.Instance.UserManager.CurrentUser.GamerTag : DataManager.Instance.UserSelectedName;
			string avatarName = DataManager.Instance.CurrentAvatar.Length > 0 ? DataManager.Instance.CurrentAvatar : "DefaultAvatar";
			RPCManager.Instance.SendPlayerStats(gamerTag, DataManager.Instance.PlayerRank, deltaRank, (int)FortressGameManager.Instance.SelectedHeroType,
				avatarName, DataManager.Instance.Wins, DataManager.Instance.Losses);
		}

		GameObject menu = Instantiate(Resources.Load("MultiplayerAfterActionMenu")) as GameObject;
		menu.transform.parent = MultiplayerCamera.Instance.transform.FindChild("Anchor");
		menu.transform.localPosition = new Vector3(0f, 0f, -3f);
		AfterActionMenuController afterAction = menu.GetComponent<AfterActionMenuController>();
		afterAction.TutorialAIMatch = FortressGameManager.Instance.IsMultiplayerAIMatch;
		afterAction.MyDeltaRank = deltaRank;
		if (won)
		{
			afterAction.ShowVictory();
		}
		else
		{
			afterAction.ShowLoss();
		}
		afterAction.MultiplayerMenuCanDoLevelCount = true;
	}

	/// <summary>
	/// The local client lost its connection mid-match: the match is over for it (the disconnect
	/// watcher settles the rank).
	/// </summary>
	public void RegisterDisconnect()
	{
		if (!GameOver && !GameWon)
		{
			GameOver = true;
			LevelEndTime = Time.time;
			FortressGameManager.Instance.IsGameEnded = true;
		}
	}

	/// <summary>
	/// The check of the versus-win achievements after a win. Which achievement labels are the
	/// versus ones, and at what counts, is not in the game's files, so none is awarded here.
	/// </summary>
	public static void CheckMultiplayerWinAchievements()
	{
	}

	#endregion
}

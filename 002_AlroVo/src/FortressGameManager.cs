using System.Collections.Generic;
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Managers;

/// <summary>
/// The game's manager, kept across scenes on the "GameManager" object of the first scene: the kind
/// of match being played and its flags, the towers, bosses and lanes of the running level, the
/// player's choices for a versus match, and the game network managers. Start loads the saved data.
/// </summary>
public class FortressGameManager : MonoBehaviour
{
	/// <summary>
	/// How the local player's rank compares with the opponent's; picks the rank change of a win or
	/// a loss. None until a versus match has worked it out.
	/// </summary>
	public enum RankStatus
	{
		None = 0,
		Equal,
		SlightlyFavored,
		Favored,
		SlightlyUnfavored,
		Unfavored
	}

	/// <summary>
	/// A hero with the weapon the player takes into a match.
	/// </summary>
	public enum HeroEnum
	{
		OliverRifle = 0,
		OliverKatana,
		GrahamGenerate,
		GrahamAttack,
		AstoriaRifle,
		AstoriaTrap,
		RiggsMiniGun,
		RiggsLaser,
		TillmanMortar,
		TillmanPhatMan
	}

	private const int LanesPerPlayer = 5;

	private static FortressGameManager _instance;

	[SerializeField]
	private bool _unlockTowersDebug;
	[SerializeField]
	private bool _unlockEnemiesDebug;
	[SerializeField]
	private bool _unlockHeroesDebug;
	[SerializeField]
	private bool _unlockWorldMapDebug;
	[SerializeField]
	private bool _unlockLevelCompletion;
	[SerializeField]
	private bool _forceSkyVuNetworkProduction;
	[SerializeField]
	private bool _allowSameGamertagInMatchmaking;
	[SerializeField]
	private string _chartBoostAppId = string.Empty;
	[SerializeField]
	private string _chartBoostSignature = string.Empty;

	/// <summary>
	/// Where each player's hero stands in a match, player 1's (the left side) first: behind the
	/// fortresses, as the computer's hero stands.
	/// </summary>
	[SerializeField]
	private Vector3[] _heroPositions = { new Vector3(-800f, 320f, 0.95f), new Vector3(960f, 320f, 0.95f) };

	private UserManager _userManager;
	private AchievementManager _achievementManager;
	private SettingsManager _settingsManager;

	private Dictionary<string, BaseTowerController> _currentTowers = new Dictionary<string, BaseTowerController>();
	private Dictionary<string, BossBase> _currentBosses = new Dictionary<string, BossBase>();

	public static FortressGameManager Instance
	{
		get { return _instance; }
	}

	#region Debug flags
	public bool UnlockTowersDebug { get { return _unlockTowersDebug; } }
	public bool UnlockEnemiesDebug { get { return _unlockEnemiesDebug; } }
	public bool UnlockHeroesDebug { get { return _unlockHeroesDebug; } }
	public bool UnlockWorldMapDebug { get { return _unlockWorldMapDebug; } }
	public bool UnlockLevelCompletion { get { return _unlockLevelCompletion; } }
	public bool ForceSkyVuNetworkProduction { get { return _forceSkyVuNetworkProduction; } }
	public bool AllowSameGamertagInMatchmaking { get { return _allowSameGamertagInMatchmaking; } }
	#endregion

	#region Match
	public GameType CurrentGameType { get; set; }
	public GameMode CurrentGameMode { get; set; }
	public GameState GameState { get; set; }

	/// <summary>
	/// 1 for the player who made the room (and in single player), 2 for the one who joined it.
	/// </summary>
	public int MyNumber { get; set; }

	public bool IsMultiplayerAIMatch { get; set; }
	public bool IsRankedMatch { get; set; }
	public RankStatus MyRankStatus { get; set; }

	/// <summary>
	/// The level is built and the pre-game menus are done.
	/// </summary>
	public bool IsReady { get; set; }

	/// <summary>
	/// Play has begun (in a versus match: on both sides).
	/// </summary>
	public bool IsStarted { get; set; }
	public bool IsGameEnded { get; set; }
	public bool IsPaused { get; set; }
	public bool EnemyFreezeConsumableIsActive { get; set; }

	public float MultiplayerStartTime { get; set; }
	public float MultiplayerEndTime { get; set; }

	/// <summary>
	/// The joules of the prototype shop screen.
	/// </summary>
	public int Joules { get; set; }
	#endregion

	#region The player's choices and invites
	public HeroEnum SelectedHero { get; set; }
	public HeroType SelectedHeroType { get; set; }
	public string[] MultiplayerTowers { get; set; }
	public string[] MultiplayerEnemies { get; set; }
	public List<string> VersusEnemies { get; set; }

	/// <summary>
	/// This player made a room for a friend it invited (InvitedGamerTag).
	/// </summary>
	public bool IsInviteMatch { get; set; }
	public string InvitedGamerTag { get; set; }

	/// <summary>
	/// This player was invited by a friend (InviterGamerTag) and joins the friend's room.
	/// </summary>
	public bool IsInvitedToMatch { get; set; }
	public string InviterGamerTag { get; set; }
	#endregion

	#region The running level
	/// <summary>
	/// The towers of the level by object name; each tower adds itself and removes itself.
	/// </summary>
	public Dictionary<string, BaseTowerController> CurrentTowers
	{
		get { return _currentTowers; }
	}

	public Dictionary<string, BossBase> CurrentBosses
	{
		get { return _currentBosses; }
	}

	/// <summary>
	/// Each player's lanes by number (lane 1 at index 0), filled in by the lanes themselves.
	/// </summary>
	public Lane[] Player1Lanes { get; private set; }
	public Lane[] Player2Lanes { get; private set; }
	#endregion

	#region Game network
	public UserManager UserManager { get { return _userManager; } }
	public AchievementManager AchievementManager { get { return _achievementManager; } }
	public SettingsManager SettingsManager { get { return _settingsManager; } }

	/// <summary>
	/// The device's id, sent with the user to the game network.
	/// </summary>
	public string DeviceSerial
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	/// <summary>
	/// The player is logged in to the game network, so its data can be saved there.
	/// </summary>
	public bool IsConnected
	{
		get { return LoginManager.Instance != null && LoginManager.Instance.IsLoggedIn; }
	}
	#endregion

	#region Unity messages
	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		MyNumber = 1;
		Player1Lanes = new Lane[LanesPerPlayer];
		Player2Lanes = new Lane[LanesPerPlayer];
		MultiplayerTowers = new string[0];
		MultiplayerEnemies = new string[0];
		VersusEnemies = new List<string>();

		_userManager = new UserManager(SkyVuNetworkProxy.Instance);
		_achievementManager = new AchievementManager(SkyVuNetworkProxy.Instance);
		_settingsManager = new SettingsManager(SkyVuNetworkProxy.Instance);
	}

	private void Start()
	{
		ChartBoostAccess.Init(_chartBoostAppId, _chartBoostSignature);

		// Every manager of the first scene has run Awake by now, GameOptions included, so the saved
		// options reach it as the data loads.
		DataManager.Instance.LoadDataFromFile();
	}
	#endregion

	#region Lookups
	public BaseTowerController GetTowerComponent(string towerName)
	{
		BaseTowerController tower;
		if (towerName != null && _currentTowers.TryGetValue(towerName, out tower) && tower != null)
		{
			return tower;
		}
		return null;
	}

	public BossBase GetBossComponent(string bossName)
	{
		BossBase boss;
		if (bossName != null && _currentBosses.TryGetValue(bossName, out boss) && boss != null)
		{
			return boss;
		}
		return null;
	}

	/// <summary>
	/// The enemy whose object has this name, or null when no live enemy has it.
	/// </summary>
	public EnemyBase GetEnemyComponent(string enemyName)
	{
		if (string.IsNullOrEmpty(enemyName))
		{
			return null;
		}
		GameObject enemyObject = GameObject.Find(enemyName);
		return enemyObject != null ? enemyObject.GetComponent<EnemyBase>() : null;
	}
	#endregion

	/// <summary>
	/// Makes this player's selected hero on its own side of a match: through the RPC manager in a
	/// versus match (both players see it), here alone in a match against the computer. The hero
	/// value names the hero (its prefab) and then its weapon; each hero's first weapon is its
	/// primary one.
	/// </summary>
	public void SpawnSelectedHero()
	{
		string heroName = SelectedHero.ToString();
		int weaponStart = 1;
		while (!char.IsUpper(heroName[weaponStart]))
		{
			weaponStart++;
		}
		heroName = heroName.Substring(0, weaponStart);
		bool primary = (int)SelectedHero % 2 == 0;
		Vector3 position = _heroPositions[MyNumber - 1];
		Vector3 rotation = MyNumber == 2 ? new Vector3(0f, 180f, 0f) : Vector3.zero;
		if (RPCManager.Instance != null)
		{
			RPCManager.Instance.SpawnHero(heroName, position, rotation, MyNumber, primary);
			return;
		}
		GameObject heroObject = Instantiate(Resources.Load(heroName), position, Quaternion.Euler(rotation)) as GameObject;
		HeroBase hero = heroObject.GetComponent<HeroBase>();
		hero.HeroNumber = MyNumber;
		hero.Primary = primary;
		MultiplayerHeroManager.LocalHero = hero;
	}

	/// <summary>
	/// Shows the interstitial cached for this location, or caches one to show next time.
	/// </summary>
	public void CacheAndShowInterstitial(string location)
	{
		if (ChartBoostAccess.HasInterstitial(location))
		{
			ChartBoostAccess.ShowInterstitial(location);
		}
		else
		{
			ChartBoostAccess.CacheInterstitial(location);
		}
	}

	/// <summary>
	/// Forgets the match that was played: its flags, towers, bosses and lanes.
	/// </summary>
	public void Reset()
	{
		CurrentGameType = GameType.None;
		CurrentGameMode = GameMode.None;
		MyNumber = 1;
		IsMultiplayerAIMatch = false;
		IsRankedMatch = false;
		MyRankStatus = RankStatus.None;
		IsReady = false;
		IsStarted = false;
		IsGameEnded = false;
		IsPaused = false;
		EnemyFreezeConsumableIsActive = false;
		_currentTowers.Clear();
		_currentBosses.Clear();
		Player1Lanes = new Lane[LanesPerPlayer];
		Player2Lanes = new Lane[LanesPerPlayer];
	}
}

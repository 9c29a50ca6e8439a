/*
 * Drives enemy spawning in a multiplayer match. Awake loads tuning values and the enemy list from
 * level JSON and builds weight and threat tables indexed like _enemies. Start registers a
 * MultiplayerSpawnArea over the local player's spawn points as strategy 0 on SpawnManager. On the
 * master client it then runs Waves (alternating burst and calm periods), UpdateRates (raises
 * calm-period limits) and ThreatDecay (drains area threat). NextEnemy makes a weighted random pick
 * among enemies that fit the threat budget, and Spawn() sends that pick over RPC, or spawns it
 * locally against the AI, and adds its threat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SkyVu;
using SkyVu.Common;
using SkyVu.UI;

using SkyVuEngine.Core.Spawner;

public class MultiplayerSpawner : MonoBehaviour 
{
	/* PRIVATE MEMBER VARIABLES **********/
	private static MultiplayerSpawner _instance;
	
	private bool _spawning;
	
	private string _nextEnemy;
	private int _nextEnemyPosition;
	
	private float _totalWeight;
	/// <summary>
	/// _weights and _threats share their index with _enemies and _enemyStrings, so one index names
	/// one enemy in all four lists.
	/// </summary>
	private List<float> _weights;
	private List<int> _threats;
	
	private bool _spawnersAreReady;
	
	private bool _isSpawning = false;
	/// <summary>
	/// Chooses the threat cap used by Spawn() and NextEnemy: Area.MaxThreat during a wave,
	/// _currentMaxThreat between waves.
	/// </summary>
	private bool _inWave = false;
	private int _currentMaxThreat;
	private float _currentSpawnRate;
	
	/* INSPECTOR VARIABLES */
	[SerializeField] private GameObject[] _player1SpawnPoints;
	[SerializeField] private GameObject[] _player2SpawnPoints;

	[SerializeField] private List<GameObject> _enemies;
	[SerializeField] private List<string> _enemyStrings;
	/// <summary>
	/// ReadJsonSpawnInfo overwrites every tuning value from here to _maximumWaveDuration in Awake.
	/// _timeToFirstWave and the spawn point arrays keep their Inspector values. _enemies and
	/// _enemyStrings keep theirs only when the JSON enemy list is empty.
	/// </summary>
	[SerializeField] private int _baseThreat;
	[SerializeField] private int _threatIncrement;
	[SerializeField] private int _maximumThreat;
	[SerializeField] private int _threatDecayAmount;
	[SerializeField] private float _threatDecayInterval;
	[SerializeField] private float _baseSpawnRate;
	[SerializeField] private float _spawnRateIncrement;
	[SerializeField] private float _minimumSpawnRate;
	
	[SerializeField] private float _waveThreat;
	[SerializeField] private int _waveThreatIncrement;
	[SerializeField] private int _maximumWaveThreat;

	[SerializeField] private float _waveSpawnRate;
	[SerializeField] private float _waveSpawnRateIncrement;
	[SerializeField] private float _minimumWaveSpawnRate;

	[SerializeField] private float _updateFrequency;
	[SerializeField] private float _waveFrequency;
	[SerializeField] private float _waveFrequencyIncrement;
	[SerializeField] private float _minimumWaveFrequency;
	[SerializeField] private float _waveDuration;
	[SerializeField] private float _waveDurationIncrement;
	[SerializeField] private float _maximumWaveDuration;
	[SerializeField] private float _timeToFirstWave;
	
	/* ACCESSORS ***************/
	public static MultiplayerSpawner Instance { get { return _instance; } }
	public MultiplayerSpawnArea Area { get; private set; }
	
	public bool LanesLoaded { get; set; }
	
	public bool SpawnersReady { get { return _spawnersAreReady; } }
	
	public bool InMultiplayerTutorial { get; set; }
	
	private void Awake()
	{
		_instance = this;
		_weights = new List<float>();
		_threats = new List<int>();
		InMultiplayerTutorial = false;
		
		ReadJsonSpawnInfo();
		SetEnemies();
	}
	
	private void Start() 
	{
		List<ISpawnPoint> spawners;
		
		if (FortressGameManager.Instance.MyNumber == 1)
		{
			spawners = ExtractSpawners(_player1SpawnPoints);
		}
		else
		{
			spawners = ExtractSpawners(_player2SpawnPoints);
		}
		
		// Strategy slot 0 is cleared first so this area replaces whatever strategy held that slot.
		SpawnManager.Instance.RemoveSpawningStrategy(0);
		Area = SpawnManager.Instance.AddSpawningStrategy(0, new MultiplayerSpawnArea(spawners)) as MultiplayerSpawnArea;
		
		Area.MaxThreat = _maximumThreat;
		Area.SpawnRate = _baseSpawnRate;
		
		// Start logic for single player and match making AI
		if (FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			// Against the AI both sides' spawn points are started, so enemies can appear in both
			// lanes. Area still covers only the local side.
			spawners = ExtractSpawners(_player1SpawnPoints);
			StartCoroutine(BeginSpawners(spawners));
			
			spawners = ExtractSpawners(_player2SpawnPoints);
			StartCoroutine(BeginSpawners(spawners));
		}
		else
		{
			StartCoroutine(BeginSpawners(spawners));
		}

		if (PhotonNetwork.isMasterClient)
		{
			_isSpawning = true;
			// Starting these by name lets StopCoroutine stop them by the same string.
			StartCoroutine("Waves");
			StartCoroutine("UpdateRates");
			StartCoroutine("ThreatDecay");
			SpawnManager.Instance.SetSpawningStrategyIsSpawning(0, true);
		}
	}
	
	
	
	private void ReadJsonSpawnInfo()
	{	
		// The JSON parser returns numbers as double, so each value is unboxed as double and then
		// narrowed. An int cast truncates, so 2.9 becomes 2.
		Hashtable data = ReadFromJson.GetLevelData("Multiplayer", "Multiplayer", "Level 1");
		
		_baseSpawnRate = 		(float)(double)data["baseSpawnRate"];
		_baseThreat = 			(int)(double)data["baseThreat"];;
		_threatIncrement = 		(int)(double)data["threatIncrement"];;
		_maximumThreat = 		(int)(double)data["maximumThreat"];;
		_threatDecayAmount = 	(int)(double)data["threatDecayAmount"];
		_threatDecayInterval = 	(float)(double)data["threatDecayInterval"];
		
		_baseSpawnRate = 		(float)(double)data["baseSpawnRate"];;
		_spawnRateIncrement = 	(float)(double)data["spawnRateIncrement"];;
		_minimumSpawnRate = 	(float)(double)data["minimumSpawnRate"];;
		
		_waveThreat = 		 	 	(int)(double)data["waveThreat"];;
		_waveThreatIncrement = 		(int)(double)data["waveThreatIncrement"];;
		_maximumWaveThreat = 		(int)(double)data["maximumWaveThreat"];
		
		_waveSpawnRate = 			(float)(double)data["waveSpawnRate"];;
		_waveSpawnRateIncrement = 	(float)(double)data["waveSpawnRateIncrement"];;
		_minimumWaveSpawnRate = 	(float)(double)data["minimumWaveSpawnRate"];;
		
		_updateFrequency = 	  		(float)(double)data["updateFrequency"];
		_waveFrequency = 	  		(float)(double)data["waveFrequency"];
		_waveFrequencyIncrement = 	(float)(double)data["waveFrequencyIncrement"];
		_minimumWaveFrequency = 	(float)(double)data["minimumWaveFrequency"];
		_waveDuration = 			(float)(double)data["waveDuration"];
		_waveDurationIncrement = 	(float)(double)data["waveDurationIncrement"];
		_maximumWaveDuration = 		(float)(double)data["maximumWaveDuration"];
		
		// Get enemies
		ArrayList enemyList = data["enemies"] as ArrayList;
		
		if (enemyList != null && enemyList.Count > 0)
		{
			_enemies = new List<GameObject>();
			_enemyStrings = new List<string>();
			
			// Each entry is cast to string, and the same name serves as the Resources path for the
			// prefab and as the RPC key used later.
			foreach (string list in enemyList)
			{
				string enemyName = list;
				
				_enemyStrings.Add(enemyName);
				_enemies.Add(Resources.Load(enemyName) as GameObject);
			}
		}
		
		// Seeds the calm-period limits that UpdateRates grows.
		_currentMaxThreat = _baseThreat;
		_currentSpawnRate = _baseSpawnRate;
	}
	
	private void SetEnemies()
	{
		for (int i = 0; i < _enemies.Count; ++i)
		{
			// Each enemy prefab needs a SpawnData component, since its weight and threat are read
			// from it.
			SpawnData data = _enemies[i].GetComponent<SpawnData>();
			
			_totalWeight += data.SpawnWeight;
			_weights.Add(data.SpawnWeight);
			_threats.Add(data.Threat);
		}
	}
	
	private List<ISpawnPoint> ExtractSpawners(GameObject[] spawnPoints)
	{
		List<ISpawnPoint> spawners = new List<ISpawnPoint>();
		
		for (int i = 0; i < spawnPoints.Length; ++i)
		{
			spawners.Add(spawnPoints[i].GetComponent<SpawnPoint>() as ISpawnPoint);
		}
		
		return spawners;
	}
	
	private IEnumerator BeginSpawners(List<ISpawnPoint> spawnPoints)
	{
		while (!LanesLoaded)
		{
			yield return null;
		}
		
		for (int i = 0; i < spawnPoints.Count; ++i)
		{
			(spawnPoints[i] as SpawnPoint).Begin(_enemyStrings);
		}
		
		// Set when one list has been started. In AI matches both coroutines wait on the same
		// LanesLoaded flag.
		_spawnersAreReady = true;
	}
	
	public void StopSpawning()
	{
		_isSpawning = false;
		SpawnManager.Instance.SetSpawningStrategyIsSpawning(0, false);
	}
	
	/// <summary>
	/// Picks a random spawn point on one side and queues the enemy there. Outside AI matches it is
	/// always the local side. Against the AI, a player spawn uses ownerOfSpawner, which defaults to
	/// 2. An AI spawn puts one copy at a player-1 point and one at a player-2 point. Income rises
	/// only for player spawns.
	/// </summary>
	public void Spawn(GameObject enemyToSpawn, bool didPlayerSpawn = true, int ownerOfSpawner = 2)
	{
		SpawnPoint spawner;
		
		if (!FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			if (FortressGameManager.Instance.MyNumber == 1)
			{
				spawner = _player1SpawnPoints[Random.Range(0, _player1SpawnPoints.Length)].GetComponent<SpawnPoint>();
			}
			else
			{
				spawner = _player2SpawnPoints[Random.Range(0, _player2SpawnPoints.Length)].GetComponent<SpawnPoint>();
			}
		}
		else
		{
			if (didPlayerSpawn)
			{
				if (ownerOfSpawner == 1)
				{
					spawner = _player1SpawnPoints[Random.Range(0, _player1SpawnPoints.Length)].GetComponent<SpawnPoint>();
				}
				else
				{
					spawner = _player2SpawnPoints[Random.Range(0, _player2SpawnPoints.Length)].GetComponent<SpawnPoint>();
				}
			}
			else
			{
				spawner = _player1SpawnPoints[Random.Range(0, _player1SpawnPoints.Length)].GetComponent<SpawnPoint>();
				
				spawner.Queue(enemyToSpawn);
				spawner.Spawn();
				
				spawner = _player2SpawnPoints[Random.Range(0, _player2SpawnPoints.Length)].GetComponent<SpawnPoint>();
			}
		}
		
		spawner.Queue(enemyToSpawn);
		spawner.Spawn();
		
		if (didPlayerSpawn)
		{
			LevelManager.Instance.IncreaseIncomeRate(enemyToSpawn.GetComponent<SpawnData>().IncomeEarned);
		}
	}

	public IEnumerator SpawnContinuously()
	{
		while (!LanesLoaded)
		{
			yield return new WaitForEndOfFrame();
		}
		
		NextEnemy();
		yield return null;
		
		// _spawning is set inside the loop, so a second call that arrives after the first loop has
		// started exits after one NextEnemy instead of starting another one-per-second stream.
		if (!_spawning)
		{
			while (true)
			{
				_spawning = true;
				RPCManager.Instance.MultiplayerSpawn(_nextEnemy);
				NextEnemy();
				
				yield return new WaitForSeconds(1f);
			}
		}
	}
	
	public IEnumerator Waves()
	{
		yield return new WaitForSeconds(_timeToFirstWave);

		// Logic for Turnbased Match AI
		if (!FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			int i = 0;
			
			while (!RPCManager.Instance.GameOver)
			{	
				_inWave = true;
				// The calm spawn rate is saved before the wave settings replace it and is put back
				// when the wave ends.
				float saveSpawnRate = Area.SpawnRate;
				
				SetWaveSpawnRate(i);
				
				yield return new WaitForSeconds(_waveDuration);
				
				_inWave = false;
				Area.SpawnRate = saveSpawnRate;
				// After a wave, Area.MaxThreat returns to _maximumThreat. Calm-period checks read
				// _currentMaxThreat instead, so this value matters again at the next wave.
				Area.MaxThreat = _maximumThreat;
				
				SetWaveDuration();
				
				yield return new WaitForSeconds(_waveFrequency);
				++i;
			}
		}
		// Logic for Quick Match AI or Tutorial
		else
		{
			if (TutorialManager.Instance.Tutorial == Tutorial.QuickMatch)
			{
				// In the Quick Match tutorial, waves wait until the tutorial flag clears and then
				// 60 more seconds.
				while (InMultiplayerTutorial)
				{
					yield return null;
				}
				yield return new WaitForSeconds(60f);
			}
			int i = 0;
			
			while (_isSpawning)
			{
				_inWave = true;
				float saveSpawnRate = Area.SpawnRate;
				
				SetWaveSpawnRate(i);
				
				yield return new WaitForSeconds(_waveDuration);
				
				_inWave = false;
				Area.SpawnRate = saveSpawnRate;
				Area.MaxThreat = _maximumThreat;
				
				SetWaveDuration();
				
				yield return new WaitForSeconds(_waveFrequency);
				++i;
			}
		}
	}
	
	private IEnumerator ThreatDecay()
	{
		while (_isSpawning)
		{
			yield return new WaitForSeconds(_threatDecayInterval);
			
			if (Area.CurrentThreat > 0)
			{
				// Only positive threat is reduced, but one decay step can still take it below zero
				// if _threatDecayAmount exceeds the current threat.
				Area.DecreaseThreat(_threatDecayAmount);
			}
		}
	}
	
	private IEnumerator UpdateRates()
	{
		while (_isSpawning)
		{
			yield return new WaitForSeconds(_updateFrequency);
			
			// Calm-period growth pauses during waves, so wave settings are not overwritten
			// mid-wave.
			if (!_inWave)
			{
				_currentMaxThreat += _threatIncrement;
				
				// The growing threat between waves is capped at _maximumThreat.
				if (_maximumThreat < _currentMaxThreat)
				{
					_currentMaxThreat = _maximumThreat;
				}
				
				_currentSpawnRate += _spawnRateIncrement;
				
				// The spawn-rate bound is a floor, so a negative increment lowers the rate toward
				// the minimum. For example, base 3, increment -0.25 and minimum 1 reach 1 after 8
				// updates and stay there.
				if (_currentSpawnRate < _minimumSpawnRate)
				{
					_currentSpawnRate = _minimumSpawnRate;
				}
				
				Area.SpawnRate = _currentSpawnRate;
			}
		}
	}
	
	private void SetWaveSpawnRate(int i)
	{
		// Wave threat grows linearly with wave index i and is capped. For example, base 10,
		// increment 5 and cap 25 give 10, 15, 20, 25, 25.
		Area.MaxThreat = (int)(_waveThreat + (_waveThreatIncrement * i));
		
		if (Area.MaxThreat > _maximumWaveThreat)
		{
			Area.MaxThreat = _maximumWaveThreat;
		}
		
		Area.SpawnRate = _waveSpawnRate + (_waveSpawnRateIncrement * i);
		
		if (Area.SpawnRate < _minimumWaveSpawnRate)
		{
			Area.SpawnRate = _minimumWaveSpawnRate;
		}
	}
	
	private void SetWaveDuration()
	{
		// Gap length has a floor and wave length has a ceiling, so with these increments waves
		// come more often and last longer up to their limits.
		_waveFrequency += _waveFrequencyIncrement;
		
		if (_waveFrequency < _minimumWaveFrequency)
		{
			_waveFrequency = _minimumWaveFrequency;
		}
		
		_waveDuration += _waveDurationIncrement;
		
		if (_waveDuration > _maximumWaveDuration)
		{
			_waveDuration = _maximumWaveDuration;
		}
	}
	
	public void Spawn()
	{
		if (!InMultiplayerTutorial)
		{
			if (_nextEnemy != null)
			{
				// The pending enemy spawns only if its threat fits the current cap. For example,
				// current threat 8, enemy threat 3 and cap 10 make 11, so it is skipped.
				if (_threats[_nextEnemyPosition] + Area.CurrentThreat <= (_inWave ? Area.MaxThreat : _currentMaxThreat))
				{
					// NOTE: Enemy at _nextEnemy string
					if (!FortressGameManager.Instance.IsMultiplayerAIMatch)
					{
						RPCManager.Instance.MultiplayerSpawn(_nextEnemy);
					}
					else // Match is single player vs AI
					{
						Spawn(Resources.Load(_nextEnemy) as GameObject, false);
					}
					
					// A negative decrease adds the enemy's threat to the area total.
					Area.DecreaseThreat(-_threats[_nextEnemyPosition]);
				}	
			}
		}
		
		// A new enemy is rolled whether or not one spawned, so an enemy too costly for the budget
		// is replaced rather than retried.
		NextEnemy();
	}
	
	private void Update()
	{
		// Wait until game begins
		if (!FortressGameManager.Instance.IsStarted || 
			(InMultiplayerTutorial && TutorialManager.Instance.TutorialState != TutorialState.GameOver))
		{
			return;
		}
		
		float now = Time.time;
		
		SpawnManager.Instance.UpdateSpawningStrategy(now);
	}
	
	public void NextEnemy()
	{	
		float totalWeights = 0;
		float weightCount = 0;
		float currWeight = 0;
		
		List<int> possibleEnemies = new List<int>();
		
		// Get the available enemies based on our current max threat and weight
		for (int i = 0; i < _enemies.Count; ++i)
		{
			// Only enemies whose threat fits the remaining budget join the draw. If none fit, the
			// loop below does not run and the previous _nextEnemy stays.
			if (Area.CurrentThreat + _threats[i] <= (_inWave ? Area.MaxThreat : _currentMaxThreat))
			{
				totalWeights += _weights[i];
				possibleEnemies.Add(i);
			}
		}
		
		// Now get a random weight
		weightCount = Random.Range(0f, totalWeights);
		
		foreach (int possibleEnemy in possibleEnemies)
		{
			if (weightCount <= currWeight + _weights[possibleEnemy])
			{
				_nextEnemyPosition = possibleEnemy;
				_nextEnemy = _enemyStrings[possibleEnemy];
				return;
			}
			else
			{
				currWeight += _weights[possibleEnemy];
			}
		}
	}
}

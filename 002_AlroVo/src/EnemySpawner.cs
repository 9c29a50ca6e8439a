/*
 * Scene-wide spawner set up as a singleton in Awake. It gathers child SpawnPoint components into a
 * CampaignSpawnArea, registered as spawning strategy 0 with SpawnManager. Update advances that
 * strategy only after the wait passed to StartSpawning, and it turns on multi-spawning once
 * TimeTillMultiSpawn seconds have passed since the start time. MaxThreat and SpawnRate are read
 * and written through the area, so GetSpawnPoints must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Spawner;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
	private static EnemySpawner _instance;

	private SpawningArea _area;
	private float _waitTime = 0;
	private float _startTime = 0;
	private int _currentThreat = 0;

	public int MaxNumberToSpawn
	{
		get;
		set;
	}

	public bool InWave
	{
		get;
		set;
	}

	public bool CanSpawnMultiple
	{
		get;
		set;
	}

	public float ChanceToSpawnMultiple
	{
		get;
		set;
	}

	public float TimeTillMultiSpawn
	{
		get;
		set;
	}

	public static EnemySpawner Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// The setter clamps negative results to 0, so subtracting more threat than exists leaves zero.
	/// </summary>
	public int CurrentThreat
	{
		get
		{
			return _currentThreat;
		}
		set
		{
			_currentThreat = value;

			if(_currentThreat < 0)
			{
				_currentThreat = 0;
			}
		}
	}

	public int MaxThreat
	{
		get
		{
			return _area.MaxThreat;
		}
		set
		{
			_area.MaxThreat = value;
		}
	}

	public float SpawnRate
	{
		get
		{
			return _area.SpawnRate;
		}
		set
		{
			_area.SpawnRate = value;
		}
	}

	void Awake()
	{
		_instance = this;

		CanSpawnMultiple = false;
		InWave = false;
		// 10000 seconds keeps multi-spawning off in practice until a caller sets a smaller value.
		TimeTillMultiSpawn = 10000;

		GetSpawnPoints();
	}

	void Update()
	{
		float time = Time.time;

		if(!CanSpawnMultiple && time - _startTime > TimeTillMultiSpawn)
		{
			CanSpawnMultiple = true;
		}

		if(SpawnManager.Instance.GetSpawningStrategyIsSpawning(0) && time > _startTime + _waitTime)
		{
			SpawnManager.Instance.UpdateSpawningStrategy(time);
		}
	}

	public void StartSpawning(List<string> enemies, float waitTime)
	{
		StartCoroutine(WaitAndStartSpawning(enemies, waitTime));
	}

	/// <summary>
	/// Polls once per frame until the game manager reports ready. Only then does it enable the
	/// strategy, hand the enemy list to every point, and start the wait timer.
	/// </summary>
	private IEnumerator WaitAndStartSpawning(List<string> enemies, float waitTime)
	{
		while(!FortressGameManager.Instance.IsReady)
		{
			yield return null;
		}

		SpawnManager.Instance.SetSpawningStrategyIsSpawning(0, true);
		foreach(SpawnPoint spawnPoint in _area.SpawnPoints)
		{
			spawnPoint.Begin(enemies);
		}

		_waitTime = waitTime;
		_startTime = Time.time;
	}

	public void StopSpawning()
	{
		SpawnManager.Instance.SetSpawningStrategyIsSpawning(0, false);
	}
	
	public void IncreaseThreat(int amount)
	{
		// Passes the negated amount to the area's DecreaseThreat.
		_area.DecreaseThreat(-amount);
	}

	public void StopSpawningAndRemove()
	{
		SpawnManager.Instance.SetSpawningStrategyIsSpawning(0, false);
		SpawnManager.Instance.RemoveAllPlayers();
	}

	public void GetSpawnPoints()
	{
		SpawnManager.Instance.RemoveSpawningStrategy(0);

		List<ISpawnPoint> spawnpoints = new List<ISpawnPoint>();

		foreach(SpawnPoint p in gameObject.GetComponentsInChildren<SpawnPoint>())
		{
			spawnpoints.Add(p);
		}

		SpawnManager.Instance.RemoveSpawningStrategy(0);

		_area = SpawnManager.Instance.AddSpawningStrategy(0, new CampaignSpawnArea(spawnpoints)) as CampaignSpawnArea;
	}
	
	public void Spawn(GameObject enemyToSpawn)
	{
		SpawnPoint spawn = null;
		// Picks a random point, forces this enemy into its queue, spawns it at once, and charges
		// its cost to the level economy.
		spawn = _area.SpawnPoints[Random.Range(0, _area.SpawnPoints.Count)] as SpawnPoint;
		spawn.Queue(enemyToSpawn);
		spawn.Spawn();
		LevelManager.Instance.DecreaseEconomy(EnemyInfo.Instance.GetEnemyCost(FortressGameManager.Instance.GetEnemyComponent(enemyToSpawn.name).EnemyName));
	}

	public void Spawn(GameObject enemyToSpawn, int lane)
	{
		SpawnPoint spawn = null;
		// Name matching on a substring: if several point names contain the text, the last one in
		// the list wins. If none match, nothing spawns.
		foreach(SpawnPoint s in _area.SpawnPoints)
		{
			if(s.name.Contains("Point" + lane))
			{
				spawn = s;
			}
		}

		if(spawn != null)
		{
			spawn.Queue(enemyToSpawn);
			spawn.Spawn();
		}
	}
}

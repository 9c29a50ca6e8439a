/*
 * A single lane spawn point. Begin stores the enemy template names and resolves the lane; outside
 * multiplayer and AI matches, Begin also queues a first enemy. Spawn adds the queued enemy's
 * threat to EnemySpawner in single-player, then SpawnEnemy creates it through PhotonNetwork and
 * tracks it, and queues the next one. Queue(bool) chooses the next enemy by weighted random pick
 * among templates that fit the lane and the remaining threat budget. RemoveAllPlayers destroys
 * what this point has spawned.
 */
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Spawner;
using UnityEngine;

public class SpawnPoint : MonoBehaviour, ISpawnPoint
{
	[SerializeField] private Lane _lane;
	[SerializeField] private string _laneName;

	private GameObject _queuedEnemy;
	private List<GameObject> _enemiesSpawned;
	private List<string> _enemyTemplates;
	private GameObject _pinkHuggablePrefab;

	public int QueuedEnemyThreat { get { return 0; } }
	public int Id { get; set; }
	public int SpawningStrategyID { get; set; }

	public void Begin(List<string> enemies)
	{
		if(_pinkHuggablePrefab == null)
		{
			_pinkHuggablePrefab = Resources.Load("PinkHuggable") as GameObject;
		}

		AudioController.Instance.LoadSound("sfx_enemy_spawn");

		_enemiesSpawned = new List<GameObject>();
		// The list is stored by reference, so templates removed in Queue also vanish from the
		// caller's list and from every other point given that list.
		_enemyTemplates = enemies;
		_lane = LaneManager.Instance.GetLaneByName(_laneName);

		if(FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer && !FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			Queue();
		}
	}
	
	public void Spawn()
	{
        // Resolves the lane lazily in case Spawn runs before Begin has set it.
        if (!_lane)
        {
            _lane = LaneManager.Instance.GetLaneByName(_laneName);
        }
		if(FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer && !FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			// Requires a queued enemy with SpawnData; its threat is counted before the enemy
			// exists.
			EnemySpawner.Instance.CurrentThreat += _queuedEnemy.GetComponent<SpawnData>().Threat;
		}
		SpawnEnemy();
	}

	public void SpawnExtra()
	{
		StartCoroutine(SpawnMultiple());
	}

	private IEnumerator SpawnMultiple()
	{
		yield return new WaitForSeconds(Random.Range(0.5f, 1.0f));

		SpawnEnemy();
	}

	private void SpawnEnemy()
	{
		AudioController.Instance.PlayCachedSound("sfx_enemy_spawn", 0.10f);

		if(_enemyTemplates != null && _enemyTemplates.Count > 0)
		{
			if(_queuedEnemy != null)
			{
				float offset = 0;

				// BlueBeary enemies start 65 units to the left, or 65 to the right on a
				// non-Player1 lane in multiplayer mode.
				if(_queuedEnemy.tag == "BlueBeary")
				{
					if(FortressGameManager.Instance.CurrentGameMode == SkyVuEngine.Core.Enums.GameMode.Multiplayer)
					{
						if(_laneName.Contains("Player1"))
						{
							offset = -65;
						}
						else
						{
							offset = 65;
						}
					}
					else
					{
						offset = -65;
					}
				}

				float rotation = 0;
				if(_lane.Player2)
				{
					rotation = 180;
				}

				bool sync = false;
				// Outside AI matches the sync flag is true in non-multiplayer modes or when the
				// local player is number 2; in AI matches it is true for points named Player2.
				if(!FortressGameManager.Instance.IsMultiplayerAIMatch)
				{
					sync = FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer || FortressGameManager.Instance.MyNumber == 2;
				}
				else
				{
					sync = name.Contains ("Player2") ? true : false;
				}

				// Instantiation data: a unique name built from the prefab name, this point's spawn
				// count and the point name, then the lane end, lane name, sync flag, network time
				// and count.
				object[] data = { _queuedEnemy.name + _enemiesSpawned.Count + "(" + name + ")", _lane.End, _lane.name, sync, PhotonNetwork.time, _enemiesSpawned.Count};
				GameObject enemy = PhotonNetwork.Instantiate(_queuedEnemy.name, _lane.Beginning + new Vector3(offset, 0, 0), new Quaternion(0, rotation, 0, 0), 0, data) as GameObject;

				// The first enemy spawned while the tutorial waits for a spawn becomes its
				// huggable and moves the tutorial forward.
				if(TutorialManager.Instance.Huggable == null && TutorialManager.Instance.TutorialState == TutorialState.WaitForSpawn)
				{
					TutorialManager.Instance.Huggable = enemy;
					StartCoroutine(TutorialManager.Instance.NextTutorialState());
				}
				_enemiesSpawned.Add(enemy);

				if(FortressGameManager.Instance.IsMultiplayerAIMatch)
				{

					// In AI matches only enemies from the AI player's own lanes are added to its
					// list.
					if ( (AIPlayerController.Instance.MyNumber == 1 && _laneName.Contains("Player1")) || (AIPlayerController.Instance.MyNumber == 2 && _laneName.Contains("Player2")) )
					{
						AIPlayerController.Instance.Enemies.Add(enemy.GetComponent<EnemyBase>());
					}
				}
				

				// Spawning a BlueBeary queues the PinkHuggable prefab and calls Spawn again, so it
				// also adds threat in single-player. The recursion goes deeper only while the
				// spawned object is tagged BlueBeary.
				if(enemy.tag == "BlueBeary" && _pinkHuggablePrefab != null && _pinkHuggablePrefab != null)
				{
					_queuedEnemy = _pinkHuggablePrefab;
					Spawn();
				}
			}
			if(FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer && !FortressGameManager.Instance.IsMultiplayerAIMatch)
			{
				Queue();
			}
		}
		else
		{
			// Also reached if Begin was never called.
			throw new System.NullReferenceException("No enemies set for spawner.");
		}
	}

	public void Queue(bool isExtraSpawn)
	{
		float totalWeight = 0;

		List<GameObject> options = new List<GameObject>();

		// Removals step x back by one so that the next template is not skipped.
		for(int x = 0; x < _enemyTemplates.Count; x++)
		{
			GameObject option = Resources.Load(_enemyTemplates[x]) as GameObject;

			if(option != null)
			{
				SpawnData optionInfo = option.GetComponent<SpawnData>();
				
				optionInfo.CheckUpdatedValues();
				
				if(optionInfo)
				{
					// Big enemies never qualify on a lane named Lane1, and they are removed from
					// the template list for good. Other templates qualify only if their threat
					// fits in MaxThreat minus CurrentThreat.
					if(!_laneName.Contains("Lane1") || (_laneName.Contains("Lane1") && optionInfo.Size != SpawnData.EnemySize.Big))
					{
						if(optionInfo.Threat <= (EnemySpawner.Instance.MaxThreat - EnemySpawner.Instance.CurrentThreat))
						{
							totalWeight += optionInfo.SpawnWeight;
							options.Add(option);
						}
					}
					else
					{
						_enemyTemplates.RemoveAt(x);
						x--;
					}
				}
				else
				{
					_enemyTemplates.RemoveAt(x);
					x--;
				}
			}
		}
		
		// Walks the cumulative weights. With weights A = 1 and B = 3 (total 4), a value of 2.5
		// fails A (2.5 > 1) and picks B (2.5 <= 4). If no option qualified, _queuedEnemy keeps its
		// previous value.
		float spawnValue = Random.Range(0, totalWeight);
		
		float tWeight = 0;
		for(int x = 0; x < options.Count; x++)
		{
			SpawnData optionInfo = options[x].GetComponent<SpawnData>();

			if(spawnValue <= tWeight + optionInfo.SpawnWeight)
			{
				_queuedEnemy = options[x];
				break;
			}

			tWeight += optionInfo.SpawnWeight;
		}
	}

	public void Queue()
	{
		Queue(false);
	}
	
	public void Queue(GameObject enemy)
	{
		_queuedEnemy = enemy;
	}

	public void RemoveAllPlayers()
	{
		for (int i = 0; i < _enemiesSpawned.Count; i++)
		{
			// Only objects still alive and still registered as instantiated by Photon are
			// destroyed; the list is emptied either way.
			if ((_enemiesSpawned [i] != null) && (PhotonNetwork.networkingPeer.instantiatedObjects.ContainsValue (_enemiesSpawned [i])))
			{
				PhotonNetwork.Destroy (_enemiesSpawned [i]);
			}
		}
		_enemiesSpawned.Clear ();
	}
}

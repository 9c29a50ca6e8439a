/*
 * Campaign spawning strategy. Each time SpawnRate seconds pass while spawning, and the current
 * threat is below MaxThreat, it spawns one regular enemy, sometimes preceded by extras.
 */
using System.Collections.Generic;
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.Core.Managers;
using SkyVuEngine.Core.Spawner;

public class CampaignSpawnArea : SpawningArea
{
	public CampaignSpawnArea(List<ISpawnPoint> spawnPoints) : base(spawnPoints)
	{

	}

	public override void Update(float time)
	{
		if(IsSpawning && time > _lastSpawnTime + SpawnRate && EnemySpawner.Instance.CurrentThreat < EnemySpawner.Instance.MaxThreat)
		{
			int numberToSpawn = 0;
			if(EnemySpawner.Instance.CanSpawnMultiple && !EnemySpawner.Instance.InWave && Random.Range(0f, 1f) < EnemySpawner.Instance.ChanceToSpawnMultiple)
			{
				// Random.Range with ints excludes the maximum, so a MaxNumberToSpawn of 4 gives 1
				// to 3 extras, plus the one regular spawn.
				numberToSpawn = Random.Range(1, EnemySpawner.Instance.MaxNumberToSpawn);
			}

			_lastSpawnTime = time;
			for(int x = 0; x < numberToSpawn + 1; x++)
			{
				// The last pass is the regular, immediate spawn; the earlier ones are extras.
				if(x == numberToSpawn)
				{
					SpawnFromRandomPoint(false);
				}
				else
				{
					SpawnFromRandomPoint(true);
				}
			}
		}
	}

	public void SpawnFromRandomPoint(bool isExtra)
	{
		int index = Random.Range(0, SpawnPoints.Count);

		// An extra spawns after a short delay, and Queue picks the point's next enemy right away.
		if(isExtra)
		{
			((SpawnPoint)SpawnPoints[index]).SpawnExtra();
			((SpawnPoint)SpawnPoints[index]).Queue(true);
		}
		else
		{
			SpawnPoints[index].Spawn();
		}
	}
}

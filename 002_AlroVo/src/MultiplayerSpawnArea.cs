/*
 * Multiplayer spawning strategy: each time SpawnRate seconds pass while spawning, it records the
 * time and hands spawning to MultiplayerSpawner.
 */
using System.Collections.Generic;
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.Core.Managers;
using SkyVuEngine.Core.Spawner;

public class MultiplayerSpawnArea : SpawningArea
{
	public MultiplayerSpawnArea(List<ISpawnPoint> spawnPoints) : base(spawnPoints)
	{

	}

	public override void Update(float time)
	{
		if(IsSpawning && time > _lastSpawnTime + SpawnRate)
		{
			_lastSpawnTime = time;
			MultiplayerSpawner.Instance.Spawn();
		}
	}
}

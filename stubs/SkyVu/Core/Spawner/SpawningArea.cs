// Stand-in for the maker's engine library (SkyVuEngine.Core.Spawner): a spawning strategy over a set of spawn points.
using System.Collections.Generic;

namespace SkyVuEngine.Core.Spawner
{
	/// <summary>
	/// Spawns from its points at most once every SpawnRate seconds (measured from _lastSpawnTime, which
	/// Update sets when it spawns) while the threat on the field is under MaxThreat. Spawned enemies
	/// add to CurrentThreat and dying ones take it away, through DecreaseThreat; it never goes below 0.
	/// </summary>
	public abstract class SpawningArea : ISpawningStrategy
	{
		protected float _lastSpawnTime;

		protected SpawningArea(List<ISpawnPoint> spawnPoints)
		{
			SpawnPoints = spawnPoints;
		}

		public List<ISpawnPoint> SpawnPoints { get; private set; }
		public bool IsSpawning { get; set; }

		/// <summary>
		/// Seconds between spawns.
		/// </summary>
		public float SpawnRate { get; set; }

		public int MaxThreat { get; set; }
		public int CurrentThreat { get; private set; }

		/// <summary>
		/// Lowers the current threat by amount (a negative amount raises it), not below 0.
		/// </summary>
		public void DecreaseThreat(int amount)
		{
			CurrentThreat -= amount;
			if (CurrentThreat < 0)
			{
				CurrentThreat = 0;
			}
		}

		public abstract void Update(float time);

		public void RemoveAllPlayers()
		{
			foreach (ISpawnPoint spawnPoint in SpawnPoints)
			{
				spawnPoint.RemoveAllPlayers();
			}
		}
	}
}

// Stand-in for the maker's engine library (SkyVuEngine.Core.Spawner): the spawning strategies of the current level.
using System.Collections.Generic;
using SkyVuEngine.Core.Managers;

namespace SkyVuEngine.Core.Spawner
{
	/// <summary>
	/// Keeps spawning strategies in numbered slots; the spawners own slot 0.
	/// </summary>
	public class SpawnManager : Singleton<SpawnManager>
	{
		private SortedDictionary<int, ISpawningStrategy> _strategies = new SortedDictionary<int, ISpawningStrategy>();

		/// <summary>
		/// Puts strategy in the slot, replacing what was there, and returns it.
		/// </summary>
		public ISpawningStrategy AddSpawningStrategy(int index, ISpawningStrategy strategy)
		{
			_strategies[index] = strategy;
			return strategy;
		}

		/// <summary>
		/// The strategy in the slot, or null.
		/// </summary>
		public ISpawningStrategy GetSpawningStrategy(int index)
		{
			ISpawningStrategy strategy;
			_strategies.TryGetValue(index, out strategy);
			return strategy;
		}

		public void RemoveSpawningStrategy(int index)
		{
			_strategies.Remove(index);
		}

		/// <summary>
		/// False for an empty slot.
		/// </summary>
		public bool GetSpawningStrategyIsSpawning(int index)
		{
			ISpawningStrategy strategy = GetSpawningStrategy(index);
			return strategy != null && strategy.IsSpawning;
		}

		public void SetSpawningStrategyIsSpawning(int index, bool isSpawning)
		{
			ISpawningStrategy strategy = GetSpawningStrategy(index);
			if (strategy != null)
			{
				strategy.IsSpawning = isSpawning;
			}
		}

		/// <summary>
		/// Gives every strategy the game time of this frame.
		/// </summary>
		public void UpdateSpawningStrategy(float time)
		{
			foreach (ISpawningStrategy strategy in _strategies.Values)
			{
				strategy.Update(time);
			}
		}

		/// <summary>
		/// Removes every enemy the strategies have spawned.
		/// </summary>
		public void RemoveAllPlayers()
		{
			foreach (ISpawningStrategy strategy in _strategies.Values)
			{
				strategy.RemoveAllPlayers();
			}
		}
	}
}

// Stand-in for the maker's engine library (SkyVuEngine.Core.Spawner): a place enemies come from.
namespace SkyVuEngine.Core.Spawner
{
	public interface ISpawnPoint
	{
		/// <summary>
		/// Spawns the next queued enemy.
		/// </summary>
		void Spawn();

		/// <summary>
		/// Removes every enemy this point has spawned.
		/// </summary>
		void RemoveAllPlayers();
	}
}

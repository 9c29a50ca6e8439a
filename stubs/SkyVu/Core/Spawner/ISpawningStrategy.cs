// Stand-in for the maker's engine library (SkyVuEngine.Core.Spawner): a rule for when and where enemies spawn.
namespace SkyVuEngine.Core.Spawner
{
	public interface ISpawningStrategy
	{
		/// <summary>
		/// While false, Update spawns nothing.
		/// </summary>
		bool IsSpawning { get; set; }

		/// <summary>
		/// Called every frame with the game time in seconds.
		/// </summary>
		void Update(float time);

		void RemoveAllPlayers();
	}
}

// Stand-in for the maker's engine library (SkyVuEngine.Core.Enums): the screen the game is on.
namespace SkyVuEngine.Core.Enums
{
	public enum GameState
	{
		MainMenu = 0,
		VersusMenu,
		Loading,
		IDLE
	}
}

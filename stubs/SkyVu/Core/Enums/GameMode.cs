// Stand-in for the maker's engine library (SkyVuEngine.Core.Enums): which board a match is played on.
namespace SkyVuEngine.Core.Enums
{
	/// <summary>
	/// Campaign is the one-sided board of a campaign level; Multiplayer the two-sided board of a
	/// versus match, online or against the AI.
	/// </summary>
	public enum GameMode
	{
		None = 0,
		Campaign,
		Multiplayer
	}
}

// Stand-in for the maker's engine library (SkyVuEngine.Core.Enums): how a match is played.
namespace SkyVuEngine.Core.Enums
{
	/// <summary>
	/// Whether a match runs on this device alone (Campaign, which includes the match against the AI)
	/// or against another player over the network (Multiplayer).
	/// </summary>
	public enum GameType
	{
		None = 0,
		Campaign,
		Multiplayer
	}
}

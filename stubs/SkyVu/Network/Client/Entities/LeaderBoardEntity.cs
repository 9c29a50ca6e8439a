// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a leaderboard of the game.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class LeaderBoardEntity : BaseEntity
	{
		public int LeaderBoardId { get; set; }
		public string Name { get; set; }
	}
}

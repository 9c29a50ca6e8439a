// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a player's score on a leaderboard.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class UserLeaderBoardEntity : BaseEntity
	{
		public int LeaderBoardId { get; set; }
		public string GamerTag { get; set; }
		public int Score { get; set; }
	}
}

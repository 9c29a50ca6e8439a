// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a friend request between two players.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class BuddyRequestEntity : BaseEntity
	{
		public int RequesterUserId { get; set; }
		public int RequestedUserId { get; set; }
		public int GameId { get; set; }
		public int BuddyRequestStatusId { get; set; }
	}
}

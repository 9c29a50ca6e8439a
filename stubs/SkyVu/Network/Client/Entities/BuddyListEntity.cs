// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): one friend of a player.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class BuddyListEntity : BaseEntity
	{
		public int BuddyUserId { get; set; }
		public string BuddyGamerTag { get; set; }
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a player's currencies on the service.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class UserEconomyEntity : BaseEntity
	{
		public int Gas { get; set; }
		public int Joules { get; set; }
	}
}

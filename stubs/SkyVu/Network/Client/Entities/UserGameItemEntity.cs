// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): an item a player owns.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class UserGameItemEntity : BaseEntity
	{
		public int GameItemId { get; set; }
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): the game's own save text kept on the service.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class UserCustomDataEntity : BaseEntity
	{
		public string Data { get; set; }
	}
}

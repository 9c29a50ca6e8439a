// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): the reply to a login.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	/// <summary>
	/// Catalog is the session token the later requests carry.
	/// </summary>
	public class CategoryEntity : BaseEntity
	{
		public string DeviceSerial { get; set; }
		public int ErrorCode { get; set; }
	}
}

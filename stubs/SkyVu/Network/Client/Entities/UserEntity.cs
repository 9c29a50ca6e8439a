// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a player's account.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	/// <summary>
	/// Catalog holds the password when logging in and the session token afterwards.
	/// </summary>
	public class UserEntity : BaseEntity
	{
		public string GamerTag { get; set; }
		public string DeviceSerial { get; set; }
	}
}

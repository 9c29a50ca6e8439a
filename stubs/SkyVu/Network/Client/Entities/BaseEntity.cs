// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): base of the service's entities.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	/// <summary>
	/// A record of the game network. UserId and Catalog (the session token from login) say whose
	/// request it is; MethodType says what the request asks of its service (SkyVu.Common.Enums.MethodTypes,
	/// UserMethodType or LoginFunctionType, depending on the service).
	/// </summary>
	public abstract class BaseEntity : SkyVuEngine.SkyVuNetwork.Client.IO.Object
	{
		public int UserId { get; set; }
		public string Catalog { get; set; }
		public int MethodType { get; set; }
	}
}

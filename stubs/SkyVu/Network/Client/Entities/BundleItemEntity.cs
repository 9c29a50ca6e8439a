// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): one game item in a bundle offer.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class BundleItemEntity : BaseEntity
	{
		public int BundleId { get; set; }
		public int GameItemId { get; set; }
	}
}

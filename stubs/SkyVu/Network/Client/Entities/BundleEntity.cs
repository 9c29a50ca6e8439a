// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a bundle offer of the shop.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class BundleEntity : BaseEntity
	{
		public int BundleId { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string ImageUrl { get; set; }
		public int Gas { get; set; }
		public int Joules { get; set; }
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a currency pack sold in the store.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class IapPackageEntity : BaseEntity
	{
		public string ProductLabel { get; set; }
		public int QtyGas { get; set; }
	}
}

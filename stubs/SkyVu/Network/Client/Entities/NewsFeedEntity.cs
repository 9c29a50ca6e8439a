// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): a news item.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class NewsFeedEntity : BaseEntity
	{
		public int NewsFeedId { get; set; }
		public string Title { get; set; }
		public string Body { get; set; }
	}
}

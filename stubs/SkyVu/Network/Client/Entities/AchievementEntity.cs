// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): an achievement of the game.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class AchievementEntity : BaseEntity
	{
		public int AchievementId { get; set; }
		public string LabelName { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public int Score { get; set; }
	}
}

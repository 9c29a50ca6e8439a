// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): an achievement a player has earned.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class UserAchievementEntity : BaseEntity
	{
		public int UserAchievementId { get; set; }
		public int AchievementId { get; set; }
	}
}

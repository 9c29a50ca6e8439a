// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Entities): one named setting of the game.
namespace SkyVuEngine.SkyVuNetwork.Client.Entities
{
	public class GameSettingEntity : BaseEntity
	{
		public string LabelName { get; set; }
		public string Value { get; set; }
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager): an item of the game's catalogue.
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager
{
	/// <summary>
	/// A tower, hero weapon, enemy or unlock as the service prices and tunes it.
	/// </summary>
	public class GameItem : BaseEntity
	{
		public GameItem()
		{
			Attributes = new List<GameItemAttribute>();
		}

		public int GameItemId { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }

		/// <summary>
		/// Price in premium currency (gas).
		/// </summary>
		public int GasCost { get; set; }

		/// <summary>
		/// Price in freemium currency (joules).
		/// </summary>
		public int JouleCost { get; set; }

		public decimal? SalesPercent { get; set; }
		public List<GameItemAttribute> Attributes { get; set; }

		/// <summary>
		/// One tuned value of the item: GameItemAttributeType is its code (SkyVu.Common.Enums.GameItemAttributeTypes),
		/// Value its number and StringValue its per-level list, e.g. "3;4;5".
		/// </summary>
		public class GameItemAttribute
		{
			public int GameItemAttributeType { get; set; }
			public decimal? Value { get; set; }
			public string StringValue { get; set; }
		}
	}
}

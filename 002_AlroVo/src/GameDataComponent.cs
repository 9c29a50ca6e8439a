using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;

namespace SkyVuEngine.Core.Data
{
	/// <summary>
	/// The part of the local save that holds what the game network sends: game items by label id,
	/// settings by label, currency packs by product label, and the versus scaling values.
	/// </summary>
	public class GameDataComponent : DataComponent
	{
		public Dictionary<int, GameItem> GameItemDictionary = new Dictionary<int, GameItem>();
		public Dictionary<string, GameSettingEntity> GameSettings = new Dictionary<string, GameSettingEntity>();
		public Dictionary<string, IapPackageEntity> IAPDictionary = new Dictionary<string, IapPackageEntity>();

		public int LastDayNotificationSent1;
		public int LastDayNotificationSent2;
		public int LastDayNotificationSent3;

		public float EnemyScaleInterval;
		public float CostScaleInterval;
		public float BaseEnemyScale;
		public float BaseCostScale;
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Managers): the game's settings, items and shop offers on the game network.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SkyVu.Common.Client.Network.StateObjects;
using SkyVu.Common.Enums;
using SkyVuEngine.Core.Helpers;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;

namespace SkyVuEngine.SkyVuNetwork.Client.Managers
{
	/// <summary>
	/// Settings, items, bundle offers and currency packs of the game. The Get methods of lists are
	/// polled until they return true (see LiveopsClientApiService.PollList); the list is then
	/// filled, or null if the service could not give it.
	/// </summary>
	public class SettingsManager : LiveopsClientApiService
	{
		private ServiceCallState<List<GameSettingEntity>> _gameSettings = new ServiceCallState<List<GameSettingEntity>>();
		private ServiceCallState<List<BundleEntity>> _bundles = new ServiceCallState<List<BundleEntity>>();
		private ServiceCallState<List<IapPackageEntity>> _gameSales = new ServiceCallState<List<IapPackageEntity>>();

		public SettingsManager(ISkyVuNetworkProxy proxy) : base(proxy)
		{
		}

		public bool GetGameSettings(ref List<GameSettingEntity> settings)
		{
			return PollList(_gameSettings, Services.GameSetting, new GameSettingEntity(), ref settings);
		}

		public bool GetBundles(ref List<BundleEntity> bundles)
		{
			return PollList(_bundles, Services.Bundle, new BundleEntity(), ref bundles);
		}

		public bool GetGameSales(ref List<IapPackageEntity> iaps)
		{
			return PollList(_gameSales, Services.GameSale, new IapPackageEntity(), ref iaps);
		}

		/// <summary>
		/// Hands success the JSON list of the items of bundle bundleId (or "null").
		/// </summary>
		public void PopulateBundleItems(int bundleId, Action<string> success)
		{
			_proxy.CallService(Services.BundleItem, new BundleItemEntity { BundleId = bundleId }, success, null);
		}

		/// <summary>
		/// Hands success the game's items by label id, once the service has given them.
		/// </summary>
		public void GetGameItems(Action<Dictionary<int, GameItem>> success)
		{
			_proxy.CallService(Services.GameItem, new GameItem(), (json) =>
			{
				Dictionary<int, GameItem> items = JsonConvert.DeserializeObject<Dictionary<int, GameItem>>(json, Json.Settings);
				if (items != null)
				{
					success(items);
				}
			}, null);
		}
	}
}

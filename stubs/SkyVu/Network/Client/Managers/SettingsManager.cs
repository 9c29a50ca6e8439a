// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Managers): the game's settings and shop offers on the game network.
using System;
using System.Collections.Generic;
using SkyVu.Common.Client.Network.StateObjects;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client.Managers
{
	/// <summary>
	/// Settings, bundle offers and currency packs of the game. The Get methods are polled until they
	/// return true (see LiveopsClientApiService.PollList); the list is then filled, or null if the
	/// service could not give it.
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
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client): the transport the managers call through.
using System;
using System.Collections.Generic;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client
{
	/// <summary>
	/// Calls a service of the game network and hands the reply text to one of the two callbacks;
	/// implemented by the game's SkyVuNetworkProxy.
	/// </summary>
	public interface ISkyVuNetworkProxy
	{
		T GetEntity<T>(string json) where T : BaseEntity, new();
		List<T> GetEntities<T>(string json) where T : BaseEntity, new();
		void CallService(Services service, Action<string> successCallback, Action<string> failureCallback);
		void CallService<T>(Services service, T entity, Action<string> successCallback, Action<string> failureCallback) where T : BaseEntity;
	}
}

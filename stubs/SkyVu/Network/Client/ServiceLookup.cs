// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client): service addresses and reply parsing.
using System.Collections.Generic;
using Newtonsoft.Json;
using SkyVu.Common.Api;
using SkyVu.Common.Enums;
using SkyVu.Common.Models;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client
{
	/// <summary>
	/// Turns a service into the address and method to call, and reply JSON into entities.
	/// </summary>
	public class ServiceLookup
	{
		private string _serviceUrl;

		/// <summary>
		/// The address the game hands in is the maker's own network; this stand-in calls the service
		/// named by SkyVuSettings.ServiceUrl (SKYVU_SERVICE_URL, else this machine) instead.
		/// </summary>
		public ServiceLookup(string serviceUrl)
		{
			_serviceUrl = SkyVu.SkyVuSettings.ServiceUrl;
		}

		public ServiceRequest GetServiceUrl(Services service)
		{
			ServiceRoute route = ServiceTable.GetRoute(service);
			return new ServiceRequest(_serviceUrl + "/" + route.Path, route.IsGetMethod);
		}

		/// <summary>
		/// The entity written in the JSON, or null for "null" or text that holds no such entity.
		/// </summary>
		public T GetEntity<T>(string json) where T : BaseEntity, new()
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// The entities of a JSON list, or null for "null" or text that holds no such list.
		/// </summary>
		public List<T> GetEntities<T>(string json) where T : BaseEntity, new()
		{
			try
			{
				return JsonConvert.DeserializeObject<List<T>>(json);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}

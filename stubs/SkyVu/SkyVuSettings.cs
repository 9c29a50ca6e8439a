// Stand-in for the maker's library settings (SkyVu): where the game network is reached.
using System;

namespace SkyVu
{
	/// <summary>
	/// The address of the game network service. It is read from the environment variable
	/// SKYVU_SERVICE_URL, and is the service stand-in on this machine when that is not set.
	/// </summary>
	public static class SkyVuSettings
	{
		public const string ServiceUrlVariable = "SKYVU_SERVICE_URL";
		public const string DefaultServiceUrl = "http://127.0.0.1:8642";

		public static string ServiceUrl
		{
			get
			{
				string url = Environment.GetEnvironmentVariable(ServiceUrlVariable);
				return string.IsNullOrEmpty(url) ? DefaultServiceUrl : url.TrimEnd('/');
			}
		}
	}
}

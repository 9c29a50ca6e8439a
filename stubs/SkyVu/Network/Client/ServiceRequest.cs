// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client): one service call's address.
namespace SkyVuEngine.SkyVuNetwork.Client
{
	public class ServiceRequest
	{
		public ServiceRequest(string uri, bool isGetMethod)
		{
			URI = uri;
			IsGetMethod = isGetMethod;
		}

		public string URI { get; private set; }
		public bool IsGetMethod { get; private set; }
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client): how far a service call has got.
namespace SkyVuEngine.SkyVuNetwork.Client
{
	public enum StatusType
	{
		NotStarted = 0,
		Pending,
		Succeeded,
		Failed
	}
}

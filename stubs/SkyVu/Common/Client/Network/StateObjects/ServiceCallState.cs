// Stand-in for the maker's common library (SkyVu.Common.Client.Network.StateObjects): a service call polled for its result.
using SkyVuEngine.SkyVuNetwork.Client;

namespace SkyVu.Common.Client.Network.StateObjects
{
	/// <summary>
	/// The status of one call and, once it has succeeded, its result.
	/// </summary>
	public class ServiceCallState<T> where T : class
	{
		public StatusType Status { get; set; }
		public T Result { get; set; }
	}
}

// Stand-in for the maker's common library (SkyVu.Common.Models): where a service lives.
namespace SkyVu.Common.Models
{
	/// <summary>
	/// The path of a service under the service address, and whether it is called with GET (the
	/// encrypted entity appended to the path) or POST (the encrypted entity in the form field Data).
	/// </summary>
	public class ServiceRoute
	{
		public ServiceRoute(string path, bool isGetMethod)
		{
			Path = path;
			IsGetMethod = isGetMethod;
		}

		public string Path { get; private set; }
		public bool IsGetMethod { get; private set; }
	}
}

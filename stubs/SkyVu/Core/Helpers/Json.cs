// Stand-in for the maker's engine library (SkyVuEngine.Core.Helpers): the JSON rules the library writes and reads with.
using Newtonsoft.Json;

namespace SkyVuEngine.Core.Helpers
{
	public static class Json
	{
		/// <summary>
		/// Lists and dictionaries read from JSON replace the ones an object starts with instead of
		/// being added to them.
		/// </summary>
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};

		public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);
	}
}

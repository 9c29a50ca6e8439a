// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.IO): an object carried as JSON.
using Newtonsoft.Json;
using SkyVuEngine.Core.Helpers;

namespace SkyVuEngine.SkyVuNetwork.Client.IO
{
	/// <summary>
	/// Base of everything the client sends to or reads from the service: it writes itself as JSON
	/// and fills itself from JSON.
	/// </summary>
	public abstract class Object
	{
		public string Serialize()
		{
			return JsonConvert.SerializeObject(this, Json.Settings);
		}

		/// <summary>
		/// Fills this object's members from a JSON object; members the text does not name keep their
		/// values. Returns false when the text is not a JSON object.
		/// </summary>
		public bool Populate(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return false;
			}

			try
			{
				JsonConvert.PopulateObject(json, this, Json.Settings);
				return true;
			}
			catch (JsonException)
			{
				return false;
			}
		}
	}
}

// Stand-in for the maker's engine library (SkyVuEngine.Core.Data): the local save file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkyVuEngine.Core.Helpers;

namespace SkyVuEngine.Core.Data
{
	/// <summary>
	/// The player's identity on the game network and the game's data components, saved together in
	/// one JSON file. Components are matched by their place in DataComponents, so they must be added
	/// in the same order before saving and before loading.
	/// </summary>
	public class LocalPersistantData
	{
		public LocalPersistantData()
		{
			DataComponents = new List<DataComponent>();
			GamerTag = string.Empty;
			Category = string.Empty;
		}

		public List<DataComponent> DataComponents { get; private set; }
		public string GamerTag { get; set; }

		/// <summary>
		/// The password (catalog) the player logs in with.
		/// </summary>
		public string Category { get; set; }

		public int UserId { get; set; }

		public void SaveData(string fileName, DataType dataType)
		{
			JArray components = new JArray();
			foreach (DataComponent component in DataComponents)
			{
				components.Add(JObject.FromObject(component, Json.Serializer));
			}

			JObject file = new JObject();
			file["DataType"] = dataType.ToString();
			file["GamerTag"] = GamerTag;
			file["Category"] = Category;
			file["UserId"] = UserId;
			file["DataComponents"] = components;

			File.WriteAllText(fileName, file.ToString());
		}

		/// <summary>
		/// Reads a file written by SaveData into this object's identity and components. A missing file
		/// throws FileNotFoundException (an IOException); so does a file of another data type.
		/// </summary>
		public void LoadData(string fileName, DataType dataType)
		{
			JObject file = JObject.Parse(File.ReadAllText(fileName));
			if ((string)file["DataType"] != dataType.ToString())
			{
				throw new IOException(fileName + " does not hold " + dataType + " data.");
			}

			GamerTag = (string)file["GamerTag"];
			Category = (string)file["Category"];
			UserId = (int)file["UserId"];

			JArray components = (JArray)file["DataComponents"];
			for (int i = 0; i < components.Count && i < DataComponents.Count; i++)
			{
				using (JsonReader reader = components[i].CreateReader())
				{
					Json.Serializer.Populate(reader, DataComponents[i]);
				}
			}
		}
	}
}

using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Reads the game's JSON data files from Resources into Hashtables and ArrayLists: whole numbers
/// come out as int, numbers with a fraction or decimal point as double, as the callers cast them.
/// </summary>
public static class ReadFromJson
{
	/// <summary>
	/// The table of one level: file "Campaign1" holds {"Campaign1": {"Level 1": {...}, ...}}.
	/// Null when the file, the group or the level is missing.
	/// </summary>
	public static Hashtable GetLevelData(string fileName, string groupName, string levelName)
	{
		Hashtable file = Read(fileName);
		if (file == null)
		{
			return null;
		}
		Hashtable group = file[groupName] as Hashtable;
		if (group == null)
		{
			return null;
		}
		return group[levelName] as Hashtable;
	}

	/// <summary>
	/// The table of an IAP data file, e.g. "IAPItemData" with its "data" categories.
	/// </summary>
	public static Hashtable GetIAPData(string fileName)
	{
		return Read(fileName);
	}

	/// <summary>
	/// Parses a Resources text file; null when there is no such file.
	/// </summary>
	public static Hashtable Read(string fileName)
	{
		TextAsset asset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			return null;
		}
		return Parse(asset.text) as Hashtable;
	}

	private static object Parse(string json)
	{
		using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)))
		{
			reader.FloatParseHandling = FloatParseHandling.Double;
			reader.Read();
			return ReadValue(reader);
		}
	}

	private static object ReadValue(JsonTextReader reader)
	{
		switch (reader.TokenType)
		{
		case JsonToken.StartObject:
			Hashtable table = new Hashtable();
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				string key = (string)reader.Value;
				reader.Read();
				table[key] = ReadValue(reader);
			}
			return table;
		case JsonToken.StartArray:
			ArrayList list = new ArrayList();
			while (reader.Read() && reader.TokenType != JsonToken.EndArray)
			{
				list.Add(ReadValue(reader));
			}
			return list;
		case JsonToken.Integer:
			long number = (long)reader.Value;
			if (number >= int.MinValue && number <= int.MaxValue)
			{
				return (int)number;
			}
			return (double)number;
		case JsonToken.Float:
			return (double)reader.Value;
		default:
			return reader.Value;
		}
	}
}

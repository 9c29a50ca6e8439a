// Stand-in for the maker's common library (SkyVu.Common): lenient number parsing.
using System.Globalization;

namespace SkyVu.Common
{
	/// <summary>
	/// Parses numbers from service and save text; a value that does not parse gives null instead of
	/// throwing. Text is read with the invariant culture, as the service writes it.
	/// </summary>
	public static class Parsers
	{
		public static int? ParseInt(string value)
		{
			int result;
			if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// A single digit character, as in a campaign progress string: '3' gives 3.
		/// </summary>
		public static int? ParseInt(char value)
		{
			return ParseInt(value.ToString());
		}

		/// <summary>
		/// A numeric service value; the fraction is dropped, so 2.9 gives 2.
		/// </summary>
		public static int? ParseInt(decimal? value)
		{
			if (!value.HasValue)
			{
				return null;
			}
			return (int)value.Value;
		}

		public static float? ParseFloat(string value)
		{
			float result;
			if (value != null && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return null;
		}

		public static float? ParseFloat(decimal? value)
		{
			if (!value.HasValue)
			{
				return null;
			}
			return (float)value.Value;
		}
	}
}

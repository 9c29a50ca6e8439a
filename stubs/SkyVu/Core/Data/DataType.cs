// Stand-in for the maker's engine library (SkyVuEngine.Core.Data): which kind of save file.
namespace SkyVuEngine.Core.Data
{
	public enum DataType
	{
		Player = 0
	}
}

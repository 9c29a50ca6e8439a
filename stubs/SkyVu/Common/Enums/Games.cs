// Stand-in for the maker's common library (SkyVu.Common.Enums): the maker's games known to the network.
namespace SkyVu.Common.Enums
{
	public enum Games
	{
		FountainShop = 1
	}
}

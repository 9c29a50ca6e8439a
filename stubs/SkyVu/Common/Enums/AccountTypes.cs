// Stand-in for the maker's common library (SkyVu.Common.Enums): kinds of account on the game network.
namespace SkyVu.Common.Enums
{
	public enum AccountTypes
	{
		Perpetual = 1
	}
}

// Stand-in for the maker's common library (SkyVu.Common.Enums): what a UserModify request does.
namespace SkyVu.Common.Enums
{
	public enum UserMethodType
	{
		Create = 1,
		Update
	}
}

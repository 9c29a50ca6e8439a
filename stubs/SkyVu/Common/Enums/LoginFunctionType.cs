// Stand-in for the maker's common library (SkyVu.Common.Enums): what a LoginLogout request does.
namespace SkyVu.Common.Enums
{
	public enum LoginFunctionType
	{
		Login = 1,
		UpdateUser
	}
}

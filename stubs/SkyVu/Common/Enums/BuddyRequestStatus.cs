// Stand-in for the maker's common library (SkyVu.Common.Enums): the state of a friend request.
namespace SkyVu.Common.Enums
{
	public enum BuddyRequestStatus
	{
		Pending = 0
	}
}

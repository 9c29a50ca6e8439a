// Stand-in for the maker's common library (SkyVu.Common.Enums): error codes the service answers with.
namespace SkyVu.Common.Enums
{
	/// <summary>
	/// Every error code is negative: a reply below zero is a failure.
	/// </summary>
	public enum ErrorCodes
	{
		CouldNotResolveHost = -1,
		UsernameTaken = -20,
		AlreadyFriends = -40,
		PendingRequest = -41,
		CategoryInvalid = -70
	}
}

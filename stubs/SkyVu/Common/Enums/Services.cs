// Stand-in for the maker's common library (SkyVu.Common.Enums): the services of the maker's game network.
namespace SkyVu.Common.Enums
{
	/// <summary>
	/// One member per service the game calls; SkyVu.Common.Api.ServiceTable gives each its path and
	/// HTTP method.
	/// </summary>
	public enum Services
	{
		HelloWorld,
		User,
		UserModify,
		LoginLogout,
		Account,
		UserEconomy,
		UserCustomData,
		UserGameItem,
		BuddyList,
		BuddyRequest,
		Buddy,
		NewsFeed,
		Achievement,
		UserAchievement,
		GameSetting,
		Bundle,
		BundleItem,
		GameSale,
		LeaderBoard,
		UserLeaderBoard,
		GameItem
	}
}

// Stand-in for the maker's common library (SkyVu.Common.Api): the services' paths and methods.
using System.Collections.Generic;
using SkyVu.Common.Enums;
using SkyVu.Common.Models;

namespace SkyVu.Common.Api
{
	/// <summary>
	/// The one table of the game network's services, read by the client (ServiceLookup) and by the
	/// service itself. The protocol, as SkyVuNetworkProxy speaks it:
	/// - GET without an entity: the reply is plain text (quotes and backslashes are stripped).
	/// - GET with an entity: the entity's JSON, encrypted with StandardEncryption, '+' written as '_'
	///   and '/' as '!', is appended to the path. The reply is the plain text "null" (nothing found)
	///   or encrypted text: a JSON entity or list, or an integer status (below zero: an ErrorCodes value).
	/// - POST: the encrypted JSON is in the form field Data (with Version=1). The reply is a plain
	///   integer status or encrypted text.
	/// A reply that is an ErrorEntity JSON with a negative ErrorCode is a failure.
	/// Services that hold several operations read the entity's MethodType: MethodTypes (GET reads,
	/// POST creates, PUT updates), UserMethodType for UserModify, LoginFunctionType for LoginLogout.
	/// </summary>
	public static class ServiceTable
	{
		private static readonly Dictionary<Services, ServiceRoute> _routes = new Dictionary<Services, ServiceRoute>
		{
			// Plain text reply to a ping.
			{ Services.HelloWorld, new ServiceRoute("HelloWorld", true) },
			// UserEntity by UserId, or by GamerTag when UserId is 0: the UserEntity, or "null".
			{ Services.User, new ServiceRoute("User/", true) },
			// UserEntity, Create (GamerTag, Catalog = password): the new UserEntity; Update (Catalog =
			// token, or token + "::" + new password): 0.
			{ Services.UserModify, new ServiceRoute("User/Modify", false) },
			// UserEntity, Login (UserId, Catalog = password): a CategoryEntity whose Catalog is the
			// session token; UpdateUser (GamerTag, Catalog as for UserModify): 0.
			{ Services.LoginLogout, new ServiceRoute("User/Login", false) },
			// AccountEntity for the user: 0.
			{ Services.Account, new ServiceRoute("Account", false) },
			// UserEconomyEntity, GET: the player's UserEconomyEntity or "null"; POST, PUT: sets Gas and Joules.
			{ Services.UserEconomy, new ServiceRoute("UserEconomy/", true) },
			// UserCustomDataEntity, GET: the player's UserCustomDataEntity or "null"; POST: stores Data.
			{ Services.UserCustomData, new ServiceRoute("UserCustomData/", true) },
			// UserGameItemEntity: records that the player owns GameItemId.
			{ Services.UserGameItem, new ServiceRoute("UserGameItem", false) },
			// BuddyListEntity for the user: a list of BuddyListEntity.
			{ Services.BuddyList, new ServiceRoute("BuddyList/", true) },
			// UserEntity for the user: a list of the BuddyRequestEntity sent and received.
			{ Services.BuddyRequest, new ServiceRoute("BuddyRequest/", true) },
			// BuddyRequestEntity, POST: asks RequestedUserId to be a friend (AlreadyFriends, PendingRequest);
			// the pair become friends when both have asked.
			{ Services.Buddy, new ServiceRoute("Buddy", false) },
			// NewsFeedEntity: the NewsFeedEntity with that NewsFeedId.
			{ Services.NewsFeed, new ServiceRoute("NewsFeed/", true) },
			// AchievementEntity: a list of the game's AchievementEntity.
			{ Services.Achievement, new ServiceRoute("Achievement/", true) },
			// UserAchievementEntity, GET: a list of the player's UserAchievementEntity; POST: adds AchievementId.
			{ Services.UserAchievement, new ServiceRoute("UserAchievement/", true) },
			// GameSettingEntity: a list of the game's GameSettingEntity.
			{ Services.GameSetting, new ServiceRoute("GameSetting/", true) },
			// BundleEntity: a list of the bundle offers.
			{ Services.Bundle, new ServiceRoute("Bundle/", true) },
			// BundleItemEntity: a list of the items of bundle BundleId, or "null".
			{ Services.BundleItem, new ServiceRoute("BundleItem/", true) },
			// IapPackageEntity: a list of the currency packs on sale.
			{ Services.GameSale, new ServiceRoute("GameSale/", true) },
			// LeaderBoardEntity: a list of the game's leaderboards (LeaderBoardId, Name).
			{ Services.LeaderBoard, new ServiceRoute("LeaderBoard/", true) },
			// UserLeaderBoardEntity, GET: a list of every score on the game's leaderboards; POST: sets the
			// user's Score (under GamerTag) on LeaderBoardId, keeping the higher of the old and new score.
			{ Services.UserLeaderBoard, new ServiceRoute("UserLeaderBoard/", true) },
			// GameItem: the game's items by label id, a JSON object whose names are the label ids.
			{ Services.GameItem, new ServiceRoute("GameItem/", true) }
		};

		public static ServiceRoute GetRoute(Services service)
		{
			return _routes[service];
		}
	}
}

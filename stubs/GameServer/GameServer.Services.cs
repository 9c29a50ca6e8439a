// Stand-in for the maker's game network service: what each service keeps and answers.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SkyVu.Common.Enums;
using SkyVuEngine.Core.Helpers;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;

namespace SkyVu.StandIn
{
	/// <summary>
	/// Users, their saved state and friends, and the game's content, in memory. The content the
	/// game only reads (news, achievements, settings, bundles, currency packs) is what the maker's
	/// staff would enter: it starts empty and is filled through these lists (Program fills them from
	/// Content.json); the leaderboards are the game's own, one per campaign level and the rating.
	/// Services that act for a signed-in user (economy, saved data, items, achievements, friends
	/// list, scores sent, account changes) take the session token from login in Catalog and answer
	/// CategoryInvalid without it.
	/// </summary>
	public partial class GameServer
	{
		private const string Ok = "0";

		private readonly Dictionary<int, User> _users = new Dictionary<int, User>();
		private readonly Dictionary<int, UserEconomyEntity> _economies = new Dictionary<int, UserEconomyEntity>();
		private readonly Dictionary<int, string> _customData = new Dictionary<int, string>();
		private readonly Dictionary<int, HashSet<int>> _userItems = new Dictionary<int, HashSet<int>>();
		private readonly Dictionary<int, HashSet<int>> _userAchievements = new Dictionary<int, HashSet<int>>();
		private readonly HashSet<Tuple<int, int>> _buddies = new HashSet<Tuple<int, int>>();
		private readonly List<BuddyRequestEntity> _buddyRequests = new List<BuddyRequestEntity>();
		private readonly List<UserLeaderBoardEntity> _scores = new List<UserLeaderBoardEntity>();
		private readonly List<LeaderBoardEntity> _leaderBoards = GameLeaderBoards();

		// The game waits while its user id is 1 or less, so ids start at 2.
		private int _nextUserId = 2;

		public List<NewsFeedEntity> News { get; } = new List<NewsFeedEntity>();
		public List<AchievementEntity> Achievements { get; } = new List<AchievementEntity>();
		public List<GameSettingEntity> GameSettings { get; } = new List<GameSettingEntity>();
		public List<BundleEntity> Bundles { get; } = new List<BundleEntity>();
		public List<BundleItemEntity> BundleItems { get; } = new List<BundleItemEntity>();
		public List<IapPackageEntity> GameSales { get; } = new List<IapPackageEntity>();

		/// <summary>
		/// The game's items (towers, heroes, enemies, unlocks) by the label id the game knows them by.
		/// </summary>
		public Dictionary<int, GameItem> GameItems { get; } = new Dictionary<int, GameItem>();

		private class User
		{
			public int UserId;
			public string GamerTag;
			public string Password;
			public string Token;
			public string DeviceSerial;
		}

		/// <summary>
		/// The answer to one call: JSON, an integer status (ErrorCodes below zero), plain text for a
		/// bare GET, or null for nothing found.
		/// </summary>
		private string Handle(Services service, string json)
		{
			switch (service)
			{
				case Services.HelloWorld:
					return "Hello World";
				case Services.User:
					return FindUser(Read<UserEntity>(json));
				case Services.UserModify:
					return ModifyUser(Read<UserEntity>(json));
				case Services.LoginLogout:
					return LoginLogout(Read<UserEntity>(json));
				case Services.Account:
					return Ok;
				case Services.UserEconomy:
					return Economy(Read<UserEconomyEntity>(json));
				case Services.UserCustomData:
					return CustomData(Read<UserCustomDataEntity>(json));
				case Services.UserGameItem:
					return AddUserItem(Read<UserGameItemEntity>(json));
				case Services.BuddyList:
					return BuddyList(Read<BuddyListEntity>(json));
				case Services.BuddyRequest:
					return BuddyRequests(Read<UserEntity>(json));
				case Services.Buddy:
					return AskBuddy(Read<BuddyRequestEntity>(json));
				case Services.NewsFeed:
					NewsFeedEntity asked = Read<NewsFeedEntity>(json);
					return Write(News.Find((news) => news.NewsFeedId == asked.NewsFeedId));
				case Services.Achievement:
					return Write(Achievements);
				case Services.UserAchievement:
					return UserAchievements(Read<UserAchievementEntity>(json));
				case Services.GameSetting:
					return Write(GameSettings);
				case Services.Bundle:
					return Write(Bundles);
				case Services.BundleItem:
					int bundleId = Read<BundleItemEntity>(json).BundleId;
					List<BundleItemEntity> items = BundleItems.FindAll((item) => item.BundleId == bundleId);
					return items.Count == 0 ? null : Write(items);
				case Services.GameSale:
					return Write(GameSales);
				case Services.LeaderBoard:
					return Write(_leaderBoards);
				case Services.UserLeaderBoard:
					return Scores(Read<UserLeaderBoardEntity>(json));
				case Services.GameItem:
					return Write(GameItems);
			}
			throw new ArgumentOutOfRangeException("service");
		}

		/// <summary>
		/// By UserId, or by GamerTag when UserId is 0. The password and token are not sent.
		/// </summary>
		private string FindUser(UserEntity asked)
		{
			User user = asked.UserId != 0 ? Get(asked.UserId) : ByGamerTag(asked.GamerTag);
			if (user == null)
			{
				return null;
			}
			return Write(new UserEntity { UserId = user.UserId, GamerTag = user.GamerTag, DeviceSerial = user.DeviceSerial });
		}

		private string ModifyUser(UserEntity request)
		{
			if (request.MethodType != (int)UserMethodType.Create)
			{
				return UpdateUser(request);
			}
			if (ByGamerTag(request.GamerTag) != null)
			{
				return Code(ErrorCodes.UsernameTaken);
			}

			User user = new User { UserId = _nextUserId++, GamerTag = request.GamerTag, Password = request.Catalog, DeviceSerial = request.DeviceSerial };
			_users.Add(user.UserId, user);
			return Write(new UserEntity { UserId = user.UserId, GamerTag = user.GamerTag, DeviceSerial = user.DeviceSerial, Catalog = string.Empty });
		}

		/// <summary>
		/// Login gives a new session token for the right password, CategoryInvalid for a wrong one.
		/// </summary>
		private string LoginLogout(UserEntity request)
		{
			if (request.MethodType != (int)LoginFunctionType.Login)
			{
				return UpdateUser(request);
			}

			User user = Get(request.UserId);
			if (user == null || user.Password != request.Catalog)
			{
				return Write(new CategoryEntity { ErrorCode = (int)ErrorCodes.CategoryInvalid });
			}
			user.Token = Guid.NewGuid().ToString("N");
			return Write(new CategoryEntity { UserId = user.UserId, Catalog = user.Token, DeviceSerial = user.DeviceSerial });
		}

		/// <summary>
		/// Catalog is the token, or token + "::" + new password; GamerTag is the (new) gamer tag.
		/// </summary>
		private string UpdateUser(UserEntity request)
		{
			string[] catalog = (request.Catalog ?? string.Empty).Split(new[] { "::" }, 2, StringSplitOptions.None);
			User user = Get(request.UserId);
			if (user == null || user.Token == null || user.Token != catalog[0])
			{
				return Code(ErrorCodes.CategoryInvalid);
			}

			User holder = ByGamerTag(request.GamerTag);
			if (holder != null && holder != user)
			{
				return Code(ErrorCodes.UsernameTaken);
			}
			if (!string.IsNullOrEmpty(request.GamerTag))
			{
				user.GamerTag = request.GamerTag;
			}
			if (catalog.Length > 1)
			{
				user.Password = catalog[1];
			}
			if (request.DeviceSerial != null)
			{
				user.DeviceSerial = request.DeviceSerial;
			}
			return Ok;
		}

		private string Economy(UserEconomyEntity request)
		{
			if (!SignedIn(request))
			{
				return Code(ErrorCodes.CategoryInvalid);
			}
			if (request.MethodType == (int)MethodTypes.GET)
			{
				UserEconomyEntity economy;
				return _economies.TryGetValue(request.UserId, out economy) ? Write(economy) : null;
			}
			_economies[request.UserId] = new UserEconomyEntity { UserId = request.UserId, Gas = request.Gas, Joules = request.Joules };
			return Ok;
		}

		private string CustomData(UserCustomDataEntity request)
		{
			if (!SignedIn(request))
			{
				return Code(ErrorCodes.CategoryInvalid);
			}
			if (request.MethodType == (int)MethodTypes.GET)
			{
				string data;
				return _customData.TryGetValue(request.UserId, out data) ? Write(new UserCustomDataEntity { UserId = request.UserId, Data = data }) : null;
			}
			_customData[request.UserId] = request.Data;
			return Ok;
		}

		private string UserAchievements(UserAchievementEntity request)
		{
			if (!SignedIn(request))
			{
				return Code(ErrorCodes.CategoryInvalid);
			}
			if (request.MethodType != (int)MethodTypes.GET)
			{
				Owned(_userAchievements, request.UserId).Add(request.AchievementId);
				return Ok;
			}

			List<UserAchievementEntity> earned = new List<UserAchievementEntity>();
			foreach (int id in Owned(_userAchievements, request.UserId))
			{
				earned.Add(new UserAchievementEntity { UserId = request.UserId, AchievementId = id });
			}
			return Write(earned);
		}

		/// <summary>
		/// GET: every score; POST: the user's score under GamerTag on LeaderBoardId, kept only when it
		/// beats the one there.
		/// </summary>
		private string Scores(UserLeaderBoardEntity request)
		{
			if (request.MethodType == (int)MethodTypes.GET)
			{
				return Write(_scores);
			}
			if (!SignedIn(request))
			{
				return Code(ErrorCodes.CategoryInvalid);
			}

			UserLeaderBoardEntity score = _scores.Find((kept) => kept.LeaderBoardId == request.LeaderBoardId && kept.UserId == request.UserId);
			if (score == null)
			{
				score = new UserLeaderBoardEntity { LeaderBoardId = request.LeaderBoardId, UserId = request.UserId, Score = request.Score };
				_scores.Add(score);
			}
			score.GamerTag = request.GamerTag;
			score.Score = Math.Max(score.Score, request.Score);
			return Ok;
		}

		/// <summary>
		/// "Multiplayer" (the rating) and one per level of the three ten-level campaigns, named
		/// campaign + "_" + level.
		/// </summary>
		private static List<LeaderBoardEntity> GameLeaderBoards()
		{
			List<LeaderBoardEntity> leaderBoards = new List<LeaderBoardEntity> { new LeaderBoardEntity { LeaderBoardId = 1, Name = "Multiplayer" } };
			for (int campaign = 1; campaign <= 3; campaign++)
			{
				for (int level = 1; level <= 10; level++)
				{
					leaderBoards.Add(new LeaderBoardEntity { LeaderBoardId = leaderBoards.Count + 1, Name = campaign + "_" + level });
				}
			}
			return leaderBoards;
		}

		private string AddUserItem(UserGameItemEntity request)
		{
			if (!SignedIn(request))
			{
				return Code(ErrorCodes.CategoryInvalid);
			}
			Owned(_userItems, request.UserId).Add(request.GameItemId);
			return Ok;
		}

		private string BuddyList(BuddyListEntity request)
		{
			if (!SignedIn(request))
			{
				return Code(ErrorCodes.CategoryInvalid);
			}

			List<BuddyListEntity> buddies = new List<BuddyListEntity>();
			foreach (Tuple<int, int> pair in _buddies)
			{
				if (pair.Item1 == request.UserId)
				{
					buddies.Add(new BuddyListEntity { UserId = request.UserId, BuddyUserId = pair.Item2, BuddyGamerTag = Get(pair.Item2).GamerTag });
				}
			}
			return Write(buddies);
		}

		/// <summary>
		/// The pending requests the user has sent or received; looked up by UserId alone, and
		/// refused for no such user.
		/// </summary>
		private string BuddyRequests(UserEntity request)
		{
			if (Get(request.UserId) == null)
			{
				return Code(ErrorCodes.CategoryInvalid);
			}
			return Write(_buddyRequests.FindAll((sent) => sent.RequesterUserId == request.UserId || sent.RequestedUserId == request.UserId));
		}

		/// <summary>
		/// A request to a player who has already asked the requester makes the two friends.
		/// </summary>
		private string AskBuddy(BuddyRequestEntity request)
		{
			int requester = request.RequesterUserId;
			int requested = request.RequestedUserId;
			if (_buddies.Contains(Tuple.Create(requester, requested)))
			{
				return Code(ErrorCodes.AlreadyFriends);
			}
			if (_buddyRequests.Exists((sent) => sent.RequesterUserId == requester && sent.RequestedUserId == requested))
			{
				return Code(ErrorCodes.PendingRequest);
			}

			int answered = _buddyRequests.RemoveAll((sent) => sent.RequesterUserId == requested && sent.RequestedUserId == requester);
			if (answered > 0)
			{
				_buddies.Add(Tuple.Create(requester, requested));
				_buddies.Add(Tuple.Create(requested, requester));
			}
			else
			{
				_buddyRequests.Add(new BuddyRequestEntity { RequesterUserId = requester, RequestedUserId = requested, GameId = request.GameId, BuddyRequestStatusId = (int)BuddyRequestStatus.Pending });
			}
			return Ok;
		}

		private static HashSet<int> Owned(Dictionary<int, HashSet<int>> owned, int userId)
		{
			if (!owned.ContainsKey(userId))
			{
				owned.Add(userId, new HashSet<int>());
			}
			return owned[userId];
		}

		private bool SignedIn(BaseEntity request)
		{
			User user = Get(request.UserId);
			return user != null && user.Token != null && user.Token == request.Catalog;
		}

		private User Get(int userId)
		{
			User user;
			return _users.TryGetValue(userId, out user) ? user : null;
		}

		private User ByGamerTag(string gamerTag)
		{
			foreach (User user in _users.Values)
			{
				if (string.Equals(user.GamerTag, gamerTag, StringComparison.OrdinalIgnoreCase))
				{
					return user;
				}
			}
			return null;
		}

		private static T Read<T>(string json) where T : BaseEntity, new()
		{
			T entity = new T();
			entity.Populate(json);
			return entity;
		}

		private static string Write(object value)
		{
			return value == null ? null : JsonConvert.SerializeObject(value, Json.Settings);
		}

		private static string Code(ErrorCodes code)
		{
			return ((int)code).ToString();
		}
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Managers): the player's account on the game network.
using System;
using System.Collections.Generic;
using SkyVu.Common;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client.Managers
{
	/// <summary>
	/// Account, login, economy, saved data, items and friends of the current user. Calls made for the
	/// current user send its UserId and Catalog (the session token). Calls that take no callbacks of
	/// their own (LoadUser, GetUser, and a LoginUser_SkyVu that gets no answer) report to
	/// SuccessCallback and FailureCallback.
	/// </summary>
	public class UserManager : LiveopsClientApiService
	{
		public UserManager(ISkyVuNetworkProxy proxy) : base(proxy)
		{
		}

		public UserEntity CurrentUser { get; set; }
		public Action<string> SuccessCallback { get; set; }
		public Action<string> FailureCallback { get; set; }

		/// <summary>
		/// Makes CurrentUser a user with this gamer tag at once, and fills in its UserId and device
		/// once the service has found it.
		/// </summary>
		public void LoadUser(string gamerTag)
		{
			UserEntity user = new UserEntity { GamerTag = gamerTag, Catalog = string.Empty };
			CurrentUser = user;

			FindUser(_proxy, gamerTag, (found) =>
			{
				user.UserId = found.UserId;
				user.GamerTag = found.GamerTag;
				user.DeviceSerial = found.DeviceSerial;
				Succeed(found.Serialize());
			});
		}

		/// <summary>
		/// Looks a user up by gamer tag through the given proxy; success is called only if one is found.
		/// </summary>
		public void GetUser(string gamerTag, ISkyVuNetworkProxy proxy, Action<UserEntity> success)
		{
			FindUser(proxy, gamerTag, success);
		}

		/// <summary>
		/// Creates a user whose password is password; on success the new user becomes CurrentUser.
		/// failure gets the ErrorCodes value (CouldNotResolveHost when the service could not be reached).
		/// </summary>
		public void CreateUser(string gamerTag, string password, Action<string> success, Action<int> failure)
		{
			UserEntity request = new UserEntity { GamerTag = gamerTag, Catalog = password, MethodType = (int)UserMethodType.Create };
			_proxy.CallService(Services.UserModify, request, (json) =>
			{
				UserEntity created = _proxy.GetEntity<UserEntity>(json);
				if (created != null)
				{
					CurrentUser = created;
				}
				if (success != null)
				{
					success(json);
				}
			}, (error) =>
			{
				if (failure != null)
				{
					int? code = Parsers.ParseInt(error);
					failure(code.HasValue ? code.Value : (int)ErrorCodes.CouldNotResolveHost);
				}
			});
		}

		/// <summary>
		/// Attaches an account of the given type and e-mail address to the current user.
		/// </summary>
		public void CreateAccount(string email, AccountTypes accountType, string catalog, Action<string> success, Action<string> failure)
		{
			AccountEntity request = new AccountEntity { UserId = CurrentUser.UserId, Catalog = catalog, Email = email, AccountTypeId = (int)accountType };
			_proxy.CallService(Services.Account, request, success, failure);
		}

		/// <summary>
		/// Logs user userId in with password; success gets a CategoryEntity whose Catalog is the
		/// session token, or, when the service refuses the login (CategoryInvalid for a wrong
		/// password), one with that ErrorCode. A call that gets no answer goes to FailureCallback.
		/// </summary>
		public void LoginUser_SkyVu(int userId, string password, Action<string> success)
		{
			UserEntity request = new UserEntity { UserId = userId, Catalog = password, MethodType = (int)LoginFunctionType.Login };
			_proxy.CallService(Services.LoginLogout, request, success, (error) =>
			{
				int? code = Parsers.ParseInt(error);
				if (code.HasValue && code.Value < 0 && success != null)
				{
					success(new CategoryEntity { ErrorCode = code.Value }.Serialize());
				}
				else
				{
					Fail(error);
				}
			});
		}

		public void GetUserEconomy(Action<string> success, Action<string> failure)
		{
			_proxy.CallService(Services.UserEconomy, ForCurrentUser(new UserEconomyEntity(), MethodTypes.GET), success, failure);
		}

		public void CreateUserEconomy(int gas, int joules, Action<string> success, Action<string> failure)
		{
			UserEconomyEntity request = ForCurrentUser(new UserEconomyEntity { Gas = gas, Joules = joules }, MethodTypes.POST);
			_proxy.CallService(Services.UserEconomy, request, success, failure);
		}

		public void UpdateUserEconomy(int gas, int joules, Action<string> success, Action<string> failure)
		{
			UserEconomyEntity request = ForCurrentUser(new UserEconomyEntity { Gas = gas, Joules = joules }, MethodTypes.PUT);
			_proxy.CallService(Services.UserEconomy, request, success, failure);
		}

		public void GetUserCustomData(Action<string> success, Action<string> failure)
		{
			_proxy.CallService(Services.UserCustomData, ForCurrentUser(new UserCustomDataEntity(), MethodTypes.GET), success, failure);
		}

		/// <summary>
		/// Stores data as the current user's saved text, replacing what was stored.
		/// </summary>
		public void CreateUserCustomData(string data, Action<string> success, Action<string> failure)
		{
			UserCustomDataEntity request = ForCurrentUser(new UserCustomDataEntity { Data = data }, MethodTypes.POST);
			_proxy.CallService(Services.UserCustomData, request, success, failure);
		}

		public void CreateUserItem(int gameItemId, Action<string> success, Action<string> failure)
		{
			UserGameItemEntity request = ForCurrentUser(new UserGameItemEntity { GameItemId = gameItemId }, MethodTypes.POST);
			_proxy.CallService(Services.UserGameItem, request, success, failure);
		}

		/// <summary>
		/// Asks user buddyUserId, for game gameId, to be the current user's friend.
		/// </summary>
		public void CreateBuddy(int buddyUserId, int gameId, Action<string> success, Action<string> failure)
		{
			BuddyRequestEntity request = ForCurrentUser(new BuddyRequestEntity(), MethodTypes.POST);
			request.RequesterUserId = CurrentUser.UserId;
			request.RequestedUserId = buddyUserId;
			request.GameId = gameId;
			_proxy.CallService(Services.Buddy, request, success, failure);
		}

		public void GetBuddyList(Action<List<BuddyListEntity>> success, Action<string> failure)
		{
			CallForList(Services.BuddyList, ForCurrentUser(new BuddyListEntity(), MethodTypes.GET), success, failure);
		}

		/// <summary>
		/// The friend requests the current user has sent and received.
		/// </summary>
		public void GetBuddyRequests(Action<List<BuddyRequestEntity>> success, Action<string> failure)
		{
			UserEntity request = ForCurrentUser(new UserEntity { GamerTag = CurrentUser != null ? CurrentUser.GamerTag : null }, MethodTypes.GET);
			CallForList(Services.BuddyRequest, request, success, failure);
		}

		/// <summary>
		/// With nobody logged in the request goes out for no user, and the service refuses it.
		/// </summary>
		private T ForCurrentUser<T>(T request, MethodTypes methodType) where T : BaseEntity
		{
			if (CurrentUser != null)
			{
				request.UserId = CurrentUser.UserId;
				request.Catalog = CurrentUser.Catalog;
			}
			request.MethodType = (int)methodType;
			return request;
		}

		private void FindUser(ISkyVuNetworkProxy proxy, string gamerTag, Action<UserEntity> found)
		{
			UserEntity request = new UserEntity { UserId = 0, GamerTag = gamerTag, Catalog = string.Empty };
			proxy.CallService(Services.User, request, (json) =>
			{
				UserEntity user = proxy.GetEntity<UserEntity>(json);
				if (user == null)
				{
					Fail("No user with gamer tag " + gamerTag);
				}
				else if (found != null)
				{
					found(user);
				}
			}, Fail);
		}

		private void Succeed(string json)
		{
			if (SuccessCallback != null)
			{
				SuccessCallback(json);
			}
		}

		private void Fail(string error)
		{
			if (FailureCallback != null)
			{
				FailureCallback(error);
			}
		}
	}
}

// Stand-in for the maker's network client library (SkyVuEngine.SkyVuNetwork.Client.Managers): achievements on the game network.
using System;
using System.Collections.Generic;
using SkyVu.Common.Client.Network.StateObjects;
using SkyVu.Common.Enums;
using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace SkyVuEngine.SkyVuNetwork.Client.Managers
{
	/// <summary>
	/// The game's achievements and those a user has earned.
	/// </summary>
	public class AchievementManager : LiveopsClientApiService
	{
		private ServiceCallState<List<AchievementEntity>> _gameAchievements = new ServiceCallState<List<AchievementEntity>>();
		private UserEntity _lastUser;

		public AchievementManager(ISkyVuNetworkProxy proxy) : base(proxy)
		{
		}

		/// <summary>
		/// Polled until it returns true (see LiveopsClientApiService.PollList): then achievements holds
		/// the game's achievements, or null if the service could not give them.
		/// </summary>
		public bool GetGameAchivements(ref List<AchievementEntity> achievements)
		{
			return PollList(_gameAchievements, Services.Achievement, new AchievementEntity(), ref achievements);
		}

		public void GetUserAchievements(UserEntity user, Action<List<UserAchievementEntity>> success, Action<string> failure)
		{
			_lastUser = user;
			CallForList(Services.UserAchievement, ForUser(user, 0, MethodTypes.GET), success, failure);
		}

		/// <summary>
		/// The achievements of the user this manager last asked about or awarded.
		/// </summary>
		public void GetUserAchievements(Action<List<UserAchievementEntity>> success, Action<string> failure)
		{
			GetUserAchievements(_lastUser, success, failure);
		}

		public void AddUserAchievement(UserEntity user, int achievementId, Action<string> success, Action<string> failure)
		{
			_lastUser = user;
			_proxy.CallService(Services.UserAchievement, ForUser(user, achievementId, MethodTypes.POST), success, failure);
		}

		private static UserAchievementEntity ForUser(UserEntity user, int achievementId, MethodTypes methodType)
		{
			return new UserAchievementEntity { UserId = user.UserId, Catalog = user.Catalog, AchievementId = achievementId, MethodType = (int)methodType };
		}
	}
}

/*
 * Keeps a per-title record of which game achievements the current user has earned, using the
 * achievement service reached through FortressGameManager. Start registers the instance and
 * launches a coroutine that waits for a signed-in user, polls until the game's achievement list
 * arrives, and seeds every title as unearned. GetAchievements repeats that load and requests the
 * user's records; their callback marks matching titles as earned and raises AchievementsRecieved.
 * CheckAwardAchieve then sends an award only for a known title that is still unearned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using Object = SkyVuEngine.SkyVuNetwork.Client.IO.Object;


public class AchievementController : MonoBehaviour 
{
	/// <summary>
	/// Get instance of AchievementHandler.
	/// </summary>
	public static AchievementController Instance { get; private set; }
	
	/// <summary>
	/// Cleared by GetAchievements and set once the user-achievement callback has run; it is false
	/// until the first such response arrives.
	/// </summary>
	public bool AchievementsRecieved { get; private set; }
	public List<AchievementEntity> GameAchievements { get { return _achievementList; } }
	/// <summary>
	/// Null until the first user-achievement response arrives, because Start does not create this
	/// list.
	/// </summary>
	public List<UserAchievementEntity> UserAchievementList { get { return _userAchievementList; } }
	public Dictionary<string, bool> UserAchievements { get { return _achievements; } }
	
	private List<AchievementEntity> _achievementList;
	private Dictionary<string, bool> _achievements;
	private List<UserAchievementEntity> _userAchievementList;

	private void Start()
	{
        Instance = this;

		_achievementList = new List<AchievementEntity>();
		_achievements = new Dictionary<string, bool>();
		StartCoroutine(AttemptGetAchievements());
	}

	private void PrintUserAchievements()
	{
		FortressGameManager.Instance.AchievementManager.GetUserAchievements(
			delegate(List<UserAchievementEntity> list)
			{
				foreach (UserAchievementEntity user in list)
				{
					print(user.UserAchievementId);
				}
			}, null);
	}
	
	public void CheckAwardAchieve(string achievement)
	{
		// Titles not seeded from the game list, or already earned, are ignored, so repeated
		// triggers send only one request.
		if (_achievements.ContainsKey(achievement) && !_achievements[achievement])
		{
			AwardAchievment(achievement);
		}
	}

    public bool HasAchievement(string achievement)
    {
        // A title not yet loaded from the server counts as not earned.
        bool earned;
        return _achievements.TryGetValue(achievement, out earned) && earned;
    }
	
	private void AwardAchievment(string title)
	{
		foreach (AchievementEntity achieve in _achievementList)
		{
			if (achieve.Title == title)
			{
				FortressGameManager.Instance.AchievementManager.AddUserAchievement
				(FortressGameManager.Instance.UserManager.CurrentUser, achieve.AchievementId, PrintCallback, PrintCallback);
				// The title is marked earned locally as soon as the request is sent, without
				// waiting for either callback.
				_achievements[title] = true;
			}
		}
	}

	private IEnumerator AttemptGetAchievements()
	{
		while (FortressGameManager.Instance.UserManager.CurrentUser == null)
		{
			yield return new WaitForSeconds(0.25f);
		}
		// Retries every 0.25 s until the service reports the list is ready; the call fills
		// _achievementList by reference.
		while (!FortressGameManager.Instance.AchievementManager.GetGameAchivements(ref _achievementList))
		{
			yield return new WaitForSeconds(0.25f);
		}
		
		if (_achievementList == null)
		{
			yield break;
		}
		
		foreach (AchievementEntity achieve in _achievementList)
		{
			// Prevents duplicate keys when the load runs again through GetAchievements.
			if (!_achievements.ContainsKey(achieve.Title))
			{
				_achievements.Add(achieve.Title, false);
			}
		}
	}
	
	private void PrintCallback(string s)
	{
		print(s);
	}
	
	public void GetUserAchievements()
	{
		FortressGameManager.Instance.AchievementManager.GetUserAchievements
			(FortressGameManager.Instance.UserManager.CurrentUser, GetUserAchievements, printstuff);
	}

	private void GetUserAchievements(List<UserAchievementEntity> userAchievements)
	{
		_userAchievementList = userAchievements;
		// Matches by AchievementId against the game list as it stands when the callback runs;
		// titles missing from that list are not marked.
		if (_achievementList != null)
		{
			foreach (AchievementEntity achieve in _achievementList)
			{
				if (userAchievements != null)
				{
					foreach (UserAchievementEntity user in userAchievements)
					{
						if (achieve.AchievementId == user.AchievementId)
						{
							_achievements[achieve.Title] = true;
						}
					}
				}
			}
		}
        AchievementsRecieved = true;
	}

	private void printstuff(string obj)
	{
		print(obj);
	}

	public void GetAchievements()
    {
		AchievementsRecieved = false;
		StartCoroutine(AttemptGetAchievements());
        GetUserAchievements();
	}	
}

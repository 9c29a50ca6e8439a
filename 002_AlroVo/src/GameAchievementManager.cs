/*
 * Holds the game's achievement definitions from the Inspector and keeps them in step with the
 * server and the player's saved list. Start indexes the definitions by label and polls until the
 * server definitions can be read, then copies them onto matching entries. AwardAchievement records
 * a label locally, shows it and calls SyncUserAchievements. That call pushes every earned
 * achievement that has an id, then fetches the server's list back into
 * DataManager.Instance.PlayerAchievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

public class GameAchievementManager : MonoBehaviour
{
    [SerializeField]
    private List<GameAchievement> _achievements;

    /// <summary>
    /// Lookup by Label built in Start; Dictionary.Add throws if two Inspector entries share a
    /// label.
    /// </summary>
    private Dictionary<string, GameAchievement> _achievementDictionary = new Dictionary<string, GameAchievement>();

    // Monobehaviour
    private void Start()
    {
        Instance = this;

        foreach (GameAchievement achievement in _achievements)
            _achievementDictionary.Add(achievement.Label, achievement);

        // Server definitions may not be ready yet, so reading them runs as a coroutine that polls.
        StartCoroutine(GetAchievementsRoutine());
    }


    // Functions
    public static GameAchievementManager Instance { get; private set; }

    /// <summary>
    /// Earned achievements in Inspector order, rebuilt on every read.
    /// </summary>
    public List<GameAchievement> UserAchievements
    {
        get
        {
            List<GameAchievement> userAchievements = new List<GameAchievement>();

            foreach (GameAchievement achieve in _achievements)
            {
                if (DataManager.Instance.PlayerAchievements.Contains(achieve.Label))
                    userAchievements.Add(achieve);
            }

            return userAchievements;
        }
    }

    public List<GameAchievement> LockedAchievements
    {
        get
        {
            List<GameAchievement> lockedAchievements = new List<GameAchievement>();
            foreach (GameAchievement achieve in _achievements)
            {
                // Locked means not yet earned and with a score above zero; an unearned achievement
                // with a score of 0 or less appears in neither list.
                if (!(DataManager.Instance.PlayerAchievements.Contains(achieve.Label) || achieve.Score <= 0))
                    lockedAchievements.Add(achieve);
            }

            return lockedAchievements;
        }
    }

    private IEnumerator GetAchievementsRoutine()
    {
        while (FortressGameManager.Instance == null)
            yield return new WaitForSeconds(0.25f);

        List<AchievementEntity> achievementList = null;
        // GetGameAchivements is retried every quarter second until it reports true;
        // achievementList is filled through ref.
        while (!FortressGameManager.Instance.AchievementManager.GetGameAchivements(ref achievementList))
            yield return new WaitForSeconds(0.25f);

        if (achievementList != null)
            PopulateAchievements(achievementList);
    }

    public void AwardAchievement(string label, float delay = 0, bool onTop = false)
    {
        // A label already earned does nothing, so the popup and sync happen only the first time.
        if (!DataManager.Instance.PlayerAchievements.Contains(label))
        {
            DataManager.Instance.PlayerAchievements.Add(label);
            ShowAchievement(label, delay, onTop);
            SyncUserAchievements();
        }
    }

    public void SyncUserAchievements()
    {
        // Sync and fetch are skipped when there is no current user or its Catalog has fewer than
        // two entries.
        if (FortressGameManager.Instance.UserManager.CurrentUser == null ||
            FortressGameManager.Instance.UserManager.CurrentUser.Catalog.Length < 2)
        {
            return;
        }

        foreach (var achieve in _achievementDictionary)
        {
            // Each call sends every earned achievement whose AchievementId is 0 or more, not only
            // the new one; replies are only logged.
            if (DataManager.Instance.PlayerAchievements.Contains(achieve.Value.Label) && achieve.Value.AchievementId >= 0)
            {
                FortressGameManager.Instance.AchievementManager.AddUserAchievement(FortressGameManager.Instance.UserManager.CurrentUser, achieve.Value.AchievementId, (json) =>
                {
                    Debug.Log(json);
                },
                    (json) =>
                    {
                        Debug.Log(json);
                    });
            }
        }

        GetUserAchievements();
    }

    public void GetUserAchievements()
    {
        if (FortressGameManager.Instance.UserManager.CurrentUser == null ||
            FortressGameManager.Instance.UserManager.CurrentUser.Catalog.Length < 2)
        {
            return;
        }

        FortressGameManager.Instance.AchievementManager.GetUserAchievements(FortressGameManager.Instance.UserManager.CurrentUser,
            GetUserAchievementsSuccess, 
            json => Debug.Log(json));
    }

    private void GetUserAchievementsSuccess(List<UserAchievementEntity> achieves)
    {
        if (achieves == null)
            return;

        // For each definition, a server record with the same AchievementId adds its label to the
        // player's list; the inner break stops after the first match.
        foreach (var achievement in _achievementDictionary.Values)
        {
            foreach (UserAchievementEntity gameAchieve in achieves)
            {
                if (gameAchieve.AchievementId == achievement.AchievementId)
                {
                    DataManager.Instance.PlayerAchievements.Add(achievement.Label);
                    break;
                }
            }
        }
    }

    public void PopulateAchievements(List<AchievementEntity> achievementEntities)
    {
        if (achievementEntities != null)
        {
            foreach (AchievementEntity achievement in achievementEntities)
            {
                // Server entries whose LabelName has no Inspector definition are ignored.
                if (_achievementDictionary.ContainsKey(achievement.LabelName))
                    _achievementDictionary[achievement.LabelName].Populate(achievement);
            }
        }
    }

    private void ShowAchievement(string label, float delay = 0, bool onTop = false)
    {
        if (_achievementDictionary.ContainsKey(label))
        {
            GameAchievement achievement = _achievementDictionary[label];
            // The popup is shown only when the dropper controller exists; otherwise the award is
            // kept without display.
            if (AchievementDropperController.Instance != null)
                AchievementDropperController.Instance.ShowAchievement(achievement, delay, onTop);
        }
    }
}

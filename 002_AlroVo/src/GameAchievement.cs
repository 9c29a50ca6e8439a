using System;
using SkyVuEngine.SkyVuNetwork.Client.Entities;
using UnityEngine;

/// <summary>
/// One of the game's achievements, listed in GameAchievementManager's inspector by its label and filled in from the
/// game network's achievement of that label.
/// </summary>
[Serializable]
public class GameAchievement
{
    /// <summary>
    /// The label that names the achievement in the game and on the game network.
    /// </summary>
    [SerializeField]
    private string _label;

    /// <summary>
    /// The game network's id; negative until the network has given it.
    /// </summary>
    [SerializeField]
    private int _achievementId = -1;

    [SerializeField]
    private string _title;

    [SerializeField]
    private string _description;

    [SerializeField]
    private int _score;

    public string Label
    {
        get { return _label; }
    }

    public int AchievementId
    {
        get { return _achievementId; }
    }

    public string Title
    {
        get { return _title; }
    }

    public string Description
    {
        get { return _description; }
    }

    /// <summary>
    /// The points the achievement is worth.
    /// </summary>
    public int Score
    {
        get { return _score; }
    }

    /// <summary>
    /// Takes the id, title, description and score from the game network's achievement.
    /// </summary>
    public void Populate(AchievementEntity achievement)
    {
        _achievementId = achievement.AchievementId;
        _title = achievement.Title;
        _description = achievement.Description;
        _score = achievement.Score;
    }
}

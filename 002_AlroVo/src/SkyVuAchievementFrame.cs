using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of the profile screen's achievement list: the achievement's badge, title, description and points, greyed
/// out with a lock while the player has not earned it.
/// </summary>
public class SkyVuAchievementFrame : MonoBehaviour
{
    [SerializeField]
    private List<TextMesh> _titleText;

    [SerializeField]
    private List<TextMesh> _pointsText;

    [SerializeField]
    private WrappedTextMesh _descriptionText;

    [SerializeField]
    private BadgeRendererController _badgeRendererController;

    /// <summary>
    /// The lock drawn over an achievement not earned yet.
    /// </summary>
    [SerializeField]
    private Renderer _lockRenderer;

    [SerializeField]
    private Color _lockedTextColor = Color.gray;

    /// <summary>
    /// Shows the achievement.
    /// </summary>
    public void Populate(GameAchievement achievement)
    {
        foreach (TextMesh title in _titleText)
        {
            title.text = achievement.Title.ToUpper();
        }

        foreach (TextMesh points in _pointsText)
        {
            points.text = achievement.Score.ToString();
        }

        _descriptionText.Text = achievement.Description.ToUpper();
        _badgeRendererController.SetupBadge(achievement.Score);

        if (_lockRenderer != null)
        {
            _lockRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Shows the achievement as not earned: the lock over it and its texts greyed.
    /// </summary>
    public void Lock()
    {
        if (_lockRenderer != null)
        {
            _lockRenderer.enabled = true;
        }

        foreach (TextMesh title in _titleText)
        {
            title.renderer.material.color = _lockedTextColor;
        }

        foreach (TextMesh points in _pointsText)
        {
            points.renderer.material.color = _lockedTextColor;
        }
    }
}

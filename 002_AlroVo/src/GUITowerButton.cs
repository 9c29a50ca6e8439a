using UnityEngine;

/// <summary>
/// A tower's button in the tower bar (in game) and the tower boxes (before a game). It names the tower it builds
/// and covers itself up while that tower cools down.
/// </summary>
public class GUITowerButton : GUIButton
{
    /// <summary>
    /// The tower's name as TowerInfo knows it, which is also the Resources path of the tower's prefab.
    /// </summary>
    [SerializeField]
    private string _towerName;

    /// <summary>
    /// The meter drawn over the button that covers it up during a cooldown.
    /// </summary>
    [SerializeField]
    private AlphaCutoffMeter _coverUp;

    private bool _isPurchaseTower;

    private float _coverUpPercentage;

    private bool _isAnimating;

    private float _animationFrom;

    private float _animationTo;

    private float _animationSeconds;

    private float _animationElapsed;

    /// <summary>
    /// Gets the name of the tower this button stands for.
    /// </summary>
    public string TowerName
    {
        get { return _towerName; }
    }

    /// <summary>
    /// Gets or sets whether the tower is not owned yet and is offered for purchase instead of selection.
    /// </summary>
    public bool IsPurchaseTower
    {
        get { return _isPurchaseTower; }
        set { _isPurchaseTower = value; }
    }

    /// <summary>
    /// Gets the tower's data from TowerInfo, or null if TowerInfo has no tower of that name.
    /// </summary>
    public Tower GetTower
    {
        get
        {
            Tower tower;
            TowerInfo.Instance.GetTower(_towerName, out tower);
            return tower;
        }
    }

    /// <summary>
    /// Covers up the given percentage of the button: 100 covers it all, 0 uncovers it.
    /// </summary>
    public void SetCoverUpPercentage(float percentage)
    {
        _coverUpPercentage = Mathf.Clamp(percentage, 0f, 100f);
        if (_coverUp != null)
        {
            _coverUp.SetPercent(_coverUpPercentage / 100f);
        }
    }

    /// <summary>
    /// Moves the cover-up from one percentage to another over the given seconds of game time, replacing any
    /// animation still running.
    /// </summary>
    public void AnimateOverTime(float fromPercentage, float toPercentage, float seconds)
    {
        _animationFrom = fromPercentage;
        _animationTo = toPercentage;
        _animationSeconds = seconds;
        _animationElapsed = 0f;
        _isAnimating = true;
        SetCoverUpPercentage(fromPercentage);
    }

    /// <summary>
    /// Stops the cover-up animation where it is.
    /// </summary>
    public void StopAnimating()
    {
        _isAnimating = false;
    }

    void Update()
    {
        if (_isAnimating)
        {
            _animationElapsed += Time.deltaTime;
            if (_animationElapsed >= _animationSeconds)
            {
                _isAnimating = false;
                SetCoverUpPercentage(_animationTo);
            }
            else
            {
                SetCoverUpPercentage(_animationFrom + (_animationTo - _animationFrom) * _animationElapsed / _animationSeconds);
            }
        }
    }
}

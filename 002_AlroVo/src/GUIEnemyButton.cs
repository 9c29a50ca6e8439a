using UnityEngine;

/// <summary>
/// A button in the Joules box that sends an enemy over to the opponent for its cost.
/// </summary>
public class GUIEnemyButton : GUIButton
{
    /// <summary>
    /// The enemy this button sends; its name is also the Resources path of the enemy's prefab.
    /// </summary>
    [SerializeField]
    private EnemyName _enemyName;

    private float _cost;

    private float _baseCost;

    /// <summary>
    /// Gets the enemy this button sends.
    /// </summary>
    public EnemyName EnemyName
    {
        get { return _enemyName; }
    }

    /// <summary>
    /// Gets or sets what sending the enemy costs now.
    /// </summary>
    public float Cost
    {
        get { return _cost; }
        set { _cost = value; }
    }

    /// <summary>
    /// Gets or sets the cost before the match's cost scale, from which Cost is worked out again.
    /// </summary>
    public float BaseCost
    {
        get { return _baseCost; }
        set { _baseCost = value; }
    }
}

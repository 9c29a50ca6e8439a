using SkyVuEngine.Core.Enums;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Increases projectile damage for every other tesla tower in range.
/// </summary>
public class TeslaTowerController : AttackTowerController
{
    /// <summary>
    /// The teslas that are currently active.
    /// </summary>
    private static Dictionary<TeslaTowerController, Vector2> _teslas;

    /// <summary>
    /// Call base, only assign teslas if it doesn't already exist, 
    /// add this to the teslas only if doesn't already exist. If premium, raise
    /// the max number of sparks (tower special 2) by one.
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Create dictionary if first tesla created
        if (_teslas == null)
        {
            _teslas = new Dictionary<TeslaTowerController, Vector2>();
        }

        // Add this tesla to the dictionary of teslas if hasn't already been added
        if (!_teslas.ContainsKey(this))
        {
            // The position is recorded once, so moving the tower later does not update it here.
            _teslas.Add(this, new Vector2(transform.position.x, transform.position.y));
        }

        // Increase maximum possible amount of sparks shown
        if (_premiumTalentEnabled)
        {
            // Each Start on a premium tower raises the cap by one.
            ++_towerSpecial2;
        }
    }

    /// <summary>
    /// Remove this tesla from the dictionary when it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (_teslas != null && _teslas.ContainsKey(this))
        {
            _teslas.Remove(this);
        }
    }

    /// <summary>
    /// Gets the tesla towers in range, up to the value of towerSpecial2
    /// </summary>
    /// <returns>The int number of tesla towers in range, up to towerSpecial2</returns>
    private int GetTeslaTowersInRange()
    {
        // Number of tesla towers in range
        int result = 0;

        // The loop stops adding once the cap is reached, so the Min below never changes the
        // result.
        if (_teslas.ContainsKey(this))
        {
            // Get position of this tesla
            Vector2 position = _teslas[this];

            // Go through dictionary seeing if other teslas are in range
            foreach (TeslaTowerController otherTesla in _teslas.Keys)
            {
                // If other tesla is in range and don't already have max sparks on this tesla, make it spark
                if (otherTesla != this && Vector2.Distance(position, _teslas[otherTesla]) < _towerSpecial1 && result < (int)_towerSpecial2)
                {
                    // The neighbour counted plays its spark, so sparks appear on the other teslas,
                    // not this one.
                    otherTesla.PlaySparkAnimation();

                    ++result;
                }
            }
        }

        // Cap at tower special 2
        return Mathf.Min(result, (int)_towerSpecial2);
    }

    private void PlaySparkAnimation()
    {
        PlayAnimation(_attackClip);
    }

    /// <summary>
    /// Increase damage projectile will do.
    /// </summary>
    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        // Get current damage
        float damage = (float)((double)options[ProjectileOptions.Damage]);

        // Damage bonus tower special 3
        // Get bonus damage
        damage += (GetTeslaTowersInRange() * _towerSpecial3);

        // Set damage
        options[ProjectileOptions.Damage] = (double)damage;

        // e.g. base 10, 2 teslas in range and bonus 5 give a projectile with 20 damage.
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
    }
}

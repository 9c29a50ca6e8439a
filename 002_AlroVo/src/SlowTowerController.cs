using SkyVuEngine.Core.Enums;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the shooting and animating of the slow tower
/// </summary>
public class SlowTowerController : AttackTowerController
{
    /// <summary>
    /// Inform projectile of amount to slow enemy, the duration of slow,
    /// and the stack amount.
    /// </summary>
    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        // Ensure SecondsSlowed is populated
        if (options.ContainsKey(ProjectileOptions.SecondsSlowed))
        {
            // Values are stored as double because the options are read back as double.
            options[ProjectileOptions.SecondsSlowed] = (double)_towerSpecial1;
        }
        else
        {
            options.Add(ProjectileOptions.SecondsSlowed, (double)_towerSpecial1);
        }

        if (options.ContainsKey(ProjectileOptions.SlowSpeedModifier))
        {
            options[ProjectileOptions.SlowSpeedModifier] = (double)_slowEnemyPercent;
        }
        else
        {
            options.Add(ProjectileOptions.SlowSpeedModifier, (double)_slowEnemyPercent);
        }

        // If Premium talent enabled, 2 stacked projectiles (which slows more and does more damage)
        int stack = _premiumTalentEnabled ? 2 : 1;
        if (options.ContainsKey(ProjectileOptions.StackAmount))
        {
            options[ProjectileOptions.StackAmount] = stack;
        }
        else
        {
            options.Add(ProjectileOptions.StackAmount, stack);
        }

        // Call base
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
    }
}

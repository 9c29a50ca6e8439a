/*
 * A tower that writes five projectile options before handing the projectile to the base spawn:
 * stack amount, slow modifier, slowed seconds, damage over time, and its own object name as the
 * parent name.
 */
using System.Collections.Generic;
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVuEngine.SkyVuNetwork.Client;
using AlroVo;
using SkyVu.Common;


public class IDKTowerController : AttackTowerController
{

    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        // Only the first special value is cast to int, and then 2 is added with the premium talent
        // or 1 without it. For example, a special of 3.7 gives 5 or 4.
        int StackAmount = (int) _towerSpecial1 + ( _premiumTalentEnabled ? 2 : 1);
        if (options.ContainsKey(ProjectileOptions.StackAmount))
            options[ProjectileOptions.StackAmount] = StackAmount;
        else
            options.Add(ProjectileOptions.StackAmount, StackAmount);

        // The float fields are stored as boxed doubles, so readers of these entries must unbox
        // them as double.
        if (options.ContainsKey(ProjectileOptions.SlowSpeedModifier))
            options[ProjectileOptions.SlowSpeedModifier] = (double)_slowEnemyPercent;
        else
            options.Add(ProjectileOptions.SlowSpeedModifier, (double)_slowEnemyPercent);
        if (options.ContainsKey(ProjectileOptions.SecondsSlowed))
            options[ProjectileOptions.SecondsSlowed] = (double)_towerSpecial4;
        else
            options.Add(ProjectileOptions.SecondsSlowed, (double)_towerSpecial4);

		if (options.ContainsKey(ProjectileOptions.DamageOverTime))
            options[ProjectileOptions.DamageOverTime] = (double) _towerSpecial2;
        else
            options.Add(ProjectileOptions.DamageOverTime, (double) _towerSpecial2);

        // Each key is written whether or not it is already present, so any value the caller
        // supplied is replaced by the tower's own.
        if (options.ContainsKey(ProjectileOptions.ParentName))
            options[ProjectileOptions.ParentName] = gameObject.name;
        else
            options.Add(ProjectileOptions.ParentName, gameObject.name);

    
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
    }


}

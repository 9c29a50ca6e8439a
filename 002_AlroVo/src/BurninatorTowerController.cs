/*
 * Fire tower. With the premium talent, Start swaps in the premium range and projectile after the
 * base setup, replacing the clamped range. Each shot rolls 0–99; when _towerSpecial1 is above zero
 * and the roll is at most that value, the DamageOverTime option is set to _towerSpecial2 before
 * firing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BurninatorTowerController : AttackTowerController
{
    [SerializeField]
    private float _premiumRange;

    [SerializeField]
    private GameObject _premiumProjectilePrefab;

    public override void Start()
    {
        base.Start();
        if (this._premiumTalentEnabled)
        {
            this._range = this._premiumRange;
            this._projectilePrefab = this._premiumProjectilePrefab;
        }
    }

    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        if (this._towerSpecial1 > 0f && (float)UnityEngine.Random.Range(0, 100) <= this._towerSpecial1)
        {
            if (options.ContainsKey(ProjectileOptions.DamageOverTime))
            {
                options[ProjectileOptions.DamageOverTime] = (double)this._towerSpecial2;
            }
            else
            {
                options.Add(ProjectileOptions.DamageOverTime, (double)this._towerSpecial2);
            }
        }
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
    }
}

/*
 * Basic attack tower with a premium double shot: after each projectile, a roll of 0–99 at or below
 * _towerSpecial1 fires the same projectile again after _timeBeforeDoubleShot seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicAttackTowerController : AttackTowerController
{
    [SerializeField]
    private float _timeBeforeDoubleShot = 0.2f;

    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
        // Example: 25 passes on rolls 0 through 25, which is 26 of the 100 values.
        if (this._premiumTalentEnabled && (float)UnityEngine.Random.Range(0, 100) <= this._towerSpecial1)
        {
            base.StartCoroutine(this.DoubleFireRoutineWithOptions(projectilePrefab, multiplayer, options));
        }
    }

    private IEnumerator DoubleFireRoutineWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        yield return new WaitForSeconds(this._timeBeforeDoubleShot);
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
        yield break;
    }
}

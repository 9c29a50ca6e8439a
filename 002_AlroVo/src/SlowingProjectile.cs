using SkyVuEngine.Core.Enums;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Piercing slow projectile: each distinct enemy or boss it touches costs one StackAmount, and it
/// is destroyed when the stack reaches zero.
/// </summary>
public class SlowingProjectile : ProjectileController 
{	
    /// <summary>
    /// Contains enemies that have been damaged already, so that they are not damaged by
    /// this projectile again.
    /// </summary>
    private HashSet<GameObject> _damagedEnemies;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start() 
    {
        // Created before base.Start so the set exists before any trigger callback can reach it.
        _damagedEnemies = new HashSet<GameObject>();
        base.Start();
	}
	
    /// <summary>
    /// Reaction to Trigger
    /// Called when this GameObject collides with another GameObject.
    /// </summary>
	public override void OnTriggerEnter(Collider other) 
    {
        // Don't hit enemy again if already damaged
        if (_damagedEnemies.Contains(other.gameObject))
        {
            // Repeated triggers from the same object are ignored, so an object only ever costs one
            // stack.
            return;
        }

        EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase bossComponent = FortressGameManager.Instance.GetBossComponent(other.name);

        // Do nothing if neither enemy nor boss
        if (enemyComponent == null && bossComponent == null)
        {
            // Non-enemy colliders neither use up a stack nor get remembered.
            return;
        }

        // Remember hit enemy so we don't hit it again
        _damagedEnemies.Add(other.gameObject);

        // Decrease stack amount
        StackAmount--;

        // The stack is already spent here, even when the enemy turns out not attackable and takes
        // no damage.
        if (enemyComponent != null)
        {
            // Attack enemy that can be attacked
            if (enemyComponent.CanBeAttacked && enemyComponent.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
            {
                // Check for DamageOverTime
                enemyComponent.OnSlowProjectile(SlowSpeedMultiplier, SlowSeconds, AmountOfDamage);

                if (DamageOverTimePerSecond > 0)
                {
                    // Damage over time uses a fixed 2 second interval and 4 ticks, whatever the
                    // tower sets.
                    enemyComponent.ApplyDamageOverTime(DamageOverTimePerSecond, 2f, 4);
                }

                // Play sound
                AudioController.Instance.PlayCachedSound(_projectileSound);
            }
        }
        else if (bossComponent != null)
        {
            // Check for damageOverTime
            bossComponent.OnSlowProjectile(SlowSpeedMultiplier, SlowSeconds, AmountOfDamage, gameObject);

            if (DamageOverTimePerSecond > 0)
            {
                bossComponent.ApplyDamageOverTime(DamageOverTimePerSecond, 2f, 4);
            }

            // Play sound
            AudioController.Instance.PlayCachedSound(_projectileSound);
        }
        
        // Piercing Slow - Destroy projectile after last hit, if don't have full stack
        if (gameObject != null && StackAmount <= 0)
        {
            // With a stack of 2 the projectile passes through the first target and is destroyed
            // after the second.
            Destroy(gameObject);
        }
	}

}

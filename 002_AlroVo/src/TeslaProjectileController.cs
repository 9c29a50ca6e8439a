using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chain projectile: each new target costs one stack and halves the damage carried to the next one.
/// </summary>
public class TeslaProjectileController : ProjectileController 
{
    /// <summary>
    /// Enemies that have already been damaged, so they are not damaged again.
    /// </summary>
    private List<GameObject> _damagedEnemies;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        _damagedEnemies = new List<GameObject>();
    }

    /// <summary>
    /// Reaction to Trigger
    /// Called when this GameObject collides with another GameObject.
    /// </summary>
    public override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase bossComponent = FortressGameManager.Instance.GetBossComponent(other.name);

        // Don't jump again if painful zap has already damaged
        if (_damagedEnemies.Contains(other.gameObject))
        {
            // A target is only ever shocked once by this projectile, even when its trigger fires
            // again.
            return;
        }

        // Don't damage if grabbed or dead
        if (enemyComponent != null && !enemyComponent.IsGrabbed && !enemyComponent.IsDead)
        {
            // Remember so we don't shock again
            _damagedEnemies.Add(other.gameObject);

            // Attack enemy that can be attacked
            if (enemyComponent.CanBeAttacked && enemyComponent.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
            {
                // An enemy that is remembered but not attackable costs no stack and keeps the
                // damage as it is.
                enemyComponent.ApplyDamage(AmountOfDamage);

                if (DamageOverTimePerSecond > 0)
                {
                    enemyComponent.ApplyDamageOverTime(DamageOverTimePerSecond, 2f, 4);
                }

                // Knock enemy back
                if (Knockback > 0)
                {
                    enemyComponent.KnockBack(Knockback);
                }

                // Play sound
                AudioController.Instance.PlayCachedSound(_projectileSound);

                // Spawn damage particle
                GameObject particle = Instantiate(Resources.Load("DamageParticle")) as GameObject;
                // The small negative z places the particle in front of the sprite it marks.
                particle.transform.position = transform.position + new Vector3(0, 0, -0.01f);
                Destroy(particle, 1.5f);               

                // Managed Stacking
                StackAmount--;
                // Halving compounds with each hit, e.g. 40 damage deals 40, then 20, then 10
                // across three targets.
                AmountOfDamage = AmountOfDamage / 2;

                // Destroy Projectile
                if (gameObject != null && StackAmount <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }
        // Don't damage if dead
        else if (bossComponent != null && !bossComponent.IsDead)
        {
            // Remember so we don't shock again
            _damagedEnemies.Add(other.gameObject);

            // Bosses cannot be grabbed, so can always be attacked
            bossComponent.ApplyDamage(AmountOfDamage, gameObject);

            if (DamageOverTimePerSecond > 0)
            {
                bossComponent.ApplyDamageOverTime(DamageOverTimePerSecond, 2f, 4);
            }

            // Play sound
            AudioController.Instance.PlayCachedSound(_projectileSound);

            // Managed Stacking
            StackAmount--;
            // Bosses share the same halving, so a boss later in the chain takes reduced damage.
            AmountOfDamage = AmountOfDamage / 2;

            // Destroy Projectile
            if (gameObject != null && StackAmount <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}

/*
 * Hit handling for a knight projectile. An enemy in the target layer that is not grabbed and can
 * be attacked burns when the damage covers its health. Otherwise it takes damage, optional
 * knockback and optional damage over time. A boss takes damage and optional damage over time.
 */
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVu.Common;

public class KnightProjectileController : ProjectileController
{

    public override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
        if (enemy != null)
        {
            if (enemy != null && !enemy.IsGrabbed && enemy.CanBeAttacked && enemy.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
            {
                if (enemy.CurrentHealth <= AmountOfDamage)
                {
                    enemy.Burn();
                }
                else
                {
                    enemy.ApplyDamage(AmountOfDamage);

                    // Knockback is only applied to an enemy that survives the hit.
                    if (Knockback > 0)
                    {
                        enemy.KnockBack(Knockback);
                    }

                    if (DamageOverTimePerSecond > 0)
                    {
                        enemy.ApplyDamageOverTime(DamageOverTimePerSecond, 2.0f, 4 );
                    }
                }

                // Here the hit sound plays in both the burn branch and the damage branch, but not
                // for bosses.
                AudioController.Instance.PlayCachedSound(_projectileSound,.1f);
            }
        }
        else if (boss != null)
        {
            boss.ApplyDamage(AmountOfDamage, gameObject);

            if (DamageOverTimePerSecond > 0)
            {
                boss.ApplyDamageOverTime( DamageOverTimePerSecond, 2, 4 );
            }
        }
    }
}

using SkyVuEngine.Core;
using UnityEngine;

/// <summary>
/// Projectile that applies a slime slow plus damage over time to the first enemy or boss it
/// touches, then destroys itself.
/// </summary>
public class SlimeProjectileController : ProjectileController
{
    [SerializeField]
    // Game object to spawn where projectile hits
    private GameObject _slimePrefab;

    /// <summary>
    /// Detects collisions on this GameObject during frames.
    /// </summary>
    public override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);

        // Hit an enemy (in enemy layer) that can be attacked
        if (enemy != null)
        {
            // Don't damage again if already damaged
            if (_hasDamagedEnemy)
            {
                // The flag is set before the attack check, so an enemy that cannot be attacked
                // still uses up this projectile's one hit without destroying it.
                return;
            }

            // This will prevent next time from damaging over and over
            _hasDamagedEnemy = true;

            // Attack enemy that can be attacked
            if (enemy.CanBeAttacked && enemy.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
            {
                // Initiate damage over time
                enemy.OnSlimeProjectile(SlowSpeedMultiplier, SlowSeconds, AmountOfDamage, _damageOverTimePerSecond,
                                        StackAmount, _slimePrefab);

                // Play sound
                AudioController.Instance.PlayCachedSound(_projectileSound);

                // Start killing process
                if (gameObject != null)
                {
                    // The projectile is destroyed only when the hit lands, so a skipped enemy
                    // leaves it flying with no further effect.
                    Destroy(gameObject);
                }
            }
        }
        else if(boss != null)
        {
            // Initiate damage over time
            boss.OnSlimeProjectile(SlowSpeedMultiplier, SlowSeconds, AmountOfDamage, _damageOverTimePerSecond, gameObject, StackAmount);
            
            // Play sound
            AudioController.Instance.PlayCachedSound(_projectileSound);
            
            // Start killing process
            if (gameObject != null)
            {
                // Bosses skip the flag and layer checks, so any boss contact lands the hit.
                Destroy(gameObject);
            }
        }
    }
}

/*
 * A projectile that destroys itself after a set lifetime. When it touches a regular enemy in its
 * target layer, or a boss, it damages it. A regular enemy whose health does not exceed the hit's
 * damage is burned instead of damaged.
 */
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class BurninatorProjectileController : ProjectileController
{
	
	private float _timeAlive;
    [SerializeField]
	private float _timeToLive = 5;
	
    protected override void Update()
    {
		base.Update();
		
		// The timer only advances while it is below the limit. With the default of 5, the object
		// is destroyed on the first frame after 5 seconds have built up, and the component is
		// disabled so no further timing runs.
		if (_timeAlive >= _timeToLive)
        {
			Destroy(gameObject);
			enabled = false;
		}
		else{
		_timeAlive += Time.deltaTime;
		}

	}

    public override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
        if (enemy != null)
        {
            if (enemy != null && !enemy.IsGrabbed && enemy.CanBeAttacked && enemy.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
            {
                // Example: an enemy with 10 health hit for 10 burns, while one with 11 health
                // takes 10 damage plus optional damage over time. The hit sound plays only in that
                // damage branch.
                if (enemy.CurrentHealth <= AmountOfDamage)
                {
                    enemy.Burn();
                }
                else
                {
                    enemy.ApplyDamage(AmountOfDamage);
                    if (DamageOverTimePerSecond > 0)
                    {
                        enemy.ApplyDamageOverTime(DamageOverTimePerSecond, 2.0f, 4 );
                    }
                    AudioController.Instance.PlayCachedSound(_projectileSound,.1f);
                }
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

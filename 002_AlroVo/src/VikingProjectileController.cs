using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Axe projectile that keeps damaging every enemy or boss it touches at a fixed interval until it
/// expires.
/// </summary>
public class VikingProjectileController : ProjectileController
{
    [SerializeField]
    // The amount of time that the axe flies for, before being destroyed.
    private float _timeToLive = 0;

    [SerializeField]
    // How often to damage enemies, in seconds.
    private float _damageInterval = 0;

    /// <summary>
    /// Start this instance.
    /// If premium, multiplies _timeToLive by "Knockback" i.e. how much farther it can travel.
    /// Starts Coroutine that will expire projectile
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Fly farther
        if (IsPremium)
        {
            // Knockback is used here as a multiplier, e.g. 2 s with Knockback 1.5 gives 3 s.
            _timeToLive *= Knockback;
        }

        StartCoroutine("Expire");
    }

    /// <summary>
    /// Expire projectile after _timeToLive seconds
    /// </summary>
    private IEnumerator Expire()
    {
        // With a lifetime of 0 the axe is destroyed at the next frame.
        yield return new WaitForSeconds(_timeToLive);
        Destroy(gameObject);
        // Destroying the object also ends the damage coroutines it started.
        this.enabled = false;
    }

    /// <summary>
    /// Reaction to Trigger
    /// Called when this GameObject collides with another GameObject.
    /// </summary>
    public override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);

        // Hit an enemy (in enemy layer) that can be attacked
        if (enemy != null)
        {
            // Every trigger entry starts a new coroutine, so re-entering the same enemy adds a
            // second parallel damage loop.
            StartCoroutine(DamageEnemy(enemy));
        }
        else if(boss != null)
        {
            StartCoroutine(DamageBoss(boss));
        }
    }

    /// <summary>
    /// Damages enemy over time via coroutine which runs until this projectile is destroyed.
    /// </summary>
    private IEnumerator DamageEnemy(EnemyBase enemy)
    {
        // Attack enemy
        while (enemy != null && !enemy.IsGrabbed && !enemy.IsDead)
        {
            // The interval is not part of the damage, so per-second damage is this value divided
            // by _damageInterval.
            enemy.ApplyDamage(_damageOverTimePerSecond);

            // Play sound
            AudioController.Instance.PlayCachedSound(_projectileSound);
            
            // With an interval of 0 this hits once every frame.
            yield return new WaitForSeconds(_damageInterval);
        }
    }

    /// <summary>
    /// Damages boss over time via coroutine which runs until this projectile is destroyed.
    /// </summary>
    private IEnumerator DamageBoss(BossBase boss)
    {
        // Attack boss
        while (boss != null && !boss.IsDead)
        {
            boss.ApplyDamage(_damageOverTimePerSecond, gameObject);

            // Play sound
            AudioController.Instance.PlayCachedSound(_projectileSound);

            yield return new WaitForSeconds(_damageInterval);
        }
    }
}

/*
 * A variant of the area attack that puts damage over time on matching enemies, using the
 * configured duration and interval count, instead of direct damage or kill effects. Bosses still
 * take direct damage.
 */
using UnityEngine;

public class HeroAoeDotAttackController : HeroAoeAttackController
{
    [SerializeField]
    private float _timeOfDamage = 3.0f;
    [SerializeField]
    private int _intervals = 6;

    protected override void OnTriggerEnter(Collider other)
    {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);

        if (enemy != null && LayerMask.NameToLayer(_enemyLayer) == enemy.gameObject.layer)
        {
            enemy.ApplyDamageOverTime(_damage, _timeOfDamage, _intervals);
        }
        else if (boss != null)
        {
            boss.ApplyDamage(_damage, gameObject);
        }
    }
}

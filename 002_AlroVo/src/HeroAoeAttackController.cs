/*
 * An area attack that lives for a fixed time and hits enemies in one layer and any boss it
 * touches. Its damage and layer come either from Photon instantiation data read in Start or from
 * SetupAndStart, and either path starts the lifetime coroutine that destroys the object. An enemy
 * with more health than the damage is damaged. Otherwise a living enemy is finished by burn or
 * headshot, as chosen by _killType, and a local enemy can drop a coin worth the bounty amount.
 */
using UnityEngine;
using System.Collections;
using SkyVuEngine.Core.Enums;

public class HeroAoeAttackController : MonoBehaviour
{
    [SerializeField]
    private PhotonView _photonView;
    [SerializeField]
    private float _timeToLive = 1.0f;
    [SerializeField]
    private KillType _killType;
    [SerializeField]
    private GameObject _economyGainPrefab;

    /// <summary>
    /// Defaults that stay in use until Start or SetupAndStart replaces them.
    /// </summary>
    protected string _enemyLayer = "EnemyLeft";
    protected float _damage = 1;
    private int _bountyHunterAmount = 0;

    private enum KillType
    {
        Burn,
        Headshot
    }

    private void Start()
    {
        if (_photonView == null)
            return;

        // Index 0 holds the enemy layer name and index 1 the damage as a float. Without data, the
        // lifetime coroutine is not started here, so the object stays until SetupAndStart is
        // called.
        if (_photonView.instantiationData != null)
        {
            _enemyLayer = (string)_photonView.instantiationData[0];
            _damage = (float)_photonView.instantiationData[1];
            StartCoroutine(LifeTimeDestroy());
        }
    }

    /// <summary>
    /// Stores the bounty before delegating, so both overloads share the same setup and lifetime
    /// start.
    /// </summary>
    public void SetupAndStart(float damage, string enemyLayer, int bountyHunterAmount)
    {
        _bountyHunterAmount = bountyHunterAmount;
        SetupAndStart(damage, enemyLayer);
    }

    public void SetupAndStart(float damage, string enemyLayer)
    {
        _damage = damage;
        _enemyLayer = enemyLayer;
        
        StartCoroutine(LifeTimeDestroy());
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
        if (enemy != null && LayerMask.NameToLayer(_enemyLayer) == enemy.gameObject.layer)
        {
            // The comparison is strict: health 5 against damage 5 goes to the kill branch.
            if (enemy.CurrentHealth > _damage)
            {
                enemy.ApplyDamage(_damage);
            }
            else
            {
				// Enemies already flagged dead are skipped, so kill effects and the bounty coin
				// are only raised for a living enemy.
				if(!enemy.IsDead)
				{
					switch (_killType)
					{
						case KillType.Burn:
							enemy.Burn();
							break;
						case KillType.Headshot:
							enemy.Headshot();
							break;
					}
					
					// The coin appears 32 units above the enemy at a fixed z, marked as owned
					// locally and worth the bounty amount. A bounty of 0 gives no coin.
					if(enemy.IsLocal && _bountyHunterAmount > 0 && _economyGainPrefab != null)
					{
						GameObject GOcristalInstance = Instantiate(_economyGainPrefab, new Vector3(enemy.transform.position.x,enemy.transform.position.y+32.0f,-2.25f), Quaternion.identity) as GameObject;
						CoinScript cs = GOcristalInstance.GetComponent<CoinScript>();
						cs.IsMine = true;
						cs.CollectionAmount = _bountyHunterAmount;
					}
				}
            }
        }
        else if  (boss != null)
        {
            boss.ApplyDamage(_damage, gameObject);
        }
    }

    private IEnumerator LifeTimeDestroy()
    {
        yield return new WaitForSeconds(_timeToLive);
        Destroy(gameObject);
    }
}

/*
 * Short-lived damage area. On start it plays its sound, takes the enemy layer from network
 * instantiation data when that data is present, passes the layer on to its child explosions and
 * schedules its own destruction after LifeTime seconds. While it is alive, each trigger contact
 * looks up an enemy or boss by the collider's object name and damages it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Explosion controller.
/// </summary>
public class ExplosionController : MonoBehaviour 

{
    #region Variables
    [SerializeField]
    private float LifeTime;	// Life Time of the object after it has been instantiated.
    [SerializeField]
    private float _damage;
    [SerializeField]
    private AudioClip _explosionSound;
    [SerializeField]
    private PhotonView _photonView;
    [SerializeField]
    private List<ExplosionController> _explosionChildren;
    
    /// <summary>
    /// Default layer, kept when no instantiation data supplies one; whichever value results is
    /// copied to every child in Start.
    /// </summary>
    private string _enemyLayer = "EnemyLeft";
    #endregion

    #region Properties
    public float Damage
    {
        set { _damage = value; }
    }

    public string EnemyLayer
    {
        get { return _enemyLayer; }
        set { _enemyLayer = value; }
    }
    #endregion

    #region MonoBehaviour
    private void Awake()
	{
	}

	private void Start()
	{
        AudioController.Instance.PlayAudioEffect(_explosionSound);

        if (_photonView != null && _photonView.instantiationData != null)
        {
            // Index 0 of the instantiation data must hold the layer name as a string, or this cast
            // throws.
            _enemyLayer = (string)_photonView.instantiationData[0];
        }

        foreach (var child in _explosionChildren)
        {
            child.EnemyLayer = _enemyLayer;
        }

        StartCoroutine(TimeDecay());
	}

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="other">Other collider</param>
    public virtual void OnTriggerEnter(Collider other)
	{
        EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
        BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
        // The enemy lookup takes priority; a boss is only damaged when no enemy matches the
        // collider's name.
        if (enemy != null)
        {
            // The comparison is strict, so with 10 damage against 10 health the enemy is burned
            // rather than damaged; an enemy that is already dead is left alone.
            if (enemy.CurrentHealth > _damage)
            {
                enemy.ApplyDamage(_damage);
            }
            else if (!enemy.IsDead)
            {
                enemy.Burn();
            }
        }
        else if (boss != null)
        {
            boss.ApplyDamage(_damage, gameObject);
        }
	}
    #endregion

    #region Utility
    /// <summary>
    /// Timer that assures this gameObject doesn't exist forever
    /// </summary>
    private IEnumerator TimeDecay()
    {
        yield return new WaitForSeconds(LifeTime);
        
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
    #endregion
}

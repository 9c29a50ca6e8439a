/*
 * A short-lived explosion that plays its sound on Start, hits at most one enemy or boss on the
 * layer named by EnemyLayer, and destroys itself after _lifeTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurtleBombExplosion : MonoBehaviour {
	
	#region Custom Inspector Variables
	
	[SerializeField]
	float _lifeTime;
	[SerializeField]
	AudioClip _explosionSound;
	#endregion

	#region Private Variables
	string _enemyLayer;
	bool _hasKilledEnemy;
	float _damage;

	#endregion

	#region Properties
	
	public string EnemyLayer
	{
		get { return _enemyLayer; }
		set { _enemyLayer = value; }
	}
	
	public int Damage
	{
		set { _damage = value; }
	}
	
	#endregion

	#region Unity Methods
	void Awake()
	{
		_hasKilledEnemy = false;
	}
					
	void Start()
	{
		AudioController.Instance.PlayAudioEffect(_explosionSound);
		StartCoroutine(TimeDecay());
	}

	#endregion

	#region Combat Methods
	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer(_enemyLayer) && !_hasKilledEnemy)
		{
			_hasKilledEnemy = true;
			EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
			BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
			
			if (enemy != null)
			{
				// An enemy the blast would kill outright is burned instead of damaged, unless it
				// is already dead.
				if (enemy.CurrentHealth > _damage)
					enemy.ApplyDamage(_damage);
				else if (!enemy.IsDead)
					enemy.Burn();
			}
			else if (boss != null)
			{
				boss.ApplyDamage(_damage, gameObject);
			}
			else
			{
				// Something on the enemy layer that is neither an enemy nor a boss does not use up
				// the single hit.
				_hasKilledEnemy = false;
				return;
			}
	
			// Removing the collider stops further trigger calls after the hit.
			if (collider != null)
				Destroy(collider);
		}
	}

	#endregion

	#region Coroutines
	IEnumerator TimeDecay()
	{
		yield return new WaitForSeconds(_lifeTime);
		if(this != null && gameObject != null)
			Destroy(gameObject);
	}
	#endregion

}

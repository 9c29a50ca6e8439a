/*
 * Turns the turtle bomb into a tower that does not explode on contact. Instead it drops fire
 * projectiles at a fixed interval and repeatedly damages whatever it touches. OnTriggerEnter
 * records each touching collider in _touching and starts one damage coroutine for it.
 * OnTriggerExit marks the collider as no longer touching, and the coroutine removes the entry when
 * it stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;

public class VikingFuneralController : TurtleBombController {
	
	[SerializeField]
	float _damageInterval;
	[SerializeField]
	float _dropInterval;
	[SerializeField]
	GameObject _dropPrefab;
	[SerializeField]
	Vector3 _dropOffset;
	/// <summary>
	/// Seconds added to PhotonNetwork time when a networked drop is scheduled.
	/// </summary>
	float _waitOffset = 0.5f;
	/// <summary>
	/// Maps each collider to whether it is still in contact. A key that is present means its damage
	/// loop is still running.
	/// </summary>
	Dictionary<Collider, bool> _touching = new Dictionary<Collider, bool>();
	
	
	public override void Start()
	{
		base.Start();
		StartCoroutine("SetFlameTrail");
	}
	
	IEnumerator SetFlameTrail()
	{
		// Drops begin only after the tower has started.
		while(!_isStarted)
			yield return null;
		
		if (FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer && _tile.name.Contains("Player2"))
		{
			// In multiplayer the drop offset is mirrored for Player2, matching the reversed travel
			// direction set in the base Start.
			_dropOffset.x *= -1;
		}
		
		while(true)
		{
			yield return new WaitForSeconds(_dropInterval);
			if (!_hasExploded && !_isStunned)
			{	
				if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
				{
					// Multiplayer drops are not created here. The options, with numbers cast to
					// double, go to RPCManager with a start time half a second ahead of the
					// network clock.
					double startTime = PhotonNetwork.time + _waitOffset;
					Dictionary<ProjectileOptions, object> options = new Dictionary<ProjectileOptions, object>()
					{
						{ProjectileOptions.ProjectileName, _dropPrefab.name},
						{ProjectileOptions.ProjectilePosition, (transform.position + _dropOffset)},
						{ProjectileOptions.ProjectileRotation, transform.rotation.eulerAngles},
						{ProjectileOptions.IsPremium, _premiumTalentEnabled},
						{ProjectileOptions.DamageOverTime, (double)_amountOfDamage},
						{ProjectileOptions.Range, (double)_range},
						{ProjectileOptions.Reverse, _enemyLayer == "EnemyRight"},
						{ProjectileOptions.EnemyLayer, _enemyLayer},
						{ProjectileOptions.KnockBack, (double)_towerSpecial1}
					};
					
					RPCManager.Instance.SpawnProjectileWithOptions(startTime, options);
				}
				else
				{
					// Local play creates the drop directly and copies the same settings onto its
					// ProjectileController.
					GameObject projectile = Instantiate(_dropPrefab, transform.position + _dropOffset, transform.rotation) as GameObject;
					ProjectileController projectileController = projectile.GetComponent<ProjectileController>();
					projectileController.DamageOverTimePerSecond = _amountOfDamage;
					projectileController.XRange = _range;
					projectileController.EnemyLayer = _enemyLayer;
					projectileController.IsPremium = _premiumTalentEnabled;
					projectileController.Knockback = _towerSpecial1;
				}
			}
		}
	}
	
	/// <summary>
	/// Each touching enemy or boss gets its own damage loop; it ends when the contact
	/// ends.
	/// </summary>
	public override void OnTriggerEnter(Collider other)
	{
		EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
		BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
	
		// A loop still running from an earlier contact carries on, so a re-entry adds no second one.
		bool isDamaging = _touching.ContainsKey(other);
	
		if (enemy != null)
		{
			_touching[other] = true;
			if (!isDamaging)
				StartCoroutine(DamageEnemy(enemy, other));
		}
		else if (boss != null)
		{
			_touching[other] = true;
			if (!isDamaging)
				StartCoroutine(DamageBoss(boss, other));
		}

	}
	
	void OnTriggerExit(Collider other)
	{
		// Only flags the exit. The running loop sees false on its next tick, stops and removes the
		// entry; a re-entry before then sets the flag true again and the loop simply continues.
		if (_touching.ContainsKey(other))
			_touching[other] = false;
	}
	
	IEnumerator DamageEnemy(EnemyBase enemy, Collider other)
	{
		// Stops once the contact ends or the enemy is destroyed, grabbed or dead; otherwise it
		// keeps ticking every _damageInterval seconds.
		while(enemy != null && !enemy.IsGrabbed && !enemy.IsDead && _touching[other])
		{
			enemy.ApplyDamage(_amountOfDamage);
			yield return new WaitForSeconds(_damageInterval);
		}
		_touching.Remove(other);
	}
	
	IEnumerator DamageBoss(BossBase boss, Collider other)
	{
		// The same loop as for enemies, without the grabbed check.
		while(boss != null && !boss.IsDead && _touching[other])
		{
			boss.ApplyDamage(_amountOfDamage, gameObject);
			yield return new WaitForSeconds(_damageInterval);
		}
		_touching.Remove(other);
	}
	
	/// <summary>
	/// Left empty, so the inherited contact explosion never runs.
	/// </summary>
	public override void OnTriggerStay(Collider other)
	{}
	
}

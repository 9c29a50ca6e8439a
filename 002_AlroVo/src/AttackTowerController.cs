/*
 * Tower behaviour that keeps firing projectiles at whatever GetEnemyInRange returns. Update starts
 * the Fire coroutine when the tower is idle, but only outside multiplayer or on the player
 * numbered 1. Fire then loops: each pass builds a projectile options dictionary, then either sends
 * it over RPCManager with scheduled network times (multiplayer) or waits, animates and calls
 * SpawnProjectileWithOptions to build the projectile locally. The loop ends as soon as no valid,
 * living target is found, and Update can then start it again.
 */
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;
using UnityEngine;

public class AttackTowerController : BaseTowerController
{
	/// <summary>
	/// True while a Fire coroutine is running; it stops Update from starting a second one.
	/// </summary>
	bool _isFiring;

	[SerializeField] protected GameObject _projectilePrefab;
	[SerializeField] protected float _projectileYOffset;
	[SerializeField] protected float _projectileXOffset;
	[SerializeField] protected int _stackAmount;
	[SerializeField] protected string _attackSound;
	[SerializeField] protected string _windUpSound;

	protected float _waitOffset = .5f;
	[SerializeField] protected float _timeToWaitBeforeFiringProjectile = .8f;

	[SerializeField] List<ParticleSystem> _onFireParticles;

	protected virtual void Awake()
	{
		// Fire waits _waitOffset before the attack animation outside multiplayer, so trimming the
		// cooldown keeps the full loop near the serialized value: cooldown 2 becomes 1.5, and one
		// pass is 0.5 + 0.8 + 1.5 seconds.
		_coolDown -= _waitOffset;
		AudioController.Instance.LoadSound(_windUpSound);
		AudioController.Instance.LoadSound(_attackSound);
	}

	public override void Update()
	{
		if(_isStarted)
		{
			base.Update();
		
			if(_isFiring == false && _isStunned == false && _monkey == null)
			{
				// Outside multiplayer the local tower decides; in multiplayer only player 1 runs
				// targeting, and the others receive the shot through RPCs.
				if(FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer || FortressGameManager.Instance.MyNumber == 1)
				{
					if(GetEnemyInRange() != null)
					{
						StartCoroutine(Fire());
					}
				}
			}
		}
	}

	protected virtual void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
	{
		if(multiplayer)
		{
			// With the default offset of 0.5, the animation is scheduled 0.5 s after the current
			// network time and the projectile 1.0 s after it, so every client plays both at the
			// same moment.
			double time = PhotonNetwork.time + _waitOffset;
			RPCManager.Instance.PlayTowerAnimation(name, _attackClip, time);
			RPCManager.Instance.SpawnProjectileWithOptions(time + _waitOffset, options);
		}
		else
		{
			GameObject projectile = Instantiate(projectilePrefab) as GameObject;
			// Fire sets a non-empty parent name only for NuggsController; those projectiles are
			// parented to this tower.
			if((string)options[ProjectileOptions.ParentName] != string.Empty)
				projectile.transform.parent = gameObject.transform;
			
			projectile.transform.position = (Vector3)options[ProjectileOptions.ProjectilePosition];
			projectile.transform.rotation = Quaternion.Euler((Vector3)options[ProjectileOptions.ProjectileRotation]);

			ProjectileController projectileController = projectile.GetComponent<ProjectileController>();
			// The numbers were boxed as double in Fire, so they must be unboxed as double before
			// narrowing; unboxing straight to float would throw InvalidCastException.
			projectileController.AmountOfDamage = (float)(double)options[ProjectileOptions.Damage];
			projectileController.XRange = _range;
			projectileController.EnemyLayer = (string)options[ProjectileOptions.EnemyLayer];
			projectileController.IsPremium = (bool)options[ProjectileOptions.IsPremium];
			projectileController.DamageOverTimePerSecond = (float)(double)options[ProjectileOptions.DamageOverTime];
			projectileController.StackAmount = (int)options[ProjectileOptions.StackAmount];
			projectileController.Knockback = (float)(double)options[ProjectileOptions.KnockBack];
			// Slow, stun and seed keys are optional. Fire in this class never adds them, so here
			// they fall back to 0 s, multiplier 1, 0 s and seed 0.
			projectileController.SlowSeconds = (float)(options.ContainsKey(ProjectileOptions.SecondsSlowed) ? (double)options[ProjectileOptions.SecondsSlowed] : 0);
			projectileController.SlowSpeedMultiplier = (float)(options.ContainsKey(ProjectileOptions.SlowSpeedModifier) ? (double)options[ProjectileOptions.SlowSpeedModifier] : 1);
			projectileController.StunTime = (float)(options.ContainsKey(ProjectileOptions.StunTime) ? (double)options[ProjectileOptions.StunTime] : 0);
			projectileController.RandomSeed = (options.ContainsKey(ProjectileOptions.RandomSeed) ? (int)options[ProjectileOptions.RandomSeed] : 0);

			// Towers on a Player2 tile shoot in the opposite direction, so the projectile's speed
			// is negated.
			if(_tile.name.Contains("Player2"))
			{
				projectileController.Speed *= -1;
			}
		}
	}

	/// <summary>
	/// Rolls a percentage: a chance of 25 passes when Random.value * 100 is below 25, about one
	/// shot in four.
	/// </summary>
	protected virtual bool ShouldKnockBack()
	{
		if((Random.value * 100) < _knockbackChancePercentage)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// While the tower is stunned or _monkey is set, a pass skips the attack but still waits the
	/// cooldown. The target checks run again on every pass.
	/// </summary>
	private IEnumerator Fire()
	{
		_isFiring = true;

		while(_isFiring)
		{
			if(_isStunned == false && _monkey == null)
			{
				GameObject enemy = GetEnemyInRange();

				if(enemy == null)
				{
					_isFiring = false;
					break;
				}

				EnemyBase enemyController = FortressGameManager.Instance.GetEnemyComponent(enemy.name);
				BossBase bossController = FortressGameManager.Instance.GetBossComponent(enemy.name);

				if(bossController == null && enemyController == null)
				{
					_isFiring = false;
					break;
				}

				if(enemyController != null && enemyController.IsDead)
				{
					_isFiring = false;
					break;
				}

				// The defaults face left and spawn 40 units plus the X offset to the tower's left.
				// They are kept only for a Player2 tile in multiplayer mode; every other case
				// faces right and spawns to the right.
				bool reverse = true;
				int rotation = 180;
				float position = -40 - _projectileXOffset;

				if(FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || _tile.name.Contains("Player1"))
				{
					reverse = false;
					rotation = 0;
					position = 40 + _projectileXOffset;
				}

				// -1 is sent in place of a distance when the knockback roll fails.
				float knockBack = ShouldKnockBack() ? _knockbackDistance : -1;
				Dictionary<ProjectileOptions, object> options = new Dictionary<ProjectileOptions, object>(31)
				{
					{ ProjectileOptions.ProjectilePosition, transform.position + new Vector3(position, _projectileYOffset, -.05f) },
					{ ProjectileOptions.ProjectileRotation, new Vector3(0, rotation, 0) },
					{ ProjectileOptions.IsPremium, _premiumTalentEnabled },
					{ ProjectileOptions.Damage, (double)_amountOfDamage },
					{ ProjectileOptions.DamageOverTime, (double)_damageOverTimePerSecond },
					{ ProjectileOptions.StackAmount, _stackAmount },
					{ ProjectileOptions.KnockBack, (double)knockBack },
					{ ProjectileOptions.Range, (double)_range },
					{ ProjectileOptions.EnemyLayer, _enemyLayer },
					{ ProjectileOptions.Reverse, reverse },
					{ ProjectileOptions.ParentName, string.Empty }
				};
				// Checks the exact runtime type, so subclasses of NuggsController do not get a
				// parent name.
				if(GetType() == typeof(NuggsController))
				{
					options[ProjectileOptions.ParentName] = gameObject.name;
				}
				if(_projectilePrefab != null)
				{
					options.Add(ProjectileOptions.ProjectileName, _projectilePrefab.name);
				}
				
				// In multiplayer the RPC goes out at once with future timestamps. Single-player
				// waits the offset itself and plays the animation locally before the wind-up.
				if(FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
				{
					SpawnProjectileWithOptions(_projectilePrefab, true, options);
				}
				else
				{
					yield return new WaitForSeconds(_waitOffset);
					PlayAnimation(_attackClip);
				}

				// An empty sound name skips playback; Awake tries to load both names regardless.
				if(_windUpSound.Length > 0){ AudioController.Instance.PlayCachedSound(_windUpSound, 0.1f); }

				yield return new WaitForSeconds(_timeToWaitBeforeFiringProjectile);

				foreach(ParticleSystem particle in _onFireParticles)
				{
					particle.Play();
				}

				// In multiplayer the RPC sent earlier already covers the spawn, so only the local
				// case spawns here.
				if(FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer)
				{
					SpawnProjectileWithOptions(_projectilePrefab, false, options);
				}

				if(_attackSound.Length > 0){ AudioController.Instance.PlayCachedSound(_attackSound, 0.1f); }
			}

			yield return new WaitForSeconds(_coolDown);
		}
	}

	/// <summary>
	/// Plays the same on-fire particles as the Fire loop, for callers outside the coroutine.
	/// </summary>
	public void FireParticles()
	{
		foreach(ParticleSystem particle in _onFireParticles)
		{
			particle.Play();
		}
	}

}

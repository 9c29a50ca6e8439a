/*
 * A wizard hat tower that randomizes each shot before handing it to the base projectile spawner.
 * SpawnProjectileWithOptions may fire twice, the second shot after _timeBeforeDoubleShot. Each
 * shot goes through DoTheSpawn, which rolls percent chances for stun, epic, rare, double damage
 * and knockback and writes the outcome into the options dictionary. An epic roll replaces the
 * projectile with a lightning strike on an enemy in range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using SkyVuEngine.Core.Enums;

public class WizardHatTowerController : AttackTowerController {
	
	#region Custom Inspector Variables
	
	[SerializeField]
	GameObject _normalProjectile;
	[SerializeField]
	GameObject _rareProjectile;
	[SerializeField]
	GameObject _epicProjectile;
	
	[SerializeField]
	string _lightningSound = "sfx_wizardhat_bolt";
	
	[SerializeField]
	float _timeBeforeDoubleShot = .2f;
	
	[SerializeField]
	float _normalDamage = 2;
	
	[SerializeField]
	float _rareDamage = 4;
	
	[SerializeField]
	float _epicDamage = 10;
	
	[SerializeField]
	float _stunTime = 5;
	
	[SerializeField]
	float _epicChance = 5;
	
	[SerializeField]
	float _rareChance = 40;

	#endregion
	
	#region Unity Methods
	public override void Start()
	{
		base.Start();
		AudioController.Instance.LoadSound(_lightningSound);
	}
	#endregion
	
	#region Protected Methods
	protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
	{
		// Random.value lies in 0..1, so each roll runs from 0 to 100 and _towerSpecial2 acts as a
		// percent chance; a value of 30 gives a double shot about 30% of the time.
		float doubleShotRoll = Random.value*100;
		
		if(doubleShotRoll < _towerSpecial2) 
		{
				DoTheSpawn(projectilePrefab, multiplayer, options);
				// Both shots receive the same options dictionary, so the delayed shot rewrites its
				// entries when it runs.
				StartCoroutine(WaitToDoTheSpawn(projectilePrefab, multiplayer, options));
		}
		else
		{
			DoTheSpawn(projectilePrefab, multiplayer, options);
		}
	}
	
	IEnumerator WaitToDoTheSpawn(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
	{
		yield return new WaitForSeconds(_timeBeforeDoubleShot);
		DoTheSpawn(projectilePrefab, multiplayer, options);
	}
	
	void DoTheSpawn(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
	{
		float damageRollX2 = Random.value*100;
		float stunRoll = Random.value*100;
		float stunTime = 0;
		//Stun
		if(stunRoll < _towerSpecial4) stunTime = _stunTime;
		
		if(options.ContainsKey(ProjectileOptions.StunTime))
		{
			options[ProjectileOptions.StunTime] = (double)stunTime;
		}
		else
		{
			options.Add(ProjectileOptions.StunTime, (double)stunTime);
		}
		
		float epicRoll = Random.value * 100;
		// An epic shot creates no projectile. The same epicRoll is reused below for rare: with the
		// defaults 5 and 40, rolls under 5 are epic, rolls from 5 to under 40 are rare (35%), and
		// the rest are normal.
		if(epicRoll < _epicChance) //Instead of rare we can go epic
		{
			if(damageRollX2 < _towerSpecial1) //X2 damage
			{
				// When damageRollX2 is under _towerSpecial1, epic damage doubles, so the default
				// 10 becomes 20.
				DoLevel1000000Lightning(_epicDamage*2);
			}
			else //Normal
			{
				DoLevel1000000Lightning(_epicDamage);
			}
		}
		else //Not epic - Either normal or rare
		{
			float knockbackRoll = Random.value * 100;
			float amountOfKnockback = 0;
			//Knockback
			if(knockbackRoll < _towerSpecial3)
				amountOfKnockback = _towerSpecial5;
			
			if(options.ContainsKey(ProjectileOptions.KnockBack))
			{
				options[ProjectileOptions.KnockBack] = (double)amountOfKnockback;
			}
			else
			{
				options.Add(ProjectileOptions.KnockBack, (double)amountOfKnockback);
			}
			
			
			float damageToAdd = 0;
			
			if(epicRoll < _rareChance) //RARE
			{
				projectilePrefab = _rareProjectile;
				//Slow
				damageToAdd = _rareDamage;
				
				if(options.ContainsKey(ProjectileOptions.SlowSpeedModifier))
				{
					options[ProjectileOptions.SlowSpeedModifier] = (double)_slowEnemyPercent;
				}
				else
				{
					options.Add(ProjectileOptions.SlowSpeedModifier, (double)_slowEnemyPercent);
				}
				
				if(options.ContainsKey(ProjectileOptions.SecondsSlowed))
				{
					// Rare shots slow the target by _slowEnemyPercent for a fixed 3 seconds.
					options[ProjectileOptions.SecondsSlowed] = (double)3;
				}
				else
				{
					options.Add(ProjectileOptions.SecondsSlowed, (double)3);
				}
			}
			else //NORMAL
			{
				projectilePrefab = _normalProjectile;
				damageToAdd = _normalDamage;
				// Removing the slow keys stops a slow left by an earlier rare roll on the same
				// dictionary from reaching a normal shot.
				options.Remove(ProjectileOptions.SlowSpeedModifier);
				options.Remove(ProjectileOptions.SecondsSlowed);
			}
			
			if(damageRollX2 < _towerSpecial1)
			{
				damageToAdd = damageToAdd*2;
			}
			
			if(options.ContainsKey(ProjectileOptions.Damage))
			{
				options[ProjectileOptions.Damage] = (double)damageToAdd;
			}
			else
			{
				options.Add(ProjectileOptions.Damage, (double)damageToAdd);
			}
			
			if(options.ContainsKey(ProjectileOptions.ProjectileName))
			{
				// The name is overwritten to match the prefab chosen above, which replaces the one
				// passed in.
				options[ProjectileOptions.ProjectileName] = projectilePrefab.name;
			}
			else
			{
				options.Add(ProjectileOptions.ProjectileName, projectilePrefab.name);
			}
			base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
		}
		
	}
	
	void DoLevel1000000Lightning(float amountOfDamage)
	{
		GameObject target = GetEnemyInRange();
		if (target != null)
		{
			if (FortressGameManager.Instance.CurrentGameType == GameType.Campaign)
			{
				// Campaign play shows the lightning from a Resources prefab and applies the damage
				// at once to the target's enemy or boss component.
				Object lightningPrefab = Resources.Load("Level1000000Lightning");
				GameObject lightning = Instantiate(lightningPrefab) as GameObject;
				lightning.transform.position = target.transform.position;
				lightning.GetComponent<Level1000000Lightning>().Target = target;
				AudioController.Instance.PlayCachedSound(_lightningSound, 0.1f);
				EnemyBase enemy = target.GetComponent<EnemyBase>();
				BossBase boss = target.GetComponent<BossBase>();
				
				if(enemy != null)
				{
					enemy.ApplyDamage(amountOfDamage);
				}
				if(boss != null)
				{
					boss.ApplyDamage(amountOfDamage, gameObject);
				}
			}
			else
			{
				// Other game types send only the target's PhotonView id, the damage and a start
				// time _waitOffset ahead, along with the tower's attack animation, through
				// RPCManager.
				double startingTime = PhotonNetwork.time + _waitOffset;
				int targetViewID = target.GetComponent<PhotonView>().viewID;
				RPCManager.Instance.PlayTowerAnimation(name, _attackClip, startingTime);
				RPCManager.Instance.SpawnLightning(targetViewID, startingTime, amountOfDamage);
			}
		}
	}

	#endregion

}

/*
 * Controls the Tillman hero, which attacks in one of two forms chosen by Primary: a mortar shot at
 * the tapped point, or a Phatman blast that hits every enemy on the enemy layer. A tap reaches
 * ButtonHit through the cast-touch event. It is dropped if it lands on a Monkey, on another
 * player's tile, or while a shot is running; otherwise it starts the matching coroutine. Both
 * coroutines hold _isShooting, cancel if a multi-touch appears in the first frames, and wait out
 * any pickup. They then spend ammo and drop the weapon once it is empty.
 */
using UnityEngine;
using System.Collections;
using SkyVuEngine.Core.Enums;

public class TillmanHeroController : HeroBase
{
	[SerializeField]
	private float _timeUntilPhatmanExplosion = 0.25f;
	
	[SerializeField]
	private string _mortarProjectilePrefab;
	
	[SerializeField]
	private string _mortarAttackPrefab;
	
	[SerializeField]
	private string _mortarPremiumPrefab;
	
	[SerializeField]
	private float _timeUntilMortarExplosion = 0.25f;
	
	[SerializeField]
	private string _battleSongPrefab = "BattleSongParticle";
	
	[SerializeField]
	private string _bountyHunterSound = "sfx_tillman_bountyhunt";
	
	[SerializeField]
	private GameObject _joulePrefab;
	
	[SerializeField]
	private string _phatmanPrefab;
	
	private GameObject _battleSongGameObjectPrefab;
	
	private bool _isShooting = false;
	
	private bool _wasOnMonkey = false;
	
	protected override void Start ()
	{
		base.Start();
		
		// The non-primary form with the premium talent gets two Phatman shots.
		if (!Primary && _premiumTalentEnabled)
		{
			_weapon2Ammo = 2;
			_currentAmmo = _weapon2Ammo;			
		}
		_interactionController.ScreenTouchesBeganEvent += MultiTouchHit;
		_interactionController.ScreenTouchesEndedEvent += MultiTouchEnd;
	}
	
	protected override void LoadResources()
	{
		base.LoadResources();
		
		// Preloads only what the current form uses. The battle song and bounty sound load under
		// the same talent checks that later gate their use.
		if (Primary)
		{
			Resources.Load(_mortarProjectilePrefab);
			Resources.Load(_mortarAttackPrefab);
			
			if (_premiumTalentEnabled)
			{
				Resources.Load(_mortarPremiumPrefab);
			}
		}
		else
		{
			Resources.Load(_phatmanPrefab);

			if (_towerSpecial4 > 0)
			{
				_battleSongGameObjectPrefab = Resources.Load(_battleSongPrefab) as GameObject;
			}
			
			if (_towerSpecial5 > 0)
			{
				AudioController.Instance.LoadSound(_bountyHunterSound);
			}
		}
	}
	
	private void CheckIsMonkey(Vector3 point)
	{
        // Starts 10 units along +z and casts back along -z, hitting only the Monkey layer.
        Ray ray = new Ray(point + new Vector3(0.0f, 0.0f, 10.0f), new Vector3(0.0f, 0.0f, -1.0f));
        RaycastHit hit;
		int findMonkeyMask = 1 << LayerMask.NameToLayer("Monkey");
        
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, findMonkeyMask))
        {
			// Set here and cleared by ButtonHit, so a tap on a Monkey is used up without firing.
			_wasOnMonkey = true;
		}
	}
	
	public override void ButtonHit(Vector3 point)
	{
		CheckIsMonkey(point);
		
		if (_wasOnMonkey)
		{
			_wasOnMonkey = false;
			return ;
		}
		
		if (!_heroActive)
		{
			return ;
		}
		
		// Don't fire if a building is being placed or if a hero is being placed
		if (!GameHUDMenuController.Instance.IsBuilding && !GameHUDMenuController.Instance.HasDragTower && _heroActive && _currentAmmo > 0 && !_isShooting)
		{
			// The mortar target also keeps this shifted z.
			if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
				point += new Vector3(0, 0, 1.1f);
			Ray ray = new Ray(point + new Vector3(0.0f, 0.0f, 10.0f), new Vector3(0.0f, 0.0f, -1.0f));
			RaycastHit hit;
			int castMask = (1 << LayerMask.NameToLayer("Tile") | 1 << LayerMask.NameToLayer(EnemyLayer));
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, castMask))
			{
				// In multiplayer mode, a tile counts only if its name carries this hero's player
				// number, so other players' tiles are rejected.
				if (FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer && hit.collider.gameObject.layer == LayerMask.NameToLayer("Tile") && !hit.collider.name.Contains("Player" + _heroNumber))
				{
					return ;
				}
				
				if (hit.collider.name.Contains("Monkey"))
				{
					return ;
				}
				
				if ( _primary )
				{
					StartCoroutine(MortarAttack(point));
				}
				else
				{
					StartCoroutine(PhatmanAttack());
				}
				
				UseAbility();
			}
		}
	}
	
	private void BattleSong()
	{
		// Does nothing without the fourth talent. _towerSpecial3 and _towerSpecial4 go to each
		// tower's fire-rate buff, and _towerSpecial4 is also how many seconds each effect object
		// lives.
		if (_towerSpecial4 > 0)
		{
			if (_weapon2Sounds.Count > 1)
			{
				AudioController.Instance.PlayCachedSound(_weapon2Sounds[1]);
			}
			
			foreach(BaseTowerController tower in FortressGameManager.Instance.CurrentTowers.Values)
			{
				// Only local, non-Fortress towers are buffed, and null entries in the tower map
				// are skipped.
				if (tower != null && tower.IsLocal && tower.TypeOfTower != TowerType.Fortress)
				{					
					tower.BuffStatOverTime(TowerTalentName.FireRate, _towerSpecial3, _towerSpecial4);

					GameObject fx = Instantiate(_battleSongGameObjectPrefab, tower.transform.position, Quaternion.identity) as GameObject;
					Destroy (fx, _towerSpecial4);
				}
			}
		}
	}
	
	protected void CollectAnimation(Vector3 position, int amount)
	{
		// Spawns the joule 32 units above the position at z -2.25, marks it as this player's and
		// sets the amount to collect.
		GameObject joule = Instantiate(_joulePrefab, new Vector3(position.x, position.y + 32, -2.25f), Quaternion.identity) as GameObject;
		CoinScript joulesScript = joule.GetComponent<CoinScript>();
		
		joulesScript.IsMine=true;
		joulesScript.GetComponent<CoinScript>().CollectionAmount = amount;
	}
	
	private void BountyHunter(Vector3 position)
	{
		if (_towerSpecial5 > 0)
		{
			AudioController.Instance.PlayCachedSound(_bountyHunterSound);
			// The cast truncates the fifth talent value, so 7.9 gives an amount of 7.
			CollectAnimation(position, (int)_towerSpecial5);
		}
	}
	
	private IEnumerator PhatmanAttack()
	{
		_isShooting = true;
		
		// Samples _multiTouch after this frame and again two frames later. Seeing it either time
		// cancels the shot and frees _isShooting without spending ammo.
		yield return new WaitForEndOfFrame();
		
		bool multiTouch = _multiTouch;
		yield return null;
		yield return null;
		
		if (multiTouch || _multiTouch)
		{
			_isShooting = false;
			yield break;
		}
		
		// Waits while a pickup runs so the attack does not overlap it.
		while ( _pickingUp )
		{
			yield return new WaitForEndOfFrame();
		}
		
		_sprite.Play(_attackClip2);
		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
			RPCManager.Instance.PlayHeroAnimation(name, _attackClip2);
		_currentAmmo--;
		
		BattleSong();
		
		Vector3 pos = transform.position;
		pos.z = -5;
		// The spawn data carries whether the local player is number 1.
		object[] data = {(FortressGameManager.Instance.MyNumber == 1)};
		PhotonNetwork.Instantiate(_phatmanPrefab, pos, transform.rotation, 0, data);

		if (_weapon2Sounds.Count > 0)
		{
			AudioController.Instance.PlayCachedSound(_weapon2Sounds[0]);
		}

		yield return new WaitForSeconds(_timeUntilPhatmanExplosion);

		foreach(EnemyBase enemy in LevelManager.Instance.Enemies)
		{	
			if (enemy == null || enemy.gameObject == null) continue;
			if (LayerMask.NameToLayer(EnemyLayer) == enemy.gameObject.layer)
			{				
				if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
				{
					// An enemy whose health is equal to or below Damage is burned instead of
					// damaged. For example, Damage 30 against 30 health burns the enemy and pays
					// the bounty. In multiplayer the same choice goes through RPC calls.
					if (enemy.CurrentHealth > Damage)
					{
						RPCManager.Instance.DamageEnemy(enemy.name, Damage);
					}
					else
					{
						RPCManager.Instance.BurnEnemy(enemy.name);
						BountyHunter(enemy.transform.position);
					}
				}
				else
				{
					if (enemy.CurrentHealth > Damage)
					{
						enemy.ApplyDamage(Damage);
					}
					else
					{
						enemy.Burn();
						BountyHunter(enemy.transform.position);
					}
				}
			}
		}
		
		yield return new WaitForSeconds(1f);
		
		// If ammo is left the pickup animation plays; if it is empty the weapon is dropped.
		if (_currentAmmo <= 0)
		{	
			StartCoroutine(Drop());
		}
		else
		{
			PlayAnimation(_weaponPickup2);
		}
		
		yield return new WaitForSeconds(1f);
		
		// Released only after one more second, so taps before then are ignored.
		_isShooting = false;
	}
	
	private IEnumerator MortarAttack(Vector3 point)
	{
		_isShooting = true;
		yield return new WaitForEndOfFrame();
		
		bool multiTouch = _multiTouch;
		yield return null;
		yield return null;
		
		if (multiTouch || _multiTouch)
		{
			_isShooting = false;
			yield break;
		}
		
		while ( _pickingUp )
		{
			yield return new WaitForEndOfFrame();
		}
		
		// The mortar is a single shot, so ammo goes straight to zero.
		_currentAmmo = 0;
		
		if (_weapon1Sounds.Count > 0)
		{
			AudioController.Instance.PlayCachedSound(_weapon1Sounds[0]);
		}
		
		PlayAnimation(_attackClip1);
		
		// Mortar projectile
		PhotonNetwork.Instantiate(_mortarProjectilePrefab, transform.position, transform.rotation, 0, new object [] { transform.position, point });
		
		yield return new WaitForSeconds(_timeUntilMortarExplosion);
		
		if (_weapon1Sounds.Count > 1)
		{
			AudioController.Instance.PlayCachedSound(_weapon1Sounds[1]);
		}
		
		// The blast spawns at the target at z -2.3, carrying the enemy layer, Damage and the
		// second talent value.
		PhotonNetwork.Instantiate(_mortarAttackPrefab, new Vector3(point.x, point.y, -2.3f), transform.rotation, 0, 
			new object [] { EnemyLayer, Damage, (int)_towerSpecial2 });
		
		// The premium blast uses the same target and second talent value, but passes
		// _towerSpecial1 where the regular blast passes Damage.
		if (_premiumTalentEnabled && _mortarPremiumPrefab != string.Empty)
		{
			PhotonNetwork.Instantiate(_mortarPremiumPrefab, new Vector3(point.x, point.y, -2.3f), transform.rotation, 0, 
				new object [] { EnemyLayer, _towerSpecial1, (int)_towerSpecial2 });
		}

        // Waits out the rest of the current clip: its length is frame count over fps, less the
        // explosion delay already waited.
        yield return new WaitForSeconds((_sprite.CurrentClip.frames.Length / _sprite.CurrentClip.fps) - _timeUntilMortarExplosion);

		StartCoroutine(Drop());
		
		// _isShooting clears as soon as Drop starts, without waiting for it to finish.
		_isShooting = false;
	}
	
	/// <summary>
	/// Paired with UnwireEvents, so ButtonHit gets cast touches only while the events are wired.
	/// </summary>
	protected override void WireEvents()
	{
		_interactionController.CastTouchBeganEvent += ButtonHit;
	}
	
	protected override void UnwireEvents()
	{
		_interactionController.CastTouchBeganEvent -= ButtonHit;
	}
}

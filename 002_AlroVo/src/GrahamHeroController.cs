/*
 * Hero that turns a finished tile touch into a tower spawned over the network. Start picks the
 * attack or generate prefab, and the matching weapon's saved talent levels, from _primary. Touches
 * reach BuildTowerAt through the handler that WireEvents adds. BuildTowerAt filters by lane owner,
 * rock hits and tutorial step, then starts PressButton. PressButton waits a few frames, abandons
 * the press on multi-touch, waits out any pickup, plays the attack clip, and after 0.6 s calls
 * BuildTower and then Drop. _pressing stops a second press from starting while one is still
 * running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SkyVuEngine.Core.Enums;

public class GrahamHeroController : HeroBase {

	private bool _pressing;
	
	[SerializeField] private string _heroAttackPrefab;
	[SerializeField] private string _heroGeneratePrefab;
	
	private GameObject _towerPrefab;
	
	/// <summary>
	/// Five talent levels, all zero unless Start finds saved upgrade data for the weapon's tower.
	/// They are sent to the tower as the last instantiation value.
	/// </summary>
	private int[] _weaponTalents = new int[5];

	protected override void Start () {
		
		base.Start();

		Tower weapon = null;
		// The primary hero uses the attack prefab with weapon 1's tower; otherwise it uses the
		// generate prefab with weapon 2's tower.
		if(_primary) {
			_towerPrefab = Resources.Load(_heroAttackPrefab) as GameObject;
			
			weapon = TowerInfo.Instance.GetTower(_weapon1LabelId);
		}
		else {
			_towerPrefab = Resources.Load(_heroGeneratePrefab) as GameObject;
			
			weapon = TowerInfo.Instance.GetTower(_weapon2LabelId);
		}
		
		// get talent data for this weapon's tower
		if(weapon != null && DataManager.Instance.SavedUpgradeData.ContainsKey(weapon.TowerNameEnum)) {
			// ToArray gives this hero its own array, so later changes to the saved list do not
			// reach the values sent with new towers.
			_weaponTalents = DataManager.Instance.SavedUpgradeData[weapon.TowerNameEnum].ToArray();
		}
	}
	
	/// <summary>
	/// Builds the tower at the given point and tile.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="tile">Tile.</param>
	public override void BuildTowerAt(Vector3 point, Tile tile) {
		// Touches are ignored while the prefab failed to load, while the hero is inactive (after a
		// drop, or while a campaign dialog runs), or when no tile was hit.
		if(_towerPrefab != null && _heroActive && tile != null) {
			
			// special case for 2P games
			// ensure this user can't opperate the other player's lanes
			if(FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer ||
			   (tile.name.Contains("Player1") && FortressGameManager.Instance.MyNumber == 1) ||
			   (tile.name.Contains("Player2") && FortressGameManager.Instance.MyNumber == 2)) {
				
				// An occupied tile is ignored here. BuildTower checks again because the tile can
				// fill during PressButton's waits.
				if(!tile.HasTower) {
					
					// check the layer the ray hits and return if it's the rock
					int rockOnlyMask = ( 1 << LayerMask.NameToLayer("EnemyLeft") ) | ( 1 << LayerMask.NameToLayer("EnemyRight") );
					RaycastHit rockHit;
					
					// The ray starts 1000 units toward -z from the touch point and travels +z,
					// testing only the two enemy layers. A hit on an object tagged Rock cancels
					// the build.
					bool isRockGround = Physics.Raycast(point + new Vector3(0, 0, -1000), new Vector3(0, 0, 1), out rockHit, Mathf.Infinity, rockOnlyMask);
					if(isRockGround) {
						
						if (rockHit.collider.gameObject.tag == "Rock") {
							
							return;
						}
					}
					
					// During the UseWeapon tutorial step, only the beginning tile of the lane that
					// holds the tutorial's target enemy accepts a build, and that build also
					// advances the tutorial. Every other tile is ignored.
					if(TutorialManager.Instance.TutorialState == TutorialState.UseWeapon) {
						if(tile == TutorialManager.Instance.Huggable.GetComponent<EnemyBase>().Lane.BeginningTile) {
							StartCoroutine(TutorialManager.Instance.NextTutorialState());
							StartCoroutine(PressButton(point, tile));
						}
					}
					else {
						StartCoroutine(PressButton(point, tile));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Instantiation data, in order: a unique name such as prefab "X" at time 12.5 on tile "T"
	/// giving "X12.5(T)", the tile name, and the enemy layer. The layer is EnemyLeft outside
	/// multiplayer mode or on Player1 tiles, and EnemyRight otherwise. Then come a network time
	/// half a second ahead and the talent levels. Towers on Player2 tiles are turned 180 degrees
	/// about y.
	/// </summary>
	private void BuildTower(Vector3 point, Tile tile) {
		if(tile != null && !tile.HasTower) {
			
			float rotY = 0;
			if(tile.name.Contains("Player2")) {
				rotY = 180;
			}

			// prepare tower build values
			object[] values = new object[] {
				_towerPrefab.name + Time.time + "(" + tile.name + ")", 
				tile.name, 
				FortressGameManager.Instance.CurrentGameMode != GameMode.Multiplayer || tile.name.Contains("Player1") ? "EnemyLeft" : "EnemyRight", 
				PhotonNetwork.time + 0.5f,
				_weaponTalents
			};
			
			// play sound
			if(_primary) {
				if(_weapon1Sounds.Count > 0) {
					AudioController.Instance.PlayCachedSound(_weapon1Sounds[0], 0.1f);
				}
			}
			else {
				if(_weapon2Sounds.Count > 0) {
					AudioController.Instance.PlayCachedSound(_weapon2Sounds[0], 0.1f);
				}
			}
			
			// Keeps the touch x and y but takes z from the prefab, so the tower sits at the
			// prefab's depth.
			PhotonNetwork.Instantiate(_towerPrefab.name, new Vector3(point.x, point.y, _towerPrefab.transform.position.z), Quaternion.Euler(0, rotY, 0), 0, values);
		}
	}
	
	private IEnumerator PressButton(Vector3 point, Tile tile) {
		
		if(!_pressing && _heroActive && !LevelManager.Instance.GameOver) {
			
			_pressing = true;
			// _multiTouch is read at end of frame and again two frames later, so a second finger
			// that lands in that window cancels the build and clears _pressing.
			yield return new WaitForEndOfFrame();
			
			bool mt = _multiTouch;
			yield return null;
			yield return null;
			
			// if we detected a multi touch in here somewhere, break out
			if(mt || _multiTouch) {
				_pressing = false;
				mt = false;
				
				yield break;
			}
			
			// A pickup in progress must finish before the attack clip plays; otherwise the pickup
			// animation would be cut off.
			while(_pickingUp) {
				yield return new WaitForEndOfFrame();
			}
			
			PlayAnimation(_attackClip1); // play attack animation
			
			yield return new WaitForSeconds(0.6f);
			
			// One ammo is spent per tower. Drop then disarms the hero and starts Cooldown once
			// ammo reaches zero.
			BuildTower(point, tile);
			_currentAmmo--;
			UseAbility();

			StartCoroutine(Drop());
			
			_pressing = false;
		}
	}
	
	/// <summary>
	/// Unlike the base version, this override only sets the flag; MultiTouchEnd clears it when more
	/// than one touch ends.
	/// </summary>
	protected override void MultiTouchHit(InteractionController.ICTouch[] touches) {
		if(InteractionController.Instance.CurrentNumberOfTouches > 1) {
			_multiTouch = true;
		}
	}
	
	protected override void MultiTouchEnd(InteractionController.ICTouch[] touches) {
		if(touches.Length > 1) {
			_multiTouch = false;
		}
	}
	
	/// <summary>
	/// HeroBase calls UnwireEvents right before each WireEvents call, so this handler is not added
	/// twice.
	/// </summary>
	protected override void WireEvents () {
		_interactionController.CastTileTouchEndedEvent += BuildTowerAt;
	}
	
	protected override void UnwireEvents () {
		_interactionController.CastTileTouchEndedEvent -= BuildTowerAt;
	}
}

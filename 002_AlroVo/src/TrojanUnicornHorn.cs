using UnityEngine;
using System.Collections;

/// <summary>
/// A horn flies up and off screen, moves to the target's x, then drops straight down and destroys
/// the tower when it passes below the tower's y.
/// </summary>
public class TrojanUnicornHorn : MonoBehaviour {
	// Variables that aren't set in editor
	public BaseTowerController TowerToAttack {
		set;
		get;
	}
	
	public TrojanUnicorn UnicornOfOrigin {
		set;
		get;
	}
	
	[SerializeField] private float _topOfScreen;
	[SerializeField] private float _moveSpeed;
	[SerializeField] private float _offscreenTime;
	
	private bool _isMovingOffScreen;
	private bool _isPositioning;
	
	// Use this for initialization
	private void Awake () {
		_isMovingOffScreen = true;
		_isPositioning = false; 
	}
	
	// Update is called once per frame
	private void Update () {
		// While positioning, both branches are skipped so the horn waits off screen for
		// _offscreenTime.
		if (_isMovingOffScreen && !_isPositioning) {
			MoveOffScreen();
			// Only the first frame above the top starts positioning, because PositionOverTower
			// clears _isMovingOffScreen at once.
			if (transform.position.y > _topOfScreen) {
				StartCoroutine(PositionOverTower());
			}
		} else if (!_isPositioning) {
			MoveToTower();
			
			if (TowerToAttack != null) {
				if (transform.position.y < TowerToAttack.transform.position.y) {
					DestroyTower();
				}
			}
		}
	}
	
	private void MoveOffScreen() {
		Vector3 moveTowardTop = new Vector3(-0.55f, 0.84f, 0f) * _moveSpeed * Time.deltaTime;
		transform.position += moveTowardTop;
	}
	
	private void MoveToTower() {
		// Tower has become null or been destroyed
		if (TowerToAttack == null || TowerToAttack.gameObject == null) {
			enabled = false;
			Destroy(gameObject);
		} else {
			Vector3 pos = transform.position;
			pos.y -= _moveSpeed * Time.deltaTime;
			transform.position = pos;
		}
	}
	
	// Enters from top of screen, resets then enters the tower column
	private IEnumerator PositionOverTower() {
		_isMovingOffScreen = false;
		_isPositioning = true;

		Vector3 newPosition = transform.position;
		// Kill horn if target is destroyed mid-flight
		if (TowerToAttack == null || TowerToAttack.gameObject == null) {
			Destroy (gameObject);
			yield break;
		}
		newPosition.x = TowerToAttack.transform.position.x;
		transform.position = newPosition;
		// Turned to face downward for the drop.
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, 135.0f);
		
		yield return new WaitForSeconds(_offscreenTime);

		_isPositioning = false;
	}
	
	private void DestroyTower() {
		if (TowerToAttack.gameObject != null) {
			TowerToAttack.Die(false);
			Destroy(gameObject);
			// Tells the unicorn of the kill so it taunts.
			UnicornOfOrigin.HornDestroyedTower();
		}
	}
}

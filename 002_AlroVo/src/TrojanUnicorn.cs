/*
 * Drives a boss that walks a zigzag path leftward across columns. Along the way it drops huggable
 * enemies and fires horns at towers until it reaches the end of its path or dies. Update acts only
 * while _isIdle is set: a drop or an attack clears the flag, and AnimationComplete, hooked in
 * Start, sets it again and spawns the huggable when the finished clip is one of two ids. Two
 * cooldown coroutines gate drops and attacks. Slow effects scale _moveSpeed until a shared
 * countdown runs out, and crossing a health threshold switches every clip to its damaged variant.
 * Death kills every dropped huggable that is still alive and destroys the boss when its death clip
 * ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrojanUnicorn : BossBase {
	[SerializeField] private Vector3 _startPosition;
	[SerializeField] private float _topY;
	[SerializeField] private float _bottomY;
	[SerializeField] private float _distanceToNextColumn;
	[SerializeField] private float _moveSpeed;
	[SerializeField] private int _numberOfColumns;
	[SerializeField] private float _showDamageHealthThreshold;
	[SerializeField] private string _attack;
	[SerializeField] private string _attackDamaged;
	[SerializeField] private string _death;
	[SerializeField] private string _deathDamaged;
	[SerializeField] private string _dropBox;
	[SerializeField] private string _dropBoxDamaged;
	[SerializeField] private string _idle;
	[SerializeField] private string _idleDamaged;
	[SerializeField] private string _rage;
	[SerializeField] private string _rageDamaged;
	[SerializeField] private string _taunt;
	[SerializeField] private string _tauntDamaged;
	[SerializeField] private UnityEngine.AudioClip _attackSound;
	[SerializeField] private UnityEngine.AudioClip _breakSound;
	[SerializeField] private UnityEngine.AudioClip _dropBoxSound;
	[SerializeField] private UnityEngine.AudioClip _rageSound;
	[SerializeField] private UnityEngine.AudioClip _tauntSound;
	[SerializeField] private UnityEngine.AudioClip _hornShootSound;
	
	private Lane[] _lanes;
	
	private bool _isMovingUp;
	
	private bool _isMovingToNextColumn;
	
	private int _nextColumn; // The column that we are moving to
	
	private int _currentColumn; // The column that we are on
	
	private bool _isSlowed;
	
	private float _timeLeftToUnslow;
	
	[SerializeField] private float _attackCooldownMin;
	
	[SerializeField] private float _attackCooldownMax;
	
	[SerializeField] private float _dropCooldownMin;

	[SerializeField] private float _dropCooldownMax;
	
	private bool _isIdle;								// Watches for the end of spawn and attack animations
	
	private bool _attackIsInCooldown;
	
	private bool _dropIsInCooldown;
	
	[SerializeField] private GameObject _hornPrefab;
	[SerializeField] private string[]	_dropHuggablePrefabs;

	/// <summary>
	/// Lets the rage reaction fire only once, the first time health falls below
	/// _showDamageHealthThreshold while it is still above zero.
	/// </summary>
	private bool _healthWasAboveThreshold;
	
	/// <summary>
	/// Holds every huggable this boss spawned so that Die can kill those still alive; entries may
	/// later be destroyed objects, which compare as null.
	/// </summary>
	private List<GameObject> _droppedHuggables;
    
	protected override void Start() {
		base.Start();
		_droppedHuggables = new List<GameObject>();
		transform.position = _startPosition;
		
		_isMovingUp = true;
		_isMovingToNextColumn = false;
		_nextColumn = 0;
		_currentColumn = 0;		
		_isIdle = true;
		_isSlowed = false;
		_timeLeftToUnslow = 0.0f;
		_healthWasAboveThreshold = true;
		_animatedSprite.animationCompleteDelegate += AnimationComplete;
		_lanes = FindObjectsOfType(typeof(Lane)) as Lane[];
		// StartCoroutine runs each cooldown up to its first yield at once, so both flags are
		// already set when Start returns, and the first drop and the first attack each wait a full
		// random cooldown.
		StartCoroutine(AttackCooldown());
		StartCoroutine(DropCooldown());
	}
	
	override public void ApplyDamage(float amountOfDamage, GameObject attacker) {
		
		if (!_isDead) {
			base.ApplyDamage(amountOfDamage, attacker);
			
			// Example: with a threshold of 500, a hit taking health from 520 to 480 triggers Rage,
			// and later hits keep the damaged clips but skip Rage.
			if (_health > 0 && _healthWasAboveThreshold && _health < _showDamageHealthThreshold) {
				_healthWasAboveThreshold = false;
				Rage();
			}
		}
	}
	
	void Update () {
		// Pausing is skipped once the boss is dead so the death clip can finish and trigger
		// destruction in AnimationComplete.
		_animatedSprite.paused = FortressGameManager.Instance.EnemyFreezeConsumableIsActive && !_isDead;

		if (!_isDead && _isIdle && !FortressGameManager.Instance.EnemyFreezeConsumableIsActive) {			
			bool shouldMove = false;
			// A drop takes priority over an attack, and if Attack finds no tower it returns false
			// and the boss walks this frame instead.
			if (!_dropIsInCooldown) {
				DropBox();
			} else if (!_attackIsInCooldown) {
				shouldMove = !Attack();
			} else {
				shouldMove = true;
			}
			
			if (shouldMove) {
				bool finishedPath = Move();
				if (finishedPath) {
					LevelManager.Instance.OnEnterEndzone();
				}
			}
		}
	}
	
	override protected void Die() {
		// Set first so that ApplyDamage, Update and the animation callback switch to their dead
		// behaviour.
		_isDead = true;
		GameAchievementManager.Instance.AwardAchievement("F04", 0f, false);

		if (_health > _showDamageHealthThreshold) {
			PlayAnimation(_death);
		} else {
			PlayAnimation(_deathDamaged);
		}
		AudioController.Instance.PlayAudioEffect(_breakSound);
		
		// Kill all dropped huggables
		for (int i = 0; i < _droppedHuggables.Count; i++) {
			if (_droppedHuggables[i] != null) {
				EnemyBase enem = FortressGameManager.Instance.GetEnemyComponent(_droppedHuggables[i].name);
                if (!enem.IsDead) {
				    // Each living huggable takes damage equal to its current health.
				    enem.ApplyDamage(enem.CurrentHealth);
                }
			}
		}
		
		base.Die();
	}
	
	private bool Move() {
		if (_isMovingToNextColumn) {
			bool nextToNextColumn = MoveToColumn(_nextColumn);
			if (nextToNextColumn) {
				_isMovingToNextColumn = false;
				// A column reached just after a leg that ended at the top sends the next leg down,
				// and the reverse holds for a leg that ended at the bottom.
				_isMovingUp = !(transform.position.y >= _topY);
				_currentColumn++;
			}
		} else {
			
			// isTop is true at the end of either vertical leg, whether that leg ended at the top
			// or at the bottom.
			bool isTop = false;
			if (_isMovingUp) {
				isTop = MoveToTop();
			} else {
				isTop = MoveToBottom();
			}
			
			if (isTop) {
				// Example with three columns: up in column 0, over to 1, down, over to 2, up, and
				// then this returns true because _nextColumn is 2.
				if (_nextColumn == _numberOfColumns - 1) {
					return true;
				}
				_isMovingToNextColumn = true;
				_nextColumn++;
			}
		}
		return false;
	}

	private bool MoveToTop()
	{
		if (transform.position.y < _topY) {
			Vector3 pos = transform.position;
			pos.y += Time.deltaTime * _moveSpeed;
			if (pos.y > _topY) {
				pos.y = _topY;
			}
			
			transform.position = pos;
		}
		return (transform.position.y >= _topY);
	}
	
	private bool MoveToBottom()
	{
		if (transform.position.y > _bottomY) {
			Vector3 pos = transform.position;
			pos.y -= Time.deltaTime * _moveSpeed;
			if (pos.y < _bottomY) {
				pos.y = _bottomY;
			}
			
			transform.position = pos;
		}
		return (transform.position.y <= _bottomY);
	}	
	
	private bool MoveToColumn(int columnNumber)
	{
		// Columns step leftward from the start position: with a start x of 900 and a spacing of
		// 150, column 2 sits at x 600.
		float desiredX = _startPosition.x - (columnNumber * _distanceToNextColumn);
		if (transform.position.x > desiredX) {
			Vector3 pos = transform.position;
			pos.x -= Time.deltaTime * _moveSpeed;
			if (pos.x < desiredX) {
				pos.x = desiredX;
			}
			
			transform.position = pos;
		}
		return (transform.position.x <= desiredX);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		BaseTowerController baseTower = FortressGameManager.Instance.GetTowerComponent(other.name);
		if (baseTower != null && !(baseTower is TurtleBombController) && !(baseTower is PlacableBomb)) {
			if (!(baseTower is TreadmilController) || !baseTower.PremiumTalentEnabled)
			{
				baseTower.ApplyDamage(baseTower.Health, gameObject);
			}
		}
	}
	
	public override void OnSlowProjectile(float speedMultiplier, float secondsSlowed, float amountOfDamage, GameObject attacker)
	{
		base.OnSlowProjectile(speedMultiplier, secondsSlowed, amountOfDamage, attacker);
		
		// Overlapping slows keep the longest duration, but only the first one changes speed, and
		// later multipliers are ignored until Unslow finishes.
		if (secondsSlowed > _timeLeftToUnslow) {
			_timeLeftToUnslow = secondsSlowed;
		}
		
		if (!_isSlowed) {
			_isSlowed = true;
			// Holds the multiplier that Unslow divides back out, or the unslowed speed when the
			// multiplier is 0. Example: a speed of 100 with a multiplier of 0.5 becomes 50 and
			// returns to 100, while with a multiplier of 0 it becomes 0 and is reset to the stored
			// 100.
			float moveSpeedBeforeSlowed = speedMultiplier;
			if (moveSpeedBeforeSlowed == 0f) {
				moveSpeedBeforeSlowed = _moveSpeed;
			}
			_moveSpeed *= speedMultiplier;
			StartCoroutine(Unslow(moveSpeedBeforeSlowed));
		}
	}
	
	private IEnumerator Unslow(float speedMultiplier)
	{
		while (_timeLeftToUnslow > 0) {
			// The countdown pauses while the enemy-freeze consumable is active.
			if (!FortressGameManager.Instance.EnemyFreezeConsumableIsActive) {
				_timeLeftToUnslow -= Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
		
		if (_moveSpeed == 0f) {
			_moveSpeed = speedMultiplier;
		} else {
			_moveSpeed /= speedMultiplier;
		}
		_isSlowed = false;
	}
	
	// Returns if the unicorn attacked a tower.  If it did not, then the unicorn will move.  
	private bool Attack() {
		_isIdle = false;
		
		BaseTowerController towerToAttack = FindTowerToDestroy();
		if (towerToAttack == null ) {
			// Restores idle so Update keeps acting on the next frame; otherwise idle returns only
			// when the attack clip completes.
			_isIdle = true;
			return false;
		}
		
		if (_health > _showDamageHealthThreshold) {
			PlayAnimation(_attack);
		} else {
			PlayAnimation(_attackDamaged);
		}

		GameObject hornObject = Instantiate(_hornPrefab) as GameObject;
		AudioController.Instance.PlayAudioEffect(_hornShootSound);
		// The horn starts 79 units left of the unicorn and 115 units above it.
		hornObject.transform.position = new Vector3(transform.position.x - 79, transform.position.y + 115, transform.position.z);
		hornObject.GetComponent<TrojanUnicornHorn>().TowerToAttack = towerToAttack;
		hornObject.GetComponent<TrojanUnicornHorn>().UnicornOfOrigin = this;
		
		StartCoroutine(AttackCooldown());
		return true;
	}
	
	private BaseTowerController FindTowerToDestroy() {
		BaseTowerController[] towers = FindObjectsOfType(typeof(BaseTowerController)) as BaseTowerController[];
		
		if (towers.Length == 0) {
			return null;
		} else {
			// Scans from a random start and wraps around, so with four towers and a start of 2 the
			// order is 2, 3, 0, 1.
			int startingIndex = (int)(UnityEngine.Random.value * towers.Length);
			for (int i = 0; i < towers.Length; i++ ) {
				int index = (startingIndex + i) % towers.Length;
				BaseTowerController tower = towers[index];
				if (tower.gameObject.layer == LayerMask.NameToLayer("Tower") && !tower.IsBeingAttackedByHorn && tower.tag != "Fortress") {
					if (!(tower is TreadmilController) || !tower.PremiumTalentEnabled)
					{
						// Marking the tower keeps later horns from choosing the same target.
						tower.IsBeingAttackedByHorn = true;
						return tower;
					}
				}
				
				// No valid towers
				if (i == towers.Length - 1) {
					return null;
				}
			}
		}
		
		return null;
	}
	
	private IEnumerator AttackCooldown() {
		_attackIsInCooldown = true;
		// The cooldown falls between min and max: with a min of 5, a max of 10 and a random value
		// of 0.4, it lasts 7 seconds.
		float cooldownTime = (UnityEngine.Random.value * (_attackCooldownMax - _attackCooldownMin)) + _attackCooldownMin;
		yield return new WaitForSeconds(cooldownTime);
		_attackIsInCooldown = false;
	}
	
	public void HornDestroyedTower() {
		if (!_isDead) {
			Taunt();
		}
	}
	
	private void DropBox() {
		// The huggable spawns only when the drop clip finishes, through AnimationComplete, and the
		// drop cooldown restarts at that point.
		_isIdle = false;
		if (_health > _showDamageHealthThreshold) {
			PlayAnimation(_dropBox);
		} else {
			PlayAnimation(_dropBoxDamaged);
		}
		AudioController.Instance.PlayAudioEffect(_dropBoxSound);
	}
	
	private void SpawnHuggable() {
		int index = (int)(UnityEngine.Random.value * _dropHuggablePrefabs.Length);
		string prefab = _dropHuggablePrefabs[index];
		
		// Offsets the drop 40 units right and 90 units down and forces z to -1; its y is then
		// snapped to the lane whose start has the nearest y.
		Vector3 dropPosition = transform.position + new Vector3(40, -90, -1 - transform.position.z);
		
		Lane nearestLane = _lanes[0];
		float nearestDistance = dropPosition.y - nearestLane.Beginning.y;
		if (nearestDistance < 0) {
			nearestDistance *= -1;
		}
		for (int i = 1; i < _lanes.Length; i++) {
			float dist = dropPosition.y - _lanes[i].Beginning.y;
			if (dist < 0) {
				dist *= -1;
			}
			if (dist < nearestDistance) {
				nearestDistance = dist;
				nearestLane = _lanes[i];
			}
		}
		dropPosition.y = nearestLane.Beginning.y;
		
		// Instantiation data sent with the network spawn; the count suffix gives each dropped
		// huggable a distinct name.
		object[] values = new object[]
		{
			prefab + _droppedHuggables.Count + "(TrojanUnicorn)" , // Name String
			nearestLane.End, // Target Position Vector3
			nearestLane.name, //Lane String
			true, //Spawn on network visible // BOOL
			PhotonNetwork.time, //time syncing
		};
		GameObject huggableInstance = PhotonNetwork.Instantiate(prefab, dropPosition, Quaternion.identity, 0, values) as GameObject;
		_droppedHuggables.Add(huggableInstance);
		StartCoroutine(DropCooldown());
	}
	
	private IEnumerator DropCooldown() {
		_dropIsInCooldown = true;
		float cooldownTime = (UnityEngine.Random.value * (_dropCooldownMax - _dropCooldownMin)) + _dropCooldownMin;
		yield return new WaitForSeconds(cooldownTime);
		_dropIsInCooldown = false;
	}
	
	private void Rage() {
		if (!_isDead) {
			AudioController.Instance.PlayAudioEffect(_rageSound);
			StartCoroutine(RageOnceReady());
		}
	}
	
	private IEnumerator RageOnceReady() {
		// The rage sound plays at once, but its clip waits, checking at each end of frame, until
		// the current drop, attack or taunt clip finishes.
		while (!_isIdle) {
			yield return new WaitForEndOfFrame();
		}
		
		PlayAnimation(_rageDamaged);
	}
	
	private void Taunt() {
		AudioController.Instance.PlayAudioEffect(_tauntSound);
		// The sound always plays, but the taunt clip is skipped if another action clip is still
		// running.
		if (_isIdle) {
			_isIdle = false;
			if (_health > _showDamageHealthThreshold) {
				PlayAnimation(_taunt);
			} else {
				PlayAnimation(_tauntDamaged);
			}
		} else {

		}
	}
	
	private void AnimationComplete(tk2dAnimatedSprite sprite, int clipId) {
	
		if (!_isDead) {
			_isIdle = true;
			if (clipId == 4 || clipId == 5) {
				SpawnHuggable();
			}
			if (_health > _showDamageHealthThreshold) {
				PlayAnimation(_idle);
			} else {
				PlayAnimation(_idleDamaged);
			}
		} else {
			// Once the boss is dead, the next clip to finish, normally the death clip, destroys
			// it.
			Destroy(gameObject);
		}
	}
}

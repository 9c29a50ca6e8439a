using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;
using UnityEngine;

/// <summary>
/// Base of every enemy. It walks its lane's waypoints at its speed (slowed, stunned, carried by
/// treadmills), attacks the towers it meets, pushes rocks in its way, takes damage from towers and
/// heroes, and at the end of its lane enters the end zone of the player it attacks. Its death pays
/// the player who killed it and takes it off the level's lists.
/// </summary>
public class EnemyBase : MonoBehaviour
{
	[SerializeField] protected EnemyName _enemyName;
	[SerializeField] protected float _maxHealth = 10f;
	[SerializeField] protected float _speed = 20f;
	[SerializeField] protected float _range = 70f;
	[SerializeField] protected float _damage = 1f;
	[SerializeField] protected float _attackCooldown = 1f;
	[SerializeField] protected int _bounty;
	[SerializeField] protected bool _isHuggable = true;
	[SerializeField] protected bool _canBeGrabbedByGenerator = true;
	[SerializeField] protected float _pushRange = 40f;
	[SerializeField] protected float _deathTime = 1f;
	[SerializeField] protected tk2dAnimatedSprite _sprite;
	[SerializeField] protected string _walkClip = string.Empty;
	[SerializeField] protected string _attackClip = string.Empty;
	[SerializeField] protected string _deathClip = string.Empty;
	[SerializeField] protected string _burnClip = string.Empty;
	[SerializeField] protected string _headshotClip = string.Empty;
	[SerializeField] protected string _attackSound = string.Empty;
	[SerializeField] protected string _deathSound = string.Empty;
	[SerializeField] protected Lane _lane;

	protected float _health;
	protected float _normalSpeed;
	protected float _currentSpeed;
	protected Vector3[] _wayPoint;
	protected int _currentWayPoint;
	/// <summary>
	/// The direction to the current waypoint.
	/// </summary>
	protected Vector3 _nextWayPoint;
	protected bool _isGrabbed;
	protected bool _isEating;
	protected bool _isStunned;
	protected bool _candySpotted;
	protected bool _isOnTreadmill;

	private SpawnData _spawnData;
	private PhotonView _photonView;
	private PushableEnemy _pushedObject;
	private float _pushGap;
	private int _towersUnderAttack;
	private float _stunTimer;
	private float _slowTimer;
	private float _slowMultiplier = 1f;
	private float _treadmillMultiplier = 1f;
	private bool _hasEnteredEndzone;
	private string _dyingClip;

	#region Properties

	public EnemyName EnemyName { get { return _enemyName; } }
	public SpawnData SpawnData { get { return _spawnData ?? (_spawnData = GetComponent<SpawnData>()); } }
	public float MaxHealth { get { return _maxHealth; } }
	public float CurrentHealth { get { return _health; } }
	public bool IsDead { get; private set; }
	public bool IsAttacking { get; private set; }
	public bool IsGrabbed { get { return _isGrabbed; } }
	public bool IsStunned { get { return _isStunned; } }
	public bool IsHuggable { get { return _isHuggable; } }
	public bool CandySpotted { get { return _candySpotted; } }
	public bool IsPushing { get; private set; }
	public bool IsOnTreadmill { get { return _isOnTreadmill; } }
	public TreadmilController CurrentTreadmill { get; private set; }
	public bool IsTravelingLeft { get; private set; }

	/// <summary>
	/// False while the enemy cannot be hit (fading, dead).
	/// </summary>
	public bool CanBeAttacked { get; set; }

	/// <summary>
	/// Set once the enemy has been sent to another lane around a poo.
	/// </summary>
	public bool AvoidingPoo { get; set; }

	public bool CanBeGrabbedByGenerator
	{
		get { return _canBeGrabbedByGenerator && CanBeAttacked; }
	}

	/// <summary>
	/// The lane it walks. One made through Photon has it in its instantiation data before Start runs
	/// (the computer player reads the lanes of enemies spawned that very frame).
	/// </summary>
	public Lane Lane
	{
		get
		{
			if (_lane == null)
			{
				PhotonView view = GetComponent<PhotonView>();
				if (view != null && view.instantiationData != null)
				{
					_lane = LaneManager.Instance.GetLaneByName((string)view.instantiationData[2]);
				}
			}
			return _lane;
		}
		set { _lane = value; }
	}

	/// <summary>
	/// The points the enemy walks through, the last being the end of its lane; setting them starts
	/// the walk again from the first.
	/// </summary>
	public virtual Vector3[] WayPoint
	{
		get { return _wayPoint; }
		set
		{
			_wayPoint = value;
			_currentWayPoint = 0;
			if (_wayPoint != null && _wayPoint.Length > 0)
			{
				_nextWayPoint = (_wayPoint[0] - transform.position).normalized;
			}
		}
	}

	/// <summary>
	/// True when the enemy attacks the local player's side, so its kill is the local player's.
	/// </summary>
	public bool IsLocal
	{
		get
		{
			if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer && !FortressGameManager.Instance.IsMultiplayerAIMatch)
			{
				return true;
			}
			return gameObject.layer == LayerMask.NameToLayer(FortressGameManager.Instance.MyNumber == 1 ? "EnemyLeft" : "EnemyRight");
		}
	}

	#endregion

	#region Unity messages

	/// <summary>
	/// Takes its name, lane and lane end from the spawn point's instantiation data (name, lane end,
	/// lane name, sync, time, index), scales its health to the match and joins the level.
	/// </summary>
	protected virtual void Start()
	{
		LoadSounds();
		_photonView = GetComponent<PhotonView>();
		if (_sprite == null)
		{
			_sprite = GetComponent<tk2dAnimatedSprite>();
		}
		_normalSpeed = _speed;
		_currentSpeed = _speed;
		CanBeAttacked = true;

		Vector3 laneEnd = transform.position;
		if (_photonView != null && _photonView.instantiationData != null)
		{
			name = (string)_photonView.instantiationData[0];
			laneEnd = (Vector3)_photonView.instantiationData[1];
			_lane = LaneManager.Instance.GetLaneByName((string)_photonView.instantiationData[2]);
		}
		else if (_lane != null)
		{
			laneEnd = _lane.End;
		}
		if (_lane != null)
		{
			gameObject.layer = LayerMask.NameToLayer(_lane.Player2 ? "EnemyRight" : "EnemyLeft");
		}
		if (_wayPoint == null)
		{
			WayPoint = new Vector3[] { laneEnd };
		}
		IsTravelingLeft = laneEnd.x < transform.position.x;

		_maxHealth *= EnemyScale();
		_health = _maxHealth;

		LevelManager.Instance.AddEnemy(this);
		PlayAnimation(_walkClip);
	}

	protected virtual void Update()
	{
		bool frozen = FortressGameManager.Instance.EnemyFreezeConsumableIsActive;
		if (_sprite != null)
		{
			_sprite.paused = frozen && !IsDead;
		}
		if (IsDead || frozen || _hasEnteredEndzone)
		{
			return;
		}

		FindPushedObject();
		FindTower();
		if (IsPushing)
		{
			FollowPushedObject();
		}
		else if (!IsAttacking && !_isStunned && !_isGrabbed && !_isEating)
		{
			Move();
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
	}

	protected virtual void OnDestroy()
	{
		if (LevelManager.Instance != null)
		{
			LevelManager.Instance.RemoveEnemy(this);
		}
	}

	#endregion

	#region Walking

	protected virtual void LoadSounds()
	{
		AudioController.Instance.LoadSound(_attackSound);
		AudioController.Instance.LoadSound(_deathSound);
	}

	/// <summary>
	/// One step along the waypoints at the current speed; past the last one the enemy is in the end
	/// zone.
	/// </summary>
	protected virtual void Move()
	{
		if (_wayPoint == null || _wayPoint.Length == 0 || _hasEnteredEndzone)
		{
			return;
		}

		Vector3 position = transform.position;
		Vector3 target = _wayPoint[_currentWayPoint];
		target.z = position.z;
		position = Vector3.MoveTowards(position, target, _currentSpeed * Time.deltaTime);
		transform.position = position;

		if (Vector3.Distance(position, target) < 0.01f)
		{
			_currentWayPoint++;
			if (_currentWayPoint >= _wayPoint.Length)
			{
				_currentWayPoint = _wayPoint.Length - 1;
				EnterEndzone();
				return;
			}
		}
		_nextWayPoint = (_wayPoint[_currentWayPoint] - position).normalized;
	}

	/// <summary>
	/// The enemy got through: the player whose side it attacks loses. In a versus match the owner
	/// of the enemy tells both players; a match against the computer has both sides here.
	/// </summary>
	private void EnterEndzone()
	{
		_hasEnteredEndzone = true;
		int side = gameObject.layer == LayerMask.NameToLayer("EnemyRight") ? 2 : 1;
		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
		{
			if (_photonView == null || _photonView.isMine)
			{
				RPCManager.Instance.EndGame(side);
			}
		}
		else if (FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			LevelManager.Instance.StartCoroutine(LevelManager.Instance.OnEnterEndzone(side));
		}
		else
		{
			LevelManager.Instance.OnEnterEndzone();
		}
	}

	private Vector3 TravelDirection
	{
		get { return new Vector3(IsTravelingLeft ? -1f : 1f, 0f, 0f); }
	}

	/// <summary>
	/// Puts its shoulder to a rock right in front of it; a rock it no longer touches is let go.
	/// </summary>
	protected virtual void FindPushedObject()
	{
		if (_pushedObject != null && (_pushedObject.IsDead || _isGrabbed || _isStunned))
		{
			StopPushing();
		}
		if (_pushedObject != null || _isGrabbed || _isStunned)
		{
			return;
		}

		RaycastHit hit;
		if (Physics.Raycast(transform.position, TravelDirection, out hit, _pushRange, 1 << gameObject.layer))
		{
			PushableEnemy pushable = hit.collider.GetComponent<PushableEnemy>();
			if (pushable != null && pushable != this && !pushable.IsDead && !pushable.IsGrabbed)
			{
				_pushedObject = pushable;
				_pushGap = Mathf.Abs(pushable.transform.position.x - transform.position.x);
				pushable.Pusher.Add(gameObject);
				IsPushing = true;
			}
		}
	}

	private void FollowPushedObject()
	{
		if (_pushedObject == null)
		{
			StopPushing();
			return;
		}
		Vector3 position = transform.position;
		position.x = _pushedObject.transform.position.x - TravelDirection.x * _pushGap;
		transform.position = position;
	}

	private void StopPushing()
	{
		if (_pushedObject != null)
		{
			_pushedObject.Pusher.Remove(gameObject);
		}
		_pushedObject = null;
		IsPushing = false;
	}

	#endregion

	#region Attacking towers

	/// <summary>
	/// Starts attacking the first tower in range ahead of it.
	/// </summary>
	protected virtual void FindTower()
	{
		if (!IsAttacking)
		{
			GameObject tower = GetTowerInRange();
			if (tower != null)
			{
				StartCoroutine(AttackTower(tower));
			}
		}
	}

	/// <summary>
	/// The nearest tower ahead of it within its range, or null.
	/// </summary>
	protected GameObject GetTowerInRange()
	{
		if (_isStunned || _isGrabbed || _isEating || IsDead)
		{
			return null;
		}
		RaycastHit hit;
		if (Physics.Raycast(transform.position, TravelDirection, out hit, _range, 1 << LayerMask.NameToLayer("Tower")))
		{
			return hit.collider.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Hits the tower every attack cooldown while it stands and is within reach.
	/// </summary>
	public virtual IEnumerator AttackTower(GameObject tower)
	{
		BaseTowerController target = FortressGameManager.Instance.GetTowerComponent(tower.name);
		if (target == null)
		{
			yield break;
		}

		float reach = Mathf.Abs(tower.transform.position.x - transform.position.x) + 10f;
		_towersUnderAttack++;
		if (!IsAttacking)
		{
			IsAttacking = true;
			StartedAttackingTower();
			PlayAnimation(_attackClip);
		}

		while (!IsDead && !_isGrabbed && tower != null && target.Health > 0 && Mathf.Abs(tower.transform.position.x - transform.position.x) <= reach)
		{
			if (!_isStunned && !_isEating && !FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
			{
				DamageTower(tower);
				yield return new WaitForSeconds(_attackCooldown);
			}
			else
			{
				yield return null;
			}
		}

		_towersUnderAttack--;
		if (_towersUnderAttack <= 0 && IsAttacking)
		{
			_towersUnderAttack = 0;
			IsAttacking = false;
			StoppedAttackingTower();
			if (!IsDead)
			{
				PlayAnimation(_walkClip);
			}
		}
	}

	protected virtual void DamageTower(GameObject tower)
	{
		BaseTowerController target = FortressGameManager.Instance.GetTowerComponent(tower.name);
		if (target != null)
		{
			AudioController.Instance.PlayCachedSound(_attackSound, 0.1f);
			target.ApplyDamage(_damage, gameObject);
		}
	}

	protected virtual void StartedAttackingTower()
	{
	}

	protected virtual void StoppedAttackingTower()
	{
	}

	#endregion

	#region Damage

	public virtual void ApplyDamage(float amountOfDamage)
	{
		if (IsDead)
		{
			return;
		}
		_health -= amountOfDamage;
		if (_health <= 0)
		{
			_health = 0;
			Killed(_deathClip);
		}
	}

	/// <summary>
	/// Deals damage in divisor equal ticks over seconds: 8 over 2 s in 4 ticks is 2 every 0.5 s.
	/// </summary>
	public virtual void ApplyDamageOverTime(float damage, float seconds = 2, int divisor = 4)
	{
		if (!IsDead)
		{
			StartCoroutine(DamageOverTimeRoutine(damage, seconds, divisor));
		}
	}

	private IEnumerator DamageOverTimeRoutine(float damage, float seconds, int divisor)
	{
		if (divisor < 1)
		{
			divisor = 1;
		}
		for (int i = 0; i < divisor && !IsDead; i++)
		{
			yield return new WaitForSeconds(seconds / divisor);
			ApplyDamage(damage / divisor);
		}
	}

	/// <summary>
	/// Killed by fire: dies at once with the burn animation.
	/// </summary>
	public void Burn()
	{
		Killed(_burnClip);
	}

	/// <summary>
	/// Killed by a headshot: dies at once with the headshot animation.
	/// </summary>
	public void Headshot()
	{
		Killed(_headshotClip);
	}

	/// <summary>
	/// A melee tower's shock back at its attacker.
	/// </summary>
	public void Shock(float amountOfDamage)
	{
		ApplyDamage(amountOfDamage);
	}

	/// <summary>
	/// Pushes the enemy back along its lane, towards where it came from.
	/// </summary>
	public void KnockBack(float distance)
	{
		if (distance <= 0 || IsDead || _isGrabbed)
		{
			return;
		}
		Vector3 position = transform.position;
		position.x -= TravelDirection.x * distance;
		if (_lane != null)
		{
			position.x = IsTravelingLeft ? Mathf.Min(position.x, _lane.Beginning.x) : Mathf.Max(position.x, _lane.Beginning.x);
		}
		transform.position = position;
		StopPushing();
	}

	public virtual bool Stun(GameObject stunner, float stunTime)
	{
		if (IsDead)
		{
			return false;
		}
		// Stuns do not add up: the longest remaining time wins.
		if (stunTime > _stunTimer)
		{
			_stunTimer = stunTime;
		}
		if (!_isStunned)
		{
			_isStunned = true;
			StartCoroutine(StunRoutine());
		}
		return true;
	}

	private IEnumerator StunRoutine()
	{
		while (_stunTimer > 0)
		{
			yield return null;
			_stunTimer -= Time.deltaTime;
		}
		_stunTimer = 0;
		_isStunned = false;
	}

	/// <summary>
	/// A slowing shot: damage, then the speed multiplied for a while (a stronger slow replaces a
	/// weaker one, a second one renews the time).
	/// </summary>
	public virtual void OnSlowProjectile(float speedMultiplier, float secondsSlowed, float amountOfDamage)
	{
		ApplyDamage(amountOfDamage);
		Slow(speedMultiplier, secondsSlowed);
	}

	/// <summary>
	/// A slime shot: damage, a slow, damage over time, and the slime shown on the enemy while it
	/// lasts.
	/// </summary>
	public virtual void OnSlimeProjectile(float speedMultiplier, float secondsSlowed, float initialDamage, float damagePerSecond, int stackAmount, GameObject slimePrefab)
	{
		ApplyDamage(initialDamage);
		if (IsDead)
		{
			return;
		}
		Slow(speedMultiplier, secondsSlowed);
		if (damagePerSecond > 0)
		{
			ApplyDamageOverTime(damagePerSecond);
		}
		if (slimePrefab != null && secondsSlowed > 0)
		{
			GameObject slime = Instantiate(slimePrefab, transform.position, transform.rotation) as GameObject;
			slime.transform.parent = transform;
			Destroy(slime, secondsSlowed);
		}
	}

	/// <summary>
	/// Enemies around a stinky one (itself included) are slowed while the stink lasts.
	/// </summary>
	public void MakeStinky(float stinkTime, float stinkRange, float speedMultiplier)
	{
		if (!IsDead)
		{
			StartCoroutine(StinkRoutine(stinkTime, stinkRange, speedMultiplier));
		}
	}

	private IEnumerator StinkRoutine(float stinkTime, float stinkRange, float speedMultiplier)
	{
		const float tick = 0.5f;
		for (float time = 0; time < stinkTime && !IsDead; time += tick)
		{
			foreach (EnemyBase enemy in LevelManager.Instance.Enemies.ToArray())
			{
				if (enemy != null && !enemy.IsDead && enemy.gameObject.layer == gameObject.layer &&
					Vector3.Distance(enemy.transform.position, transform.position) <= stinkRange)
				{
					enemy.Slow(speedMultiplier, tick);
				}
			}
			yield return new WaitForSeconds(tick);
		}
	}

	private void Slow(float speedMultiplier, float seconds)
	{
		if (IsDead || speedMultiplier >= 1f || seconds <= 0)
		{
			return;
		}
		if (_slowTimer > 0)
		{
			if (seconds > _slowTimer)
			{
				_slowTimer = seconds;
			}
			if (speedMultiplier < _slowMultiplier)
			{
				_currentSpeed = _currentSpeed / _slowMultiplier * speedMultiplier;
				_slowMultiplier = speedMultiplier;
			}
			return;
		}
		_slowMultiplier = speedMultiplier;
		_currentSpeed *= speedMultiplier;
		_slowTimer = seconds;
		StartCoroutine(SlowRoutine());
	}

	private IEnumerator SlowRoutine()
	{
		while (_slowTimer > 0)
		{
			yield return null;
			_slowTimer -= Time.deltaTime;
		}
		_slowTimer = 0;
		_currentSpeed /= _slowMultiplier;
		_slowMultiplier = 1f;
	}

	#endregion

	#region Towers that handle enemies

	/// <summary>
	/// A treadmill carries the enemy: its speed is multiplied while it is on it. False when the
	/// enemy cannot get on.
	/// </summary>
	public virtual bool OnTreadmillEnter(float speedMultiplier, TreadmilController treadmill)
	{
		if (IsDead || _isGrabbed || _isOnTreadmill || speedMultiplier <= 0)
		{
			return false;
		}
		_isOnTreadmill = true;
		CurrentTreadmill = treadmill;
		_treadmillMultiplier = speedMultiplier;
		_currentSpeed *= speedMultiplier;
		return true;
	}

	public virtual void OnTreadmillExit(float speedMultiplier)
	{
		if (!_isOnTreadmill)
		{
			return;
		}
		_currentSpeed /= _treadmillMultiplier;
		_treadmillMultiplier = 1f;
		_isOnTreadmill = false;
		CurrentTreadmill = null;
	}

	/// <summary>
	/// A generator holds the enemy: it stops walking and attacking until dropped. Only small enemies
	/// are held (the generator keeps and drops only those); a bigger one shrugs the hug off.
	/// </summary>
	public virtual void Grab(GeneratorTowerController generator)
	{
		if (IsDead || (SpawnData != null && SpawnData.Size != SpawnData.EnemySize.Small))
		{
			return;
		}
		_isGrabbed = true;
		StopPushing();
		if (_isOnTreadmill && CurrentTreadmill != null)
		{
			CurrentTreadmill.LetGoEnemy(gameObject);
		}
	}

	public virtual void Drop()
	{
		_isGrabbed = false;
		if (!IsDead)
		{
			PlayAnimation(_walkClip);
		}
	}

	/// <summary>
	/// A fusion generator lets go: the enemy lands back on its lane's row and walks on to its end.
	/// </summary>
	public IEnumerator FuseDrop()
	{
		yield return null;
		if (!IsDead && _lane != null)
		{
			transform.position = new Vector3(transform.position.x, _lane.End.y, transform.position.z);
			WayPoint = new Vector3[] { _lane.End };
		}
	}

	/// <summary>
	/// The enemy has been lured by a candy tower.
	/// </summary>
	public void SpotCandy()
	{
		_candySpotted = true;
	}

	/// <summary>
	/// The candy is gone: back to the end of its lane.
	/// </summary>
	public void UnSpotCandy()
	{
		_candySpotted = false;
		if (!IsDead && _lane != null)
		{
			WayPoint = new Vector3[] { _lane.End };
		}
	}

	/// <summary>
	/// Eats one canister a second, then the sugar rush knocks it back by knockback.
	/// </summary>
	public void EatCandy(int canisters, float knockback)
	{
		if (!IsDead)
		{
			StartCoroutine(EatCandyRoutine(canisters, knockback));
		}
	}

	private IEnumerator EatCandyRoutine(int canisters, float knockback)
	{
		_isEating = true;
		float timeLeft = canisters;
		while (timeLeft > 0 && !IsDead && !_isGrabbed)
		{
			yield return null;
			if (!FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
			{
				timeLeft -= Time.deltaTime;
			}
		}
		_isEating = false;
		_candySpotted = false;
		KnockBack(knockback);
	}

	#endregion

	#region Death

	/// <summary>
	/// Death by damage: the player it attacked gets the kill and its bounty.
	/// </summary>
	private void Killed(string clip)
	{
		if (IsDead)
		{
			return;
		}
		_health = 0;
		if (IsLocal)
		{
			LevelManager.Instance.Kills++;
			if (_bounty > 0)
			{
				LevelManager.Instance.IncreaseEconomy(_bounty);
			}
		}
		_dyingClip = clip;
		Die();
	}

	/// <summary>
	/// Stops the enemy for good, plays its death and removes it once that is over; it leaves the
	/// level's lists as it is destroyed.
	/// </summary>
	public virtual void Die()
	{
		if (IsDead)
		{
			return;
		}
		IsDead = true;
		CanBeAttacked = false;
		StopAllCoroutines();
		IsAttacking = false;
		_towersUnderAttack = 0;
		if (collider != null)
		{
			collider.enabled = false;
		}
		StopPushing();
		if (_isOnTreadmill && CurrentTreadmill != null)
		{
			CurrentTreadmill.LetGoEnemy(gameObject);
		}
		// A held enemy stopped counting toward the threat when it was grabbed.
		if (!_isGrabbed && EnemySpawner.Instance != null && SpawnData != null)
		{
			EnemySpawner.Instance.CurrentThreat -= SpawnData.Threat;
		}

		AudioController.Instance.PlayCachedSound(_deathSound, 0.1f);
		PlayAnimation(string.IsNullOrEmpty(_dyingClip) ? _deathClip : _dyingClip);
		StartCoroutine(RemoveAfterDeath());
	}

	private IEnumerator RemoveAfterDeath()
	{
		yield return new WaitForSeconds(_deathTime);
		if (PhotonNetwork.networkingPeer.instantiatedObjects.ContainsValue(gameObject))
		{
			// The owner removes a networked enemy for both players.
			if (_photonView == null || _photonView.isMine)
			{
				PhotonNetwork.Destroy(gameObject);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	#endregion

	protected void PlayAnimation(string clip)
	{
		if (_sprite != null && !string.IsNullOrEmpty(clip))
		{
			_sprite.Play(clip);
		}
	}

	/// <summary>
	/// Health grows with the match's enemy scale (versus matches and endless levels).
	/// </summary>
	private float EnemyScale()
	{
		if (FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer || FortressGameManager.Instance.IsMultiplayerAIMatch)
		{
			return RPCManager.Instance != null ? RPCManager.Instance.CurrentEnemyScale : 1f;
		}
		if (LevelManager.Instance.CurrentLevel != null)
		{
			return LevelManager.Instance.CurrentLevel.CurrentEnemyScale;
		}
		return 1f;
	}
}

/*
 * Drives a bomb tower that rolls along its lane on the x axis and blows up on the first enemy or
 * boss it meets, spawning an explosion object that deals the damage. Start picks the start
 * position and direction. Update moves the bomb, speeds it up while an enemy is in range when the
 * premium talent is on, and kills it near the lane's beginning. OnTriggerStay calls Explode, which
 * _hasExploded limits to one explosion.
 */
using UnityEngine;

public class TurtleBombController : BaseTowerController {
	
	#region Custom Inspector Variables
	[SerializeField]
	protected GameObject _explosionPrefab;
	[SerializeField]
	string _turtleBombSound;
	#endregion
	
	#region Protected Variables
	float _speed;
	protected bool _hasExploded;
	bool _isCharging;
	
	bool _shouldMoveToStart = true;
	public bool ShouldMoveToStart
	{
		get { return _shouldMoveToStart; }
		set { _shouldMoveToStart = value; }
	}
	#endregion
	
	#region Public Methods
	public override void Start()
	{
		base.Start();
		
		// When it was sent over the network, the sixth instantiation value decides whether the
		// bomb is moved to the lane's first tile.
		if (_photonView != null && _photonView.instantiationData != null && _photonView.instantiationData.Length >= 6)
		{
			_shouldMoveToStart = (bool)_photonView.instantiationData[5];
		}
		
		if (_shouldMoveToStart)
			MoveToStart();
		
		if (_tile != null && _tile.name.Contains("Player2"))
		{
			// Player2 bombs travel toward negative x, so both the base speed and the charge bonus
			// change sign. _speed is copied only after this flip.
			_moveSpeed *= -1;
			_towerSpecial1 *= -1;
		}
		_speed = _moveSpeed;
		AudioController.Instance.LoadSound(_turtleBombSound);
	}
	
	public override void Update()
	{
		if (_isStarted && !_isStunned)
		{
			if (Time.timeScale > 0)
				AudioController.Instance.PlayCachedSound(_turtleBombSound, 4f * Time.timeScale);
			
			transform.position += new Vector3(_speed * Time.deltaTime, 0, 0);
			
			if (Mathf.Abs(transform.position.x - _tile.CurrentLane.Beginning.x) <= 5)
			{
				Die(false);
			}
			if (_premiumTalentEnabled)
			{
				if (GetEnemyInRange() != null)
				{
					if (!_isCharging)
					{
						// Charging adds _towerSpecial1 to the speed and doubles the animation
						// rate. For example 10 + 5 = 15, or -10 + -5 = -15 for Player2.
						_speed = _moveSpeed + _towerSpecial1;
						_sprite.anim.clips[0].fps = 48;
						_isCharging = true;
					}
				}
				else if (_isCharging)
				{
					_speed = _moveSpeed;
					_sprite.anim.clips[0].fps = 24;
					_isCharging = false;
				}
			}
		}
	}
	
	#endregion
	
	#region Combat Methods
	
	/// <summary>
	/// Left empty, so contact is handled only in OnTriggerStay.
	/// </summary>
	public override void OnTriggerEnter(Collider other)
	{}
	
	public virtual void OnTriggerStay(Collider other)
	{
		EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
		if (enemy != null)
		{
			if (_isStarted && other.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
			{
				// Normal enemies count only when they are in this bomb's lane; the boss branch
				// below skips that check.
				if(_isStunned == false && enemy.Lane == BaseTile.CurrentLane)
					Explode();
			}
		}
		else if(FortressGameManager.Instance.GetBossComponent(other.name) != null)
		{
			if (_isStarted && other.gameObject.layer == LayerMask.NameToLayer(_enemyLayer) && _isStunned == false)
				Explode();
		}
	}
	
	#endregion
	
	#region Protected Methods
	
	protected void Explode()
	{
		if (!_hasExploded && !_isStunned)
		{
			_hasExploded = true;
			var explosion = Instantiate(_explosionPrefab, transform.position, Quaternion.identity) as GameObject;
			var explosionScript = explosion.GetComponent<TurtleBombExplosion>();
			explosionScript.EnemyLayer = _enemyLayer;
			explosionScript.Damage = (int)_amountOfDamage;
			Die(false);
		}
	}
	
	void MoveToStart()
	{
		if(_tile == null)
			return;
		
		Tile startingTile = _tile.CurrentLane.BeginningTile;
		
		transform.position = startingTile.transform.position;
	}
	
	public override bool Stun(GameObject stunner, float stunTime)
	{
		if (_sprite != null)
		{
			_sprite.color = new Color(0,0,1,1);
			_sprite.Stop();
		}
		
		// Keeps the longer stun time. ExpireStun is started only when the bomb is not already
		// stunned, so repeated stuns extend the timer without adding a second coroutine.
		if(stunTime > _stunTimer)
			_stunTimer = stunTime;
		
		if (!_isStunned)
		{
			StartCoroutine(ExpireStun());
		}
		_isStunned = true;
		
		return true;
	}
	
	public override void UnStun()
	{
		_isStunned = false;
		
		if (_sprite != null)
		{
			_sprite.color = new Color(1,1,1,1);
			_sprite.Play();
		}
		
	}
	#endregion


}

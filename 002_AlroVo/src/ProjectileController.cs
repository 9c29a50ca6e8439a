using UnityEngine;

/// <summary>
/// Base of every tower projectile. The tower hands it its options (damage, damage over time,
/// stack, knockback, slow, stun, range, premium, random seed); it flies along x at its speed until
/// it has covered its range, and hits the first enemy on its enemy layer that it touches.
/// </summary>
public class ProjectileController : MonoBehaviour
{
	[SerializeField] protected float _speed = 300f;
	[SerializeField] protected string _projectileSound = string.Empty;

	protected float _xOrigin;
	protected string _enemyLayer;
	protected float _damageOverTimePerSecond;
	protected bool _hasDamagedEnemy;
	private float _slowSpeedMultiplier = 1f;

	public float AmountOfDamage { get; set; }

	/// <summary>
	/// How far along x the projectile flies before it is removed.
	/// </summary>
	public float XRange { get; set; }

	/// <summary>
	/// The layer name of the enemies it may hit.
	/// </summary>
	public string EnemyLayer
	{
		get { return _enemyLayer; }
		set { _enemyLayer = value; }
	}

	public bool IsPremium { get; set; }

	public float DamageOverTimePerSecond
	{
		get { return _damageOverTimePerSecond; }
		set { _damageOverTimePerSecond = value; }
	}

	/// <summary>
	/// How many enemies a piercing or chaining projectile may still hit.
	/// </summary>
	public int StackAmount { get; set; }

	/// <summary>
	/// The knockback distance; zero or less means none.
	/// </summary>
	public float Knockback { get; set; }

	public float SlowSeconds { get; set; }

	/// <summary>
	/// The slowed enemy's speed multiplier; 1 means no slow.
	/// </summary>
	public float SlowSpeedMultiplier
	{
		get { return _slowSpeedMultiplier; }
		set { _slowSpeedMultiplier = value; }
	}

	public float StunTime { get; set; }
	public int RandomSeed { get; set; }

	/// <summary>
	/// Units a second along x; negative flies left (player 2's towers).
	/// </summary>
	public float Speed
	{
		get { return _speed; }
		set { _speed = value; }
	}

	protected virtual void Start()
	{
		_xOrigin = transform.position.x;
		AudioController.Instance.LoadSound(_projectileSound);
	}

	protected virtual void Update()
	{
		transform.position += new Vector3(_speed * Time.deltaTime, 0, 0);
		if (XRange > 0 && Mathf.Abs(transform.position.x - _xOrigin) >= XRange)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// The first attackable enemy on the enemy layer takes the hit (and its knockback, slow, stun
	/// and damage over time); a boss takes the damage. The projectile is spent on it.
	/// </summary>
	public virtual void OnTriggerEnter(Collider other)
	{
		if (_hasDamagedEnemy)
		{
			return;
		}

		EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);
		BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
		if (enemy != null)
		{
			if (enemy.IsDead || enemy.IsGrabbed || !enemy.CanBeAttacked || enemy.gameObject.layer != LayerMask.NameToLayer(_enemyLayer))
			{
				return;
			}
			_hasDamagedEnemy = true;
			enemy.ApplyDamage(AmountOfDamage);
			if (!enemy.IsDead)
			{
				if (Knockback > 0)
				{
					enemy.KnockBack(Knockback);
				}
				if (SlowSeconds > 0 && SlowSpeedMultiplier < 1)
				{
					enemy.OnSlowProjectile(SlowSpeedMultiplier, SlowSeconds, 0);
				}
				if (StunTime > 0)
				{
					enemy.Stun(gameObject, StunTime);
				}
				if (_damageOverTimePerSecond > 0)
				{
					enemy.ApplyDamageOverTime(_damageOverTimePerSecond);
				}
			}
		}
		else if (boss != null && !boss.IsDead)
		{
			_hasDamagedEnemy = true;
			boss.ApplyDamage(AmountOfDamage, gameObject);
		}
		else
		{
			return;
		}

		AudioController.Instance.PlayCachedSound(_projectileSound, 0.1f);
		Destroy(gameObject);
	}
}

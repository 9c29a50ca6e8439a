/*
 * Base component for a boss with health. During Awake the maximum health may be replaced by a
 * MaxHealth attribute from the game item data found under _labelId. Health then starts at that
 * maximum, and the object is added to the level environment. Start registers the boss in
 * FortressGameManager.CurrentBosses under its object name, and OnDestroy removes it. Every damage
 * path subtracts from _health and calls Die once health drops below zero, which stops spawning,
 * kills all enemies and flags the current level's boss as defeated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ItemsManager = SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager;
using SkyVu.Common.Enums;

public class BossBase : MonoBehaviour
{
	[SerializeField]
	protected float _maxHealth;
	[SerializeField]
	private int _labelId = -1;
	protected float _health;

    protected tk2dAnimatedSprite _animatedSprite;
    protected bool _isDead;

    public bool IsDead
    {
        get
        {
            return _isDead;
        }
    }

    public float Health
    {
        get
        {
            return _health;
        }
    }

     /// <summary>
     /// Scans every BaseTowerController in the scene and keeps those whose MyNumber equals the
     /// local player's number.
     /// </summary>
     protected List<BaseTowerController> GetAllTowers()
    {
        BaseTowerController[] allTowers = FindObjectsOfType(typeof(BaseTowerController)) as BaseTowerController[];
        List<BaseTowerController> alliedTowers = new List<BaseTowerController>();
        foreach (var tower in allTowers)
        {
            if (tower.MyNumber == FortressGameManager.Instance.MyNumber)
            {
                alliedTowers.Add(tower);
            }
        }
        return alliedTowers;
    }

    private void GetObmeLorNetworkValues()
    {
        if (_labelId >= 0 && DataManager.Instance.GameItemDictionary != null && DataManager.Instance.GameItemDictionary.ContainsKey(_labelId))
        {
            ItemsManager.GameItem go = DataManager.Instance.GameItemDictionary[_labelId];
            foreach (ItemsManager.GameItem.GameItemAttribute attribute in go.Attributes)
            {
                ItemsManager.GameItemAttributeType gat = (ItemsManager.GameItemAttributeType)attribute.GameItemAttributeType;
                if (gat == ItemsManager.GameItemAttributeType.MaxHealth)
                {
                    // The attribute value is cast to int, dropping any fraction before it becomes
                    // the maximum health.
                    int value = (int)attribute.Value.Value;
                    _maxHealth = value;
                }
            }
        }
    }

    protected virtual void Awake()
    {
        GetObmeLorNetworkValues();
        // Must follow GetObmeLorNetworkValues so the starting health uses the overridden maximum.
        _health = _maxHealth;
        _animatedSprite = GetComponent<tk2dAnimatedSprite>();
        LevelManager.Instance.Environment.AddEnvironmentObject(gameObject);
    }

    protected virtual void Start()
    {
        FortressGameManager.Instance.CurrentBosses.Add(name, this);
    }

    public virtual void ApplyDamage(float amountOfDamage, GameObject attacker)
	{
		_health -= amountOfDamage;
		// The check is strictly below zero, so health of exactly 0 does not trigger Die.
		if (_health < 0)
		{
			Die();
		}
	}

    public virtual void ApplyDamage(float amountOfDamage)
    {
        _health -= amountOfDamage;
        if (_health < 0)
        {
            Die();
        }
    }

    public virtual void ApplyDamageOverTime(float damage, float seconds = 2, int divisor = 4)
    {
        StartCoroutine(DamageOverTimeRoutine(damage, seconds, divisor));
    }

    private IEnumerator DamageOverTimeRoutine(float damage, float seconds = 2, int divisor = 4)
    {
        // A divisor below 1 is clamped to 1 so there is at least one tick and no division by zero.
        if (divisor < 1)
        {
            divisor = 1;
        }
        for (int i = 0; i < divisor; i++)
        {
            // Splits the total evenly: damage 8, seconds 2 and divisor 4 deal 2 damage every 0.5
            // seconds, 8 in all.
            yield return new WaitForSeconds(seconds / divisor);
            ApplyDamage(damage / divisor);
        }
    }

    public virtual void OnSlowProjectile (float speedMultiplier, float secondsSlowed, float amountOfDamage, GameObject attacker)
	{
		// The base class ignores the slow values and applies only the damage.
		ApplyDamage(amountOfDamage, attacker);
	}

    public virtual void OnSlimeProjectile(float speedMultiplier, float secondsSlowed, float initialDamage, float damagePerSecond, GameObject attacker, int stackAmount)
    {
        ApplyDamage(initialDamage, attacker);
        // Uses the defaults of 2 seconds and 4 ticks, so the total over time equals
        // damagePerSecond itself. For example, 10 gives four ticks of 2.5; stackAmount and the
        // slow values are ignored here.
        ApplyDamageOverTime(damagePerSecond);
    }

    protected virtual void Die()
	{
		EnemySpawner.Instance.StopSpawning ();
		LevelManager.Instance.KillAllEnemies ();
		LevelManager.Instance.CurrentLevel.BossDefeated = true;
	}

	protected void PlayAnimation(string clip)
	{
		_animatedSprite.Play (clip);
	}

    protected virtual void OnDestroy()
    {
        FortressGameManager.Instance.CurrentBosses.Remove(name);
    }
}

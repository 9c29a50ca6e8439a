using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tower controller.
/// </summary>
public class FortressTowerController : BaseTowerController 
{
    [SerializeField]
    private string[] _stateAnimationNames;
    [SerializeField]
    private int _labelId;   // This is used to connect to the "database" for the real value of the modified tower stats
    [SerializeField]
    private float[] _upgradesValuesA;
    [SerializeField]
    private float[] _upgradesValuesB;
    [SerializeField]
    private bool _damagesEnemies;
    [SerializeField]
    private bool _teleportsEnemies;
    [SerializeField]
    private string _damageSound;
    // Counters
    private float _lastTeleportTime;
    private int _level;
    private string _currentState = string.Empty;

    #region MonoBehaviour
    /// <summary>
    /// Setup for the gameObject
    /// </summary>
    public override void Start()
    {
        AudioController.Instance.LoadSound(_damageSound);

        // First do photonStuff
        if (_photonView != null && _photonView.instantiationData != null)
        {
            // Instantiation data must hold, in order, the name, the enemy layer, a double start
            // time and an int level; the casts throw if the types differ.
            name = (string)_photonView.instantiationData[0];
            _enemyLayer = (string)_photonView.instantiationData[1];
            _startTime = (double)_photonView.instantiationData[2];
            _level = (int)_photonView.instantiationData[3];
        }     

        // Add relevant information to the global list of current towers in play
        
        if (!FortressGameManager.Instance.CurrentTowers.ContainsKey(gameObject.name))
        {
            FortressGameManager.Instance.CurrentTowers.Add(gameObject.name, this);
        }
        else
        {
            FortressGameManager.Instance.CurrentTowers[gameObject.name] = this;
        }

        // Also populate stats from the "database"
        Tower tower = TowerInfo.Instance.GetTower(_towerName);

        if (tower != null)
        {
            // Base stats go in first and PopulateStats then adds to max health, so running these
            // in the other order would lose the upgrade.
            SetBaseStats(tower);    // This should really be called after the populatestats in case the base changes
        } 

        PopulateStats(_level);

        // Health begins full only once max health includes the level bonus.
        base._health = _maxHealth;

	    StartCoroutine(StartWhenReady());

        StartCoroutine(AddToEnvironmentObjects());
    }

    /// <summary>
    /// Adds this tower to the list o environment objects.
    /// </summary>
    /// <returns>The to environment objects.</returns>
    private IEnumerator AddToEnvironmentObjects()
    {
        // The coroutine polls every frame until the level manager exists, so a tower spawned
        // before it still gets registered.
        while (LevelManager.Instance == null)
        {
            yield return null; 
        }

        if (LevelManager.Instance.Environment != null)
        {
            LevelManager.Instance.Environment.AddEnvironmentObject(gameObject);
        }
    }

    /// <summary>
    /// Populate information from the Data manager (actual game "database")
    /// </summary>
    /// <param name="level">Level.</param>
    private void PopulateStats(int level)
    {
        if (DataManager.Instance.GameItemDictionary.ContainsKey(_labelId))
        {
            SkyVuEngine.SkyVuNetwork.Client.Managers.ItemsManager.GameItem gameItem = DataManager.Instance.GameItemDictionary[_labelId];

            foreach (var attribute in gameItem.Attributes)
            {
                float? result = SkyVu.Common.Parsers.ParseFloat(attribute.Value);

                if (result != null)
                {
                    switch (attribute.GameItemAttributeType)
                    {
                        // Attribute type 105 sets max health; any other type is ignored.
                        case 105: // Max Health

                            _maxHealth = result.Value;

                            // Get the correct value according to the level
                            if (attribute.StringValue.Length > 0 && level > 0)
                            {
                                List<float> values = ParseUpgradeString(attribute.StringValue);

                                // Levels start at 1, so level 1 reads index 0; level 0 or below
                                // adds no upgrade.
                                level -= 1;

                                // Make sure the array is big enough first
                                if (values.Count > level)
                                {
                                    _maxHealth += values[level];
                                }
                            }

                            break;
                        default:
                            break;
                    }
                }
            }
        }
        else
        {
            // When the item is missing from the data, the serialized upgrade array is used and a
            // too-high level is clamped to its last entry.
            level -= 1;
            
            // In case some other value was used instead
            if (_upgradesValuesA.Length <= level)
            {
                level = _upgradesValuesA.Length - 1;
            }
            
            //HACK: Make sure its not -1
            if (level >= 0 && _upgradesValuesA.Length > 0)
            {
                _maxHealth += _upgradesValuesA[level];
            }
        }
    }
    
    /// <summary>
    /// Parses the upgrade string.
    /// </summary>
    /// <returns>The upgrade string.</returns>
    /// <param name="upgradeString">Upgrade string.</param>
    /// <remarks>Upga strings are stored with semi-colons like: "3;4;5"</remarks>
    private List<float> ParseUpgradeString(string upgradeString)
    {
        // Entries that fail to parse are dropped, which moves every later value down one index.
        string[] valueStrings = upgradeString.Split(';');
        List<float> floatResults = new List<float>();

        foreach (string valueString in valueStrings)
        {
            float? result = SkyVu.Common.Parsers.ParseFloat(valueString);

            if (result != null)
            {
                floatResults.Add(result.Value);
            }
        }

        return floatResults;
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update()
	{
	}
	#endregion

    #region Utility
    /// <summary>
    /// Sets the frame based on the fortress's current state (how damaged it is)
    /// </summary>
    private void SetFortressStateFrame()
	{
		if (_stateAnimationNames.Length > 0)
		{ 
			// Percent health
			float amountDamaged = (_health / _maxHealth);
            
           	// With 4 states and 30% health left, 4 * 0.7 = 2.8 gives index 2; full health gives 0,
           	// and zero or lower health clamps to the last state.
           	int spriteIndex = Mathf.Clamp ( (int)(_stateAnimationNames.Length * (1 - amountDamaged)), 0, _stateAnimationNames.Length - 1);

			// Sets the current sprite index
            _sprite.Play(_stateAnimationNames[spriteIndex]);

            // The damage sound plays only when the state changes, not on every hit.
            if (_stateAnimationNames[spriteIndex] != _currentState)
            {
                _currentState = _stateAnimationNames[spriteIndex];
                AudioController.Instance.PlayCachedSound(_damageSound, 0.1f);
            }
		}
	}
	#endregion

    #region IDamagable members
	/// <summary>
	/// Applies the damage.
	/// </summary>
	/// <param name="amountOfDamage">Amount of damage.</param>
	public override void ApplyDamage(float amountOfDamage, GameObject attacker) 
	{
        // Hits taken before the tower has started are ignored, with no health loss and no
        // retaliation.
        if (_isStarted)
        {
            EnemyBase enemyBase = null;

    		// Retaliation uses this tower's own damage stat, not the amount of the incoming hit,
    		// and skips grabbed or untargetable enemies.
    		if (_damagesEnemies && _amountOfDamage > 0)
            {
                // Damage the enemy that attacked us
                enemyBase = FortressGameManager.Instance.GetEnemyComponent(attacker.name);               

                if (enemyBase != null && enemyBase.CanBeAttacked && !enemyBase.IsGrabbed)
                {
                    enemyBase.ApplyDamage(_amountOfDamage);
                }
            }

            // Check to see if the Fortress KnocksBack the Attacker
            if (_teleportsEnemies)
            {
                // Knockback is rate-limited by _towerSpecial2 seconds; a last time of zero means
                // it has never fired, so the first one always goes through.
                if (Time.time > _lastTeleportTime + _towerSpecial2 || _lastTeleportTime == 0)
                {
                    // Make sure the attacker is there in case it didn't have amount of damage
                    if (enemyBase == null)
                    {
                        enemyBase = FortressGameManager.Instance.GetEnemyComponent(attacker.name);
                    }

                    if (enemyBase != null)
                    {
                        enemyBase.KnockBack(_towerSpecial1);
                        _lastTeleportTime = Time.time;
                    }
                }
            }

            _health -= amountOfDamage;

            FortressWasDamaged();
        }
	}

    /// <summary>
    /// Fortress was damaged.
    /// </summary>
    private void FortressWasDamaged()
    {
        if (_healthBar != null)
        {
            _healthBar.SetHealth(_health, _maxHealth);

        }
        // This shoud honeslty just be a effect thats played on Stage 3, but sadly their is some hitches.. 

        StartCoroutine(DamageGlobal());

        // Only the owning client counts the destroyed tower, so networked play does not count it
        // twice.
        if (_health <= 0)
        {
            if (IsLocal)
            {
                LevelManager.Instance.TowersDestroyed += 1;
            }

            Die();

			GameHUDMenuController.Instance.Hero.Distress();
        }

        // This runs after Die, so the frame for the destroyed state is still shown.
        SetFortressStateFrame();
    }

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="other">Other.</param>
	public override void OnTriggerEnter(Collider other)
	{
	}
    #endregion
}

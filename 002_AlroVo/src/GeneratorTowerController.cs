using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeneratorTowerController : BaseTowerController 
{
    #region Variables
	private GameObject _huggedHuggable;	// The huggable the generator is currently holding
	private bool _canGrab;	// Tells us if this character can grab currently
	private GameObject _arms;	// The arm prefab
	private float _damage;	// The damage to deal to the bloon we are holding
	private bool _isBehind;	// Tells us if we are behind or infront of the playermonkey
	
	[SerializeField]
	private GameObject _generatorArms;	// The arms prefab
    [SerializeField]
    private GameObject _coinPrefab;
    [SerializeField]
    private GameObject _badCoinPrefab;
    [SerializeField]
    private AudioClip _badCoinNoise;
    [SerializeField]
    private AudioClip _powerUpSound;
    [SerializeField]
    private AudioClip _powerDownSound;
    [SerializeField]
    private bool _destroyAfterUse;
    [SerializeField]
    protected float _economyCollectionCooldownTime = 1;
    [SerializeField]
    private Vector3 _armsOffset = new Vector3(0, 0, 0.2f);
    [SerializeField]
    private Vector3 _armsScale = new Vector3(1.2f, 1.2f, 1);
    [SerializeField]
    private string _economyGainSfx = "sfx_generate_economy";
    #endregion

    #region Properties
    public GameObject HuggedHuggable
    {
        get { return _huggedHuggable; }
        set { _huggedHuggable = value; }
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// Setup
    /// </summary>
    public override void Start()
    {
        base.Start();

        AudioController.Instance.LoadSound(_economyGainSfx);

        StartCoroutine("Wait");       
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public override void Update()
	{
        if (_isStarted)
        {
    		base.Update();

		    // Only one huggable is held at a time, and grabbing waits for the delay after start.
		    if (_canGrab && _huggedHuggable == null && !_isBehind && !_isStunned && _monkey == null)
		    {
                // In multiplayer only player 1 decides grabs and sends them over RPC, so both
                // clients grab the same enemy.
                if (FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer || FortressGameManager.Instance.MyNumber == 1)
                {
                    GameObject enemy = GetEnemyInRange();

                    // See if we don't need to override this for bosses

                    if (enemy != null && FortressGameManager.Instance.GetBossComponent(enemy.name) == null)
                    {
                        if (FortressGameManager.Instance.CurrentGameType == SkyVuEngine.Core.Enums.GameType.Multiplayer)
                        {
                            RPCManager.Instance.GeneratorGrabHuggable(this.name, enemy.name);
                        }
                        else
                        {
                            GrabHuggable(enemy);
                        }
                    }
                }
		    }
        }
	}

	/// <summary>
	/// Wait for a period of time before grabbing.
	/// </summary>
	/// <returns>The coroutine</returns>
	private IEnumerator Wait()
	{
		// Grabbing is held off for four end-of-frame yields after Start.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
			
		_canGrab = true;
	}
	
	/// <summary>
	/// A coroutine we use when we collide
	/// </summary>
	/// <param name="other">the collider we collide with</param>
    private IEnumerator TriggerCollision(Collider other)
    {
        // Triggers that arrive early are kept waiting until grabbing is allowed, not dropped.
        while (!_canGrab || !_isStarted)
        {
            yield return new WaitForEndOfFrame();
        }

        // The checks run again after the wait because things may have changed in the meantime.
        if (_huggedHuggable == null && !_isBehind && other != null && other.gameObject.layer == LayerMask.NameToLayer(_enemyLayer) && !_isStunned && _monkey == null)
        {
            if (FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer || FortressGameManager.Instance.MyNumber == 1)
            {
                // See if we don't need to override this for bosses

                if (FortressGameManager.Instance.GetBossComponent(other.name) == null)
                {
                    if (FortressGameManager.Instance.CurrentGameType == SkyVuEngine.Core.Enums.GameType.Multiplayer)
                    {
                        RPCManager.Instance.GeneratorGrabHuggable(this.name, other.gameObject.name);
                    }
                    else
                    {
                        GrabHuggable(other.gameObject);
                    }
            	}
			}
        }
    }
    
    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="other">Other.</param>
	public override void OnTriggerEnter(Collider other)
	{
        StartCoroutine(TriggerCollision(other));
    }
    #endregion

    #region Utility
    protected virtual bool HuggableCanBeGrabbed(EnemyBase enemy)
    {
        return (enemy != null && enemy.CanBeGrabbedByGenerator && !enemy.IsGrabbed && !enemy.IsDead && (enemy.Lane == BaseTile.CurrentLane));
    }

    /// <summary>
    /// Grabs the huggable.
    /// </summary>
    /// <param name="huggable">Huggable.</param>
    public virtual void GrabHuggable(GameObject huggable)
    {
        if (huggable != null)
        {
            if (_huggedHuggable == null)
            {
                EnemyBase enemyBase = FortressGameManager.Instance.GetEnemyComponent(huggable.name);               

                if (!HuggableCanBeGrabbed(enemyBase))
                {
                    return;
                }

                // Small bloons do not detach so they can continue to jump and move
                if (enemyBase.SpawnData.Size != SpawnData.EnemySize.Small)
                {
                    enemyBase.Grab(this);
                }
                else
                {
                    _huggedHuggable = huggable;

                    if (!_isBehind)
                    {
                        // The generator moves back 0.1 on z so the small enemy draws in front of
                        // it, and MoveToFront undoes this.
                        transform.position += new Vector3(0, 0, 0.1f);
                        _isBehind = true;
                    }

                    if (FortressGameManager.Instance.MyNumber == _myNumber)
                    {
                        GameAchievementManager.Instance.AwardAchievement("F01", 3f, false);
                    }

                    // Damage per tick is a percentage of health at grab time: 40 health at 25
                    // deals 10 a tick, so four ticks kill it.
                    _damage = (enemyBase.CurrentHealth * ( _amountOfDamage / 100f));

                    enemyBase.Grab(this);
                    enemyBase.WayPoint = new[] { _tile.CurrentLane.End };

                    if (EnemySpawner.Instance != null)
                    {
                        // This reads SpawnData without a null check, unlike the fusion version.
                        EnemySpawner.Instance.CurrentThreat -= _huggedHuggable.GetComponent<SpawnData>().Threat;
                    }

                    StartCoroutine(GrabHuggable());
                }
            }
        } 
    }

    /// <summary>
    /// Grabs the bloon
    /// </summary>
    private IEnumerator GrabHuggable()
    {
        // The arms appear half a second after the grab, and coins start half a second later.
        yield return new WaitForSeconds(0.5f);
		
        // create the arm
        _arms = (GameObject)Instantiate(_generatorArms, transform.position - _armsOffset, transform.rotation);

        var armsController = _arms.GetComponent<ArmsController>();

        armsController.Parent = this;

        var armsSprite = _arms.GetComponent<tk2dAnimatedSprite>();
        armsSprite.scale = _armsScale;

        _sprite.Play(_attackClip);
        armsSprite.Play("GrabArms");

        // play growing sound
        AudioController.Instance.PlayAudioEffect(_powerUpSound);

        yield return new WaitForSeconds(0.5f);

        _sprite.Play("Hold");
        armsSprite.Play("HoldArms");

        // Start producing money and reducing enemy health
        StartCoroutine(CollectEconomy());
    }
    
    /// <summary>
    /// Collects the economy.
    /// </summary>
    /// <returns>The economy.</returns>
    protected virtual IEnumerator CollectEconomy()
    {
        while (_huggedHuggable != null)
        {
            if (!_isStunned && _monkey == null)
            {
                // Note: inverted tags?...
                if (_huggedHuggable.tag == "Zombie")
                {
                    LevelManager.Instance.DecreaseEconomy((int)_towerSpecial1);

                    UnCollectAnimation();
                }
                else
                {
                    CollectAnimation();  
                }
            
                EnemyBase huggable = FortressGameManager.Instance.GetEnemyComponent(_huggedHuggable.name);

                huggable.ApplyDamage(_damage);
                
                // The loop stops once the held enemy reaches zero health, and a tower marked for
                // one use dies with it.
                if (huggable.CurrentHealth <= 0)
                {
                    if (_destroyAfterUse)
                    {
                        Die();
                    }
                    
                    break;
                }
                
                float endTime = Time.time + _economyCollectionCooldownTime;

                // The cooldown is checked every 0.1s, so a drop ends collection within about 0.1s
                // and not after the full wait.
                while (Time.time < endTime)
                {
                    if (_huggedHuggable == null)
                    {
                        DoneCollecting();
                        yield break;
                    }
                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }

        DoneCollecting();
    }

    /// <summary>
    /// Show bad coin.
    /// </summary>
    protected void UnCollectAnimation()
    {
        Instantiate(_badCoinPrefab, transform.position + new Vector3(0, 32, -5), Quaternion.identity);

        // In cooperative play only the client that owns the tile hears the sound; in other modes
        // everyone hears it.
        if (FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer ||
            (_tile.name.Contains("Player1") && FortressGameManager.Instance.MyNumber == 1) ||
            (_tile.name.Contains("Player2") && FortressGameManager.Instance.MyNumber == 2))

        {
            AudioController.Instance.PlayAudioEffect(_badCoinNoise);
        }
    }

    /// <summary>
    /// Animate the coinPrefab and increase the player's money
    /// Called by the coin generator when that type collects economy
    /// </summary>
    protected void CollectAnimation()
    {
        GameObject coin = Instantiate(_coinPrefab, new Vector3(transform.position.x, transform.position.y + 32, -2.25f), Quaternion.identity) as GameObject;

        CoinScript coinScript = coin.GetComponent<CoinScript>();

        // Coins count for this player in solo play or when this client owns the tower.
        if (FortressGameManager.Instance.CurrentGameMode == SkyVuEngine.Core.Enums.GameMode.Campaign || _myNumber == FortressGameManager.Instance.MyNumber)
        {
            coinScript.IsMine = true;
        }
        else
        {
            coinScript.IsMine = false;
        }

        // The coin amount is truncated to an int, so 7.9 gives 7.
        coin.GetComponent<CoinScript>().CollectionAmount = (int)_towerSpecial1;

        if (FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer ||
            (_tile.name.Contains("Player1") && FortressGameManager.Instance.MyNumber == 1) ||
            (_tile.name.Contains("Player2") && FortressGameManager.Instance.MyNumber == 2))
        {
            AudioController.Instance.PlayCachedSound(_economyGainSfx, 0.1f);
        }
    }
    
    /// <summary>
    /// Kills the arm, puts back the normal frame, and plays a sound.
    /// </summary>
    private void DoneCollecting()
    {
        Destroy(_arms);

        _sprite.Play(_idleClip);

        AudioController.Instance.PlayAudioEffect(_powerDownSound);
       
        StartCoroutine(MoveToFront());
    }
    
    /// <summary>
    /// A coroutine we use to push the jumping bloon, or small bloon a little infront, so the monkey doesn't cover it up
    /// </summary>
    private IEnumerator MoveToFront()
    {
        yield return new WaitForSeconds(1);
		
        // The check on _isBehind keeps the z shift from being undone twice.
        if (_isBehind)
        {
            transform.position -= new Vector3(0, 0, 0.1f);
            _isBehind = false;
        }
    }
    
    /// <summary>
    /// Called when the generator monkey dies
    /// </summary>
    public override void Die(bool shouldRecycle = false)
    {
        // If we are recycling and the towernumber doesn't equal the player not sold it in
        if (shouldRecycle && _myNumber != FortressGameManager.Instance.MyNumber)
        {
            return;
        }

        DropHuggable();

        base.Die(shouldRecycle);
    }
    
    /// <summary>
    /// Drops the huggable.
    /// </summary>
    private void DropHuggable()
    {
        if (_huggedHuggable != null)
        {
            EnemyBase huggableEnemy = _huggedHuggable.GetComponent<EnemyBase>();

            // Without an EnemyBase the reference is left set.
            if (huggableEnemy == null)
            {
                // In the event that the huggable is not an EnemyBase
                return;
            }
			
            huggableEnemy.Drop();
           
            _huggedHuggable = null;
        }
    }
    
    /// <summary>
    /// executed when RPC_Die is called
    /// </summary>
    protected override void OnDisable()	// Used to be called die, but it's the MonoBehaviour event now
    {
        DropHuggable();

        Destroy(_arms);

        base.OnDisable();
    }
    #endregion
}

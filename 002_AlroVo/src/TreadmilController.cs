using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slows enemies walking on it and spawns coins while enemies are on the treadmill.
/// </summary>
public class TreadmilController : BaseTowerController 
{
    /// <summary>
    /// Treadmill that slows enemies on it and builds up burst from their count over time, dropping
    /// a coin each time the threshold is reached.
    /// </summary>
    [SerializeField]
    // After an enemy has been spotted.
    // These are the enemies that will feed the tower
    private HashSet<GameObject> _enemies;

    [SerializeField]
    private GameObject _coinPrefab;

    // The amount of enemies on the treadmill that this tower needs to detect before it collects
    // economy / earns a 'burst'.
    [SerializeField]
    private float _amountOfBurstForEconomyCollect = 4;

    // How many seconds it takes to produce another burst
    [SerializeField]
    private float _burstCollectCooldown = 3;
    
    // Sprite clip to play when in use
    [SerializeField]
    private string _inUseAnimation;
    // Sprite clip to play when generating burst
    [SerializeField]
    private string _generateAnimation;

    // Current audi source being played
    private AudioSource _treadmillSoundSource;
    
    // Current burst increasing by # of enemies on treadmill each frame
    // if is > amountOfBurstForEconomyCollect, then always decreases by _amountOfBurstForEconomyCollect and spawns new
    // coin
    private float _currentBurst;
    
    // Enemies that are attempting to stand on the treadmill
    // before they are ready
    private HashSet<GameObject> _enemiesToAddOnceReady;

    [SerializeField]
    // The sound when a burst occurs
    private string _treadmillSound = "sfx_treadmill";

    /// <summary>
    /// Setup all states
    /// </summary>
    public override void Start()
    {
        AudioController.Instance.LoadSound(_treadmillSound);

        base.Start();

	    // Replaces any serialized contents, so only enemies gathered at runtime are held.
	    _enemies = new HashSet<GameObject>();
        _enemiesToAddOnceReady = new HashSet<GameObject>();
    }

    /// <summary>
    /// Set all enemies that were on treadmill before it was started,
    /// so they start going at normal speed. Start coroutine for collecting economy
    /// </summary>
    protected override void ReadyToStart()
    {
        if (_enemiesToAddOnceReady != null)
        {
            foreach (GameObject enemy in _enemiesToAddOnceReady)
            {
                GetEnemy(enemy);
            }
        }

        // Set to null after flushing so later entries go through GetEnemy, since _isStarted should
        // be true by then.
        _enemiesToAddOnceReady = null;

        StartCoroutine(CollectEconomy());
    }

    /// <summary>
    /// React when something steps onto the treadmill
    /// </summary>
	public override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer(_enemyLayer))
        {
            // Bosses cannot be treadmilled
            BossBase boss = FortressGameManager.Instance.GetBossComponent(other.name);
            if(boss != null)
            {
                return;
            }
            // This assumes every non-boss enemy carries SpawnData, or the lookup fails.
            if((other.gameObject.tag == "Rock") || (other.gameObject.GetComponent<SpawnData>().Size == SpawnData.EnemySize.Big))
            {

                // Unless premium, rocks and big enemies destroy the treadmill
                if(!_premiumTalentEnabled)
                {
                    // Without premium, a rock or big enemy stepping on destroys the treadmill.
                    base.Die();
                    return;
                }
            }
            if (other.gameObject.tag == "Rock")
            {
                // If Rock, let it through
                return;
            }

            if (_isStarted)
            { 
                GetEnemy(other.gameObject);
            }
            else
            {
                _enemiesToAddOnceReady.Add(other.gameObject);
            }
	    }
    }

    public void GetEnemy(GameObject enemy)
    {
        if (enemy.tag == "BlueBeary")
        {
            // A BlueBeary already past the treadmill's centre in its walking direction is not
            // picked up.
            if (_enemyLayer == "EnemyLeft" ? enemy.transform.position.x < transform.position.x : enemy.transform.position.x > transform.position.x)
            {
                return;
            }
        }

        EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(enemy.name);

        if (enemyComponent != null)
        {
            // Don't get enemy if dead
            if (enemyComponent.IsDead)
            {
                return;
            }

            // If the enemy is not on right lane, return
            if (enemyComponent.Lane != BaseTile.CurrentLane)
            {
                // Only enemies in this tile's lane are treadmilled.
                return;
            }

            // If the enemy is currently on a treadmill, let it go
            if (enemyComponent.CurrentTreadmill != null)
            {
                // An enemy belongs to only one treadmill at a time, so the old one releases it
                // first.
                enemyComponent.CurrentTreadmill.LetGoEnemy(enemy);
            }

            // Add enemy if it's not already in the list
            if (enemyComponent.OnTreadmillEnter(_slowEnemyPercent, this))
            {
                // The set only gains an enemy when OnTreadmillEnter reports it was accepted.
                _enemies.Add(enemy);
            }
        }
    }

    /// <summary>
    /// React when something walks off the treadmill
    /// </summary>
    public void OnTriggerExit(Collider other)
    {
        if (_isStarted)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("EnemyLeft") || other.gameObject.layer == LayerMask.NameToLayer("EnemyRight"))
            {
                // Does nothing if stunned or monkeyed
                if (!_isStunned && _monkey == null)
                {
                    // If it was an enemy, call LetGoEnemy
                    EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(other.name);

                    // Make sure treadmill that owns enemy was this treadmill
                    if (enemy != null && enemy.CurrentTreadmill == this)
                    {
                        LetGoEnemy(enemy.gameObject);
                    }
                }
            }
        }
    }

    public void LetGoEnemy(GameObject enemy)
    {
        if (enemy.tag == "BlueBeary")
        {
            // A BlueBeary that has not yet passed the centre is kept, the opposite test to
            // GetEnemy.
            if (_enemyLayer == "EnemyLeft" ? enemy.transform.position.x > transform.position.x : enemy.transform.position.x < transform.position.x)
            {
                return;
            }
        }

        EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(enemy.name);

        // Enemy exits treadmill
        enemyComponent.OnTreadmillExit(_slowEnemyPercent);

        // Removing an enemy that is not in the set has no effect.
        _enemies.Remove(enemy);
    }

    /// <summary>
    /// Builds up burst from the enemies on the treadmill and spawns a coin each time enough has built up
    /// </summary>
    private IEnumerator CollectEconomy()
    {
        while (true)
        {
            // Don't collect economy unless has at least enemy on it
            if (!_isStunned && _monkey == null)
            {
                // Used to delete enemies that no longer exist/got grabbed outside of OnTriggerExit
                // We check first to see if the game object exists on enemy list.
                // We may possibly attempt to get enemy component off of destroyed game object
                HashSet<GameObject> toDelete = new HashSet<GameObject>();

                // Null entries are destroyed enemies, which Unity reports as equal to null, and
                // are removed here.
                while (_enemies.Count > 0)
                {
                    // Remove enemies on Treadmill that no longer exist (Were killed in Treadmill's trigger)
                    foreach (GameObject enemy in _enemies)
                    {
                        // If enemy no longer exists
                        if (enemy == null)
                        {
                            // Removal is done after the loop because changing a HashSet while
                            // enumerating it throws.
                            toDelete.Add(enemy);
                        }
                    }
                    foreach (GameObject enemy in toDelete)
                    {
                        _enemies.Remove(enemy);
                    }
                    toDelete.Clear();

                    // If freeze is on, won't earn economy
                    // Increase current burst by # of enemies on tread per second
                    if (!_isStunned && _monkey == null && !FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
                    {
                        // Burst goes up by enemies times seconds, e.g. 2 enemies for 2 s gives 4,
                        // one coin at the default threshold.
                        _currentBurst += (_enemies.Count * Time.deltaTime);

                        // If enough burst to get economy
                        if (_currentBurst >= _amountOfBurstForEconomyCollect)
                        {
                            // Reset burst
                            _currentBurst -= _amountOfBurstForEconomyCollect;

                            Burst();

                            // During the cooldown no burst builds, even with enemies on the
                            // treadmill.
                            yield return new WaitForSeconds(_burstCollectCooldown);
                        }
                    }

                    yield return null;
                }
            }

            // Wait till have something on treadmill
            yield return null;
        }
    }
    
    /// <summary>
    /// Update this instance.
    /// Ensure treadmill roller is on / off.
    /// Ensure sound is playing
    /// </summary>
    public override void Update()
    {
        _sprite.paused = FortressGameManager.Instance.EnemyFreezeConsumableIsActive;
        if (_isStarted)
        {
            if (_enemies.Count > 0)
            {
                if(!_sprite.isPlaying())
                {
                    _sprite.Play(_inUseAnimation);
                    AudioController.Instance.PlayCachedSound(_treadmillSound);
                    
                }
                else if (_sprite.CurrentClip.name != _generateAnimation && _sprite.CurrentClip.name != _inUseAnimation)
                {
                    _sprite.Play(_inUseAnimation);
                }
            }
            else
            {
                _sprite.Play(_idleClip);
            }
        }
    }

    private void Burst()
    {
        CollectAnimation();   
    }

    private void CollectAnimation()
    {
        // Spawn coin, set its properties
        GameObject coin = Instantiate (_coinPrefab, transform.position + new Vector3(0.0f, 32.0f, -2.25f), Quaternion.identity) as GameObject;
        CoinScript coinScript = coin.GetComponent<CoinScript> ();

        // In single-player the coin is always this player's; in multiplayer it goes by the Player1
        // or Player2 in the name matching MyNumber.
        if (FortressGameManager.Instance.CurrentGameMode == SkyVuEngine.Core.Enums.GameMode.Campaign ||
            (name.Contains("Player2") && FortressGameManager.Instance.MyNumber == 2))
        {
            coinScript.IsMine = true;
        }
        else if (name.Contains("Player1") && FortressGameManager.Instance.MyNumber==1)
        {
            coinScript.IsMine = true;
        }
        else
        {
            coinScript.IsMine = false;
        }

        // Award player coin blue amount
        coin.GetComponent<CoinScript> ().CollectionAmount = (int)_towerSpecial1;
        _sprite.Play(_generateAnimation);
    }

    /// <summary>
    /// Let go of any enemy still standing on the treadmill
    /// </summary>
    public override void Die(bool shouldRecycle=false)
    {
        // A recycle request only goes ahead on the client that owns this tower.
        if (shouldRecycle && _myNumber != FortressGameManager.Instance.MyNumber)
        {
            return;
        }
        // Let go of any enemies still on the treadmill
        if (_enemies != null)
        {
            // The set is copied first because LetGoEnemy removes from it during the loop.
            GameObject[] enemies = new GameObject[_enemies.Count];
            _enemies.CopyTo(enemies);

            for (int i = 0; i < enemies.Length; ++i)
            {
                LetGoEnemy(enemies[i]);
            }
        }

        // We need to stop timely economy collection coroutine so it can no longer be called
        // since the individual instance is destroyed.
        StopAllCoroutines();

        base.Die(shouldRecycle);
    }
}

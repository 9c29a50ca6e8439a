using SkyVuEngine.Core.Enums;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drill tower that stays hidden until it finds a rock, drills it each physics step, and refunds
/// economy when it goes away.
/// </summary>
public class SiegeTowerController : BaseTowerController 
{	
    [SerializeField]
    // The amount in Y units to offset sprite of Tower
    private float _yOffset;
   
    [SerializeField]
    // The amount of time this tower will be on despawn if no rock is found
    private float _timeToLiveWithoutRock = 0;
  
    [SerializeField]
    // Sound to play while drilling the rock
    private string _drillSound;

    // Is true when rock has been found
    private PushableEnemy _rock;
    private bool _hasFoundRock;

    [SerializeField]
    private string _explosionPrefab = "Explosion";

    private void Awake()
    {
        // The tower stays invisible while it waits, until a trigger stay shows it.
        gameObject.renderer.enabled = false;
        _hasFoundRock = false;
        AudioController.Instance.LoadSound(_drillSound);
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    public override void Start()
    {
        base.Start();

        // Make sure it's in front of the Rock
        transform.position = transform.position - new Vector3(0, 0, .01f);
        StartCoroutine(WaitToDie());
    }

    /// <summary>
    /// Damageing the Rock.
    /// </summary>
    /// <param name="other">Other.</param>
    public void OnTriggerStay(Collider other)
    {
        if (_isStarted)
        {
            // Make the Siege Tower visable once the rock is found
            if (!_hasFoundRock)
            {
                // Any trigger contact makes the tower visible, even when the object turns out not
                // to be a rock.
                gameObject.renderer.enabled = true;

                GameObject game = other.gameObject;

                if (game.tag == "Rock")
                {
                    _rock = FortressGameManager.Instance.GetEnemyComponent(game.name) as PushableEnemy;

                    if (_rock != null)
                    {
                        _rock.HasSiegeTower = true;
                        _rock.SiegeTower = this;
                        _hasFoundRock = true;
                    }
                }
            }

            // Once the rock game object has been made, start atatcking it
            if (_rock != null)
            {
                AudioController.Instance.PlayCachedSound(_drillSound, 0.3f);
                // The tower follows the rock each physics step, with the same small z offset
                // toward the camera.
                transform.position =  _rock.transform.position + new Vector3(0, _yOffset, -0.01f);
                // Damage is scaled by the frame time, so _amountOfDamage acts as damage per
                // second.
                _rock.ApplyDamage (_amountOfDamage * Time.deltaTime);
            }
        } 
    }

    public override void Update()
    {
        if (_isStarted && _hasFoundRock)
        {
            CheckIfComplete();
        }
    }

    /// <summary>
    /// Check if job is Complete then remove this Siege Tower
    /// </summary>
    private void CheckIfComplete()
    {
        // Once the rock has been destroyed the reference compares as null, and the tower removes
        // itself.
        if (_rock == null)
        {
            Die();
        }
    }

    private IEnumerator WaitToDie()
    {
        while (!_isStarted)
        {
            yield return null;
        }

        // The countdown only begins after the tower has started, so setup time does not count
        // against it.
        yield return new WaitForSeconds(_timeToLiveWithoutRock);

        if (!_hasFoundRock)
        {
            // The base Die is called directly, so a tower that timed out with no rock gets no
            // refund and no explosion.
            base.Die();
        }
    }

    /// <summary>
    /// Die this instance.
    /// </summary>
    public override void Die(bool shouldRecycle=false)
    {
        // A recycle request only goes ahead on the client that owns this tower.
        if (shouldRecycle && _myNumber != FortressGameManager.Instance.MyNumber)
        {
            return;
        }

        if (_rock != null)
        {
            _rock.HasSiegeTower = false;
        }

        if (LevelManager.Instance != null)
        {
            // Give Economy back to player
            LevelManager.Instance.IncreaseEconomy((int)_towerSpecial1);
        }

        if (_premiumTalentEnabled)
        {
            GameObject explosion = (GameObject)GameObject.Instantiate(Resources.Load(_explosionPrefab), transform.position, Quaternion.identity);

            ExplosionController explosionController = explosion.GetComponent<ExplosionController>();
            explosionController.EnemyLayer = _enemyLayer;
            explosionController.Damage = _towerSpecial1;
        }

        base.Die(shouldRecycle);
    }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * Fusion Generators behave in the same way as generators in most respects
 * except they can hold up to 2 small enemys (jumping bloons)
 * And they will generate more economy based on the number of small enemies they are holding
 * Fusion generators will use the generator attack time to distinguish HOW much economy to collect
 * 
 * We simply need to extend the HuggedHuggable and CollectEconomy routines to accomplish this
 */

public class FusionGeneratorTowerController : GeneratorTowerController
{
    private EnemyBase[] _huggables = new EnemyBase[2];

    [SerializeField]
    private float _sameHuggableEconomyMultiplier = 1.2f;

    // We want to let the bae class override the base start method since generators shouldn't get premium talents
    public override void Start()
    {
        base.Start();

        // The premium bonus is added after base setup so it stacks on the final coin amount.
        if (_premiumTalentEnabled)
        {
            _towerSpecial1 += _towerSpecial2;
        }
    }

    /// <summary>
    /// Grabs the huggable.
    /// </summary>
    /// <param name="huggable">Huggable.</param>
    public override void GrabHuggable(GameObject huggable)
    {
        if (huggable != null)
        {
            // Determine which one we are to attach to
            EnemyBase enemyBase = FortressGameManager.Instance.GetEnemyComponent(huggable.name);
            // The checks match HuggableCanBeGrabbed, but this class keeps up to two huggables and
            // not one.
            bool huggableCanBeGrabbed = false;

            if (enemyBase != null)
            {
                huggableCanBeGrabbed = enemyBase.CanBeGrabbedByGenerator;
            }
            else
            {
                return;
            }

            if (!huggableCanBeGrabbed || enemyBase.IsGrabbed || enemyBase.IsDead || (enemyBase.Lane != BaseTile.CurrentLane))
            {
                return;
            }

            // Only the first grab starts CollectEconomy; the second grab raises the payout of the
            // loop already running.
            if (_huggables[0] == null)
            {
                _huggables[0] = enemyBase;
                StartCoroutine(CollectEconomy());
            }
            else if (_huggables[1] == null)
            {
                _sprite.Play(_attackClip);
                _huggables[1] = enemyBase;       // add the second huggable and start collecting twice		

                // Two enemies of the same name raise the coin amount by the multiplier: 10 * 1.2
                // gives 12, truncated to an int.
                if (_huggables[0].EnemyName == _huggables[1].EnemyName)
                {
                    _towerSpecial1 = (int)(_towerSpecial1 * _sameHuggableEconomyMultiplier);
                }
            }
            else
            {
                // A third enemy is refused before it is grabbed or removed from threat.
                return;		// The generator is full, we don't need to do the rest
            }
			
            enemyBase.Grab(this);
            enemyBase.WayPoint = new[] { _tile.CurrentLane.End };

            if (EnemySpawner.Instance != null)
            {
                var spawnData = huggable.GetComponent<SpawnData>();

                if (spawnData != null)
                {
                    // A held enemy stops counting toward spawner threat.
                    EnemySpawner.Instance.CurrentThreat -= spawnData.Threat;
                }
            }
        }
    }

    /// <summary>
    /// executed when RPC_Die is called
    /// </summary>
    protected override void OnDisable()
    {
        // Both held enemies are released when this is disabled, but dead ones are skipped.
        if (_huggables[0] != null && !_huggables[0].IsDead)
        {	
            StartCoroutine(_huggables[0].FuseDrop());
            _huggables[0].Drop();
        }

        if (_huggables[1] != null && !_huggables[1].IsDead)
        {
            StartCoroutine(_huggables[1].FuseDrop());
            _huggables[1].Drop();
        }

        base.OnDisable();
    }

    /// <summary>
    /// Collects the economy.
    /// </summary>
    /// <returns>The economy.</returns>
    protected override IEnumerator CollectEconomy()
    {
        // The loop never checks whether anything is still held; stun or a monkey only pauses it
        // frame by frame.
        while (gameObject != null)
        {
            if (!_isStunned && _monkey == null)
            {
                CollectAnimation();

                yield return new WaitForSeconds(_economyCollectionCooldownTime);
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
} // END FusionGeneratorTowerController

using SkyVuEngine.Core;
using SkyVuEngine.Core.Enums;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Candy bait tower: it draws nearby enemies to itself, and one of them eats it a canister at a
/// time until its health is gone.
/// </summary>
public class SexyTowerController : BaseTowerController 
{	
    // Did Sexy Tower Eat
    private bool _eaten = false;
	
    // Defines range
    [SerializeField]
    private float rowDistance;

    [SerializeField]
    // All enemies that it has attracted already 
    private List<GameObject> enemies;

    // Used to save the enemy that has already been eaten
    private GameObject _eater;

    [SerializeField]
    // Sound to play when eating
    private string _eatingSound;

    /// <summary>
    /// Start this instance.
    /// </summary>
    public override void Start()
    {
        base.Start();

	    // Serialized entries are discarded, so the list only ever holds enemies lured during this
	    // game.
	    enemies = new List<GameObject>();

        AudioController.Instance.LoadSound(_eatingSound);
    }

    /// <summary>
    /// React when something bumps into the tower
    /// </summary>
    public override void OnTriggerEnter(Collider other)
    {   
    }
    
    /// <summary>
    /// Returns at most one enemy: the first of three parallel lane raycasts that hits, checked
    /// against the tower's lane and the lanes above and below.
    /// </summary>
    protected List<GameObject> GetEnemiesInRange()
    {
        List<GameObject> result = new List<GameObject>();

        // Do not attract if stunned or monkeyed
        if (!_isStunned && _monkey == null)
        {
            // If we are in multiplayer, we should start on the opponents side of the tile, otherwise go from wherever we are. 
            Vector3 direction = new Vector3(1, 0, 0);
            // In the left multiplayer mode Player2's tiles face the other way, so the rays are
            // cast in negative x.
            if (FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer && _tile.name.Contains("Player2"))
            {
                direction = new Vector3(-1, 0, 0);
            }

            //create a vector to represent the searchable layers, then apply to raycast
            int layerMask = (1 << LayerMask.NameToLayer(_enemyLayer));

            RaycastHit hit;
            // If there was a hit raycast ahead along the player's lane,
            // go find enemy component on that enemy
            if (Physics.Raycast(gameObject.transform.position, direction, out hit, _range, layerMask) ||
                Physics.Raycast(gameObject.transform.position + new Vector3(0, rowDistance, 0), direction, out hit, _range, layerMask) ||
                Physics.Raycast(gameObject.transform.position - new Vector3(0, rowDistance, 0), direction, out hit, _range, layerMask))
            {
                // This is the enemy that was hit
                EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(hit.collider.name);

                // If a valid enemy
                if (enemy != null && hit.collider.gameObject.layer == LayerMask.NameToLayer(_enemyLayer) && enemy.IsHuggable 
                    && !enemy.IsGrabbed && hit.collider.gameObject.tag != "BlueBeary")
                {
                    // Enemies that are in the same row, row above, or row below as the tower
                    // i.e. enemies that are on the same lane as the tower
                    if (enemy.Lane == BaseTile.CurrentLane ||
                        enemy.Lane == BaseTile.CurrentLane.GetLaneAbove() ||
                        enemy.Lane == BaseTile.CurrentLane.GetLaneBelow())
                    {
                        result.Add(hit.collider.gameObject);
                    }
                }
            }
        }

        return result;
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
	public override void Update() 
    {
        // The animation stays frozen for as long as the enemy-freeze consumable is active.
        _sprite.paused = FortressGameManager.Instance.EnemyFreezeConsumableIsActive;

        if (_isStarted)
        {  
            // Do not attract if stunned or monkeyed
            if (!_isStunned && _monkey == null)
            {
                // Get all enemies in range
                List<GameObject> enemiesInRange = GetEnemiesInRange();

                foreach(GameObject enemy in enemiesInRange)
                {
            	    EnemyBase enemyComponent = FortressGameManager.Instance.GetEnemyComponent(enemy.name);

                    // if enemy, and can interact with, and not picked up, and not already eaten
                    if (!enemies.Contains(enemy))
                    {
                        // This cast assumes the enemy component is the EnemyFlicker found on the
                        // object.
                        if (enemy.GetComponent<EnemyFlicker>() != null && (enemyComponent as EnemyFlicker).FlickerIsOn == true)
                        {
                            //Is Fading! Skip it!
                            continue;
                        }
                        else if (!enemyComponent.IsGrabbed && !enemyComponent.IsDead && !enemyComponent.CandySpotted)
                        {
                            // An enemy is only lured once, because enemies already in the list are
                            // skipped above.
                            enemies.Add(enemy);
                            MoveEnemy(enemy);
                        }
                    }
                }
            }

            // Proximity is checked every frame, even when stunned, so an enemy already lured can
            // still begin eating.
            CheckEnemies();
        }
	}
	
	/// <summary>
	/// This function tells the enemy to walk towards the tower.
	/// This function only moves the enemy if it has eaten candy.
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	private void MoveEnemy(GameObject enemy)
    {
        // Will only move enemy if not stunned
        if (!_isStunned && _monkey == null)
        {
            EnemyBase enemySpotted = FortressGameManager.Instance.GetEnemyComponent(enemy.name);

            // Set Up that this enemy is going to attack candy tower
            Vector3[] path = new Vector3[2];
            // The first waypoint lies 50 units past the tower toward the opponent; its sign
            // follows the same Player2 rule as the raycast.
            path[0] = this.transform.position + new Vector3((FortressGameManager.Instance.CurrentGameMode == GameMode.Multiplayer && _tile.name.Contains("Player2")) ? -50 : 50, 0, 0);
            path[1] = _tile.CurrentLane.End;

            // The lured enemy is moved into the tower's lane and continues on to that lane's end
            // after the candy.
            enemySpotted.Lane = _tile.CurrentLane;
            enemySpotted.WayPoint = path;

            // Spot candy is called to the tower in direction of enemy
            enemySpotted.SpotCandy();
        }
    }
	
	/// <summary>
	/// Checks if any enemy is close.
	/// </summary>
	private void CheckEnemies()
    {
        // The 50 unit reach matches the waypoint offset; once one enemy starts eating, _eaten
        // blocks any more eating coroutines.
        foreach (GameObject enemy in enemies)
        {
            // Was there an enemy going towards this node?
            if (!_eaten && enemy != null &&
            	Vector3.Distance (enemy.transform.position, this.gameObject.transform.position) <= 50  &&
            	this.gameObject != null)
            {
                // This takes care of who started eating
                _eater = enemy;
                // _eater is set before the coroutine's own checks, so a skipped eater is still
                // excluded from the unspot in Die.
                StartCoroutine(Eat(FortressGameManager.Instance.GetEnemyComponent(enemy.name)));
            }
        }
    }
	
	/// <summary>
	/// Eat Candy.
	/// </summary>
	/// <returns>The eat.</returns>
	private IEnumerator Eat(EnemyBase enemy)
    {
        // An enemy that fades or gets grabbed here leaves _eaten false, so another lured enemy can
        // try the next frame.
        if (enemy.GetComponent<EnemyFlicker>() != null && (enemy as EnemyFlicker).FlickerIsOn == true)
        {
            //Is Fading! Skip it!
            yield break;
        }
        else if (enemy.IsGrabbed || enemy.IsDead)
        {
            yield break;
        }

        AudioController.Instance.PlayCachedSound(_eatingSound);

        _eaten = true;

        // Add to the enemy's knockback meter
        enemy.EatCandy((int)_health, _amountOfDamage);

        // Star tower animation
        _sprite.paused = false;
        // The start frame is 3 minus the remaining health, clamped to 0 to 3, e.g. health 2 starts
        // on frame 1.
        _sprite.PlayFromFrame("Candy", (int)Mathf.Clamp((3.0f - _health), 0, 3));

        // Eats one cannister per second
        while (_health > 0)
        {
            // Derived from the Shake animation for the tower
            float timeLeft = 0.9f;
            // One canister takes 0.9 s plus 0.1 s of unfrozen time; frames spent in a freeze do
            // not count.
            while (timeLeft > 0.0f)
            {
                // If freeze enemies is active, won't count wait time towards wait
                if (!FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
                {
                    timeLeft -= Time.deltaTime;
                }

                yield return null;
            }

            // Stop eating if enemy picked up or dead
            if (enemy.IsGrabbed || enemy.IsDead)
            {
                // Eating stops and the tower is free to be eaten again, with its reduced health
                // kept.
                _eaten = false;
                _sprite.Pause();
                yield break;
            }

            // Derived from the Shake animation for the tower
            timeLeft = 0.1f;
            while (timeLeft > 0.0f)
            {
                // If freeze enemies is active, won't count wait time towards wait
                if (!FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
                {
                    timeLeft -= Time.deltaTime;
                }

                yield return null;
            }

            // A fractional health such as 2.5 goes through three canisters, since the loop runs
            // while health is above 0.
            _health--;
        }

        // Tower dies
        Die(_premiumTalentEnabled);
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

        // Go through All the enemies in the list,
        // one by one they will forget the candy spot location.
        for (int i = 0; i < enemies.Count; ++i)
        {
            // The eater is skipped so it does not unspot the candy it is already eating.
            if (enemies[i] != null && enemies[i] != _eater)
            {
                FortressGameManager.Instance.GetEnemyComponent(enemies[i].name).UnSpotCandy();
            }
        }

        base.Die(shouldRecycle);
    }
}

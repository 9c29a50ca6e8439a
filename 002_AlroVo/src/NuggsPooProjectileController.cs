/*
 * A poo dropped by a flying tower. On its first Update it detaches from its NuggsController
 * parent, takes the lane and enemy layer from it, and moves to an offset from the flying sprite.
 * It then falls to the y it was spawned at, plays a splat and, for its lifetime, casts a ray along
 * the lane to push each newly found enemy into a neighboring lane. Finally it fades out and
 * destroys itself. The parent, _landed and _fading act as its stages, in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SkyVu.Common;

public class NuggsPooProjectileController : ProjectileController
{

    [SerializeField]
    private tk2dAnimatedSprite _pooSprite;
    [SerializeField]
    private float _stinkTime = 5f;
    [SerializeField]
    private float _stinkRange = 1000;
    [SerializeField]
    private float _stinkSpeedMultiplier = .5f;
    [SerializeField]
    private float _fallSpeed = 3;
    [SerializeField]
    private string _splatAnimation = "PooSplat";
    [SerializeField]
    private float _range = 20;
	
	private Tile _tile ;
	
	private float _destinationY;
	
	private bool _landed;
	
	private bool _fading;
	
	private float _timeToLive = 5;
	
	private List<GameObject> _enemiesFound;

    private Lane _currentLane;
    private Lane _laneAbove;
    private Lane _laneBelow;

    private System.Random _random;

    private Color _color = new Color(1f, 1f, 1f, 1f);
	
	// Use this for initialization
	protected override void Start()
	{
        // A nonzero StackAmount replaces the default lifetime of 5 seconds, for example 5 when the
        // tower's special is 1.
        if (StackAmount != 0)
        {
            _timeToLive = StackAmount;
        }

		_enemiesFound = new List<GameObject>();

        // Lane choices follow the seed sent with the projectile, so the same seed gives the same
        // sequence of picks.
        _random = new System.Random(RandomSeed);

        base.Start();
    }
	
	// Update is called once per frame
	protected override void Update()
	{
		// This branch runs only once, because the parent is cleared below. The spawn y is kept as
		// the landing height before the object moves up to the sprite.
		if (transform.parent != null)
		{
			_destinationY = transform.position.y;
			NuggsController nc = transform.parent.GetComponent<NuggsController>();
			Vector3 position = nc.NuggsPosition;
			// Offset of 20 to the right, 10 down and 0.1 back in z from the flying sprite.
			position += new Vector3(20, -10, .1f);
			
			_enemyLayer = nc.EnemyLayer;
            _currentLane = nc.Tile.CurrentLane;
            _laneAbove = _currentLane.GetLaneAbove();
            _laneBelow = _currentLane.GetLaneBelow();


            transform.parent = null;
			transform.position = position;
            GetComponent<Renderer>().enabled = true;

            LevelManager.Instance.Environment.AddEnvironmentObject(gameObject);
		}
		else if (!_landed)
		{
			if (transform.position.y > _destinationY)
			{
				// Falls a fixed step per frame; the final step snaps to the landing y with z set
				// to -1.
				transform.position += new Vector3(0, -_fallSpeed, 0);
			}
			else
			{
				transform.position = new Vector3(transform.position.x, _destinationY, -1);
				_pooSprite.Play(_splatAnimation);
				_landed = true;
			}
		}
		else if (!_fading)
		{
			_timeToLive -= Time.deltaTime;
			
			ScareEnemies();
			
			if (_timeToLive <= 0)
			{
				_fading = true;
			}
		}
		else if (_fading)
		{
			if (_color.a > 0)
			{
				_pooSprite.color = _color;
				// Alpha drops by 1 per second, so fading from full takes about one second.
				_color.a -= 1 * Time.deltaTime;
			}
			else
			{
				_color.a = 0;
                enabled = false;
				// Returning here skips base.Update on the object just destroyed.
				DestroyImmediate(gameObject);
                return;
			}
		}
		
		base.Update();
	}
	
	private void ScareEnemies()
	{
		Vector3 direction = new Vector3(1, 0, 0);
		
		// Enemies in the EnemyRight layer are searched to the left; any other layer is searched to
		// the right.
		if (_enemyLayer == "EnemyRight")
		{
			direction = new Vector3(-1, 0, 0);
		}
		
		int layerMask = 1 << LayerMask.NameToLayer(_enemyLayer);
		
        RaycastHit hit;
        // Only the first hit along the ray within range counts, and each enemy is handled only
        // once.
        if (Physics.Raycast(transform.position, direction, out hit, _range, layerMask) && !_enemiesFound.Contains(hit.transform.gameObject))
        {
			// With premium, only the first enemy found is made stinky.
			if (IsPremium && _enemiesFound.Count == 0)
			{
				hit.collider.gameObject.GetComponent<EnemyBase>().MakeStinky(_stinkTime, _stinkRange, _stinkSpeedMultiplier);
			}
			
			_enemiesFound.Add(hit.transform.gameObject);
			MoveEnemy(FortressGameManager.Instance.GetEnemyComponent(hit.collider.name));
        }
	}
	
	private void MoveEnemy(EnemyBase enemy)
	{
        if (enemy != null)
        {
            Vector3[] waypoints = new Vector3[2];
            waypoints[0] = transform.position;

            Lane lane = _currentLane;

            // If only one neighbor lane exists the enemy goes there. If both exist the seeded
            // random picks one. If neither exists it stays in the current lane.
            if (_laneAbove == null || _laneBelow == null)
            {
                if (_laneAbove == null && _laneBelow != null) { lane = lane.GetLaneBelow(); }
                else if (_laneBelow == null && _laneAbove != null) { lane = lane.GetLaneAbove(); }
            }
            else
            {
                lane = (_random.Next(2) == 0) ? _laneAbove : _laneBelow;
            }

            // The first waypoint is this x at the new lane's end y, and the second is the lane end
            // itself.
            waypoints[0] += new Vector3(0, lane.End.y - transform.position.y, 0);
            waypoints[1] = lane.End;
            enemy.WayPoint = waypoints;

            enemy.Lane = lane;
            enemy.AvoidingPoo = true;
        }
	}
}

/*
 * A tower whose child sprite flies: it speeds upward while below a set height and slows once above
 * it. Meanwhile the tower moves along x each frame and dies when it comes within 5 units of its
 * lane's beginning. It adds a stack count and a random seed to every projectile it spawns, and its
 * trigger handlers are empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SkyVu.Common;

public class NuggsController : AttackTowerController 
{

    [SerializeField]
    private Transform _nuggsTransform;
	
	[SerializeField]
	private GameObject _pooPrefab;
	
	private Transform _transform;
	
	private Vector3 _nuggsPosition;
	
	private float _y;
	
	[SerializeField]
    private float _flightHeight = 32;
    [SerializeField]
	private float _yAcceleration = 12;
	
	private float _ySpeed = 6;
	
	/// <summary>
	/// The poo projectile reads Tile and NuggsPosition to find the lane and the flying sprite's
	/// world position.
	/// </summary>
	public Tile Tile
	{
        get{ return _tile; }
	}
	
	public Vector3 NuggsPosition
	{
        get{ return _nuggsTransform.position; }
	}

    public override void Start()
    {
        base.Start();

        _transform = transform;
        // Caches the child's local position; later only its y is changed.
        _nuggsPosition = _nuggsTransform.localPosition;
        _y = _nuggsPosition.y;

        // Towers on a tile whose name contains Player2 move the opposite way.
        if (_tile != null && _tile.name.Contains("Player2"))
        {
            _moveSpeed *= -1;
        }
    }


    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        // Adds 4 to the stack count sent with each projectile.
        var towerSpecial1 = _towerSpecial1 + 4 ;

        // Because 4 is added, the stack is set whenever special 1 is above -4. A special of 1
        // gives 5, which the poo uses as its lifetime.
        if (towerSpecial1 > 0)
        {
            int StackAmount = (int)towerSpecial1;
            if (options.ContainsKey(ProjectileOptions.StackAmount))
                options[ProjectileOptions.StackAmount] = StackAmount;
            else
                options.Add(ProjectileOptions.StackAmount, StackAmount);
        }

        // The seed is between 0 and 1000, and the poo projectile seeds its System.Random with it.
        int seed = (int)(UnityEngine.Random.value * 1000f);
        if (options.ContainsKey(ProjectileOptions.RandomSeed))
            options[ProjectileOptions.RandomSeed] = seed;
        else
            options.Add(ProjectileOptions.RandomSeed, seed);

        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
    }

    public override void Update()
	{
        base.Update();

		if (_isStarted && !_isStunned)
		{
			// Example: starting at speed 6 with acceleration 12, speed grows each second while
			// below the height. Above it, speed drops, and the clamp only floors it at -15, so the
			// sprite bobs around the flight height.
			if (_y < _flightHeight)
			{
				_ySpeed += _yAcceleration * Time.deltaTime;
			}
			else
			{
				_ySpeed = Mathf.Clamp(_ySpeed - (_yAcceleration * Time.deltaTime), -15, _ySpeed);
			}
			
			_y += _ySpeed * Time.deltaTime;

            _transform.position += new Vector3(_moveSpeed * Time.deltaTime, 0, 0);

			_nuggsPosition.y = _y;
			_nuggsTransform.localPosition = _nuggsPosition;

            if(Mathf.Abs(_transform.position.x - _tile.CurrentLane.Beginning.x) <= 5)
            {
                Die();
			}
		}
	}
	
	public override void OnTriggerEnter(Collider other)
    {
	}
	
	public virtual void OnTriggerStay(Collider other)
    {
	}
}

/*
 * Gives an enemy a repeating vanish-and-reappear move. After an initial delay, each cycle turns
 * flicker on for _flickerTime and then off for _flickerCooldownTime. While flicker is on, the
 * enemy cannot be attacked and its collider is off, and it fades out, jumps to a random lane on
 * its own player's side, and fades back in. Pushing, tower attacks and treadmills are refused
 * while it flickers, and touching a tower or being stunned ends the flicker. In multiplayer only
 * player number 1 picks the lane, and it sends the choice over RPC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SkyVuEngine.Core.Enums;

public class EnemyFlicker : EnemyBase {
    //Fields
    [SerializeField]
    private Lane[] lanes;
    [SerializeField]
    private Lane currentLane;
    //Serialize Fields
    
    [SerializeField]
    private float _timeBeforeFirstFlicker = 1;
    [SerializeField]
    private float _flickerTime = 1;
    [SerializeField]
    private float _flickerCooldownTime = 1;

    public bool FlickerIsOn { get; private set; }
    
    protected override void Start() {
        base.Start();
        FlickerIsOn = false;
        StartCoroutine(Flicker());
        // The lane pool is filled from the owning player's side, so PickNewLane and ChangeLane
        // only index that side's lanes.
        if (_lane.Player2) {
            lanes = LaneManager.Instance.Player2Lanes.ToArray();
        }
        else {
            lanes = LaneManager.Instance.Player1Lanes.ToArray();
        }
    }

    public override void OnTriggerEnter(Collider other) {
        if (FortressGameManager.Instance.GetTowerComponent(other.name) != null) {
            FlickerOff();
        }
        base.OnTriggerEnter(other);
    }

    public override bool Stun(GameObject stunner, float stunTime)
	{
		FlickerOff();
		return base.Stun(stunner, stunTime);
	}
	
	private IEnumerator Flicker()
	{
		yield return new WaitForSeconds(_timeBeforeFirstFlicker);
		while (true)
		{
			// Flicker is skipped for this cycle while attacking, grabbed or with candy spotted,
			// but the wait and FlickerOff still run.
			if (!IsAttacking && !_isGrabbed && !_candySpotted)
			{
				FlickerOn();
			}

			yield return new WaitForSeconds(_flickerTime);
			FlickerOff();
			yield return new WaitForSeconds(_flickerCooldownTime);
		}
	}
	
	void FlickerOn()
	{
		if (!FlickerIsOn && !_isStunned && !IsPushing)
		{
			FlickerIsOn = true;
			CanBeAttacked = false;
			collider.enabled = false;
			StartCoroutine(FadeTeleport());
		}
	}
	
    private IEnumerator FadeTeleport() {
		// Any treadmill holding the enemy lets go of it before the fade starts.
		if (IsOnTreadmill) {
				CurrentTreadmill.LetGoEnemy(gameObject);
			}
		// Ten steps of 0.1 alpha, one every 0.1 seconds, fade the sprite out over about one second
		// and pause while the enemy freeze consumable is active; alpha is then forced to exactly
		// 0.
		for (int i = 0; i < 10; i++)
		{
			while(FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
			{
                yield return null;
            }
            
			_sprite.color -= new Color(0, 0, 0, 0.1f);
			yield return new WaitForSeconds(0.1f);
		}

        _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, 0);
        
        
        if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer) {
            StartCoroutine(ChangeLane(PickNewLane()));
        } else if (FortressGameManager.Instance.MyNumber == 1) {
            RPCManager.Instance.EnemyChangeLane(name,PickNewLane());
        }
    }
    
    public IEnumerator ChangeLane(int newLane) {
       
		// Only y moves to the new lane's end while x is kept, and the path becomes a single
		// waypoint at that lane's End.
		transform.position += new Vector3(0, lanes[newLane].End.y - transform.position.y, 0);
        Vector3[] newWaypoint = new Vector3[1];
		newWaypoint[0] = lanes[newLane].End;
		_lane = lanes[newLane];
		WayPoint = newWaypoint;
		
        // Waits for the fade-out to reach zero alpha, then fades back in with the same ten 0.1
        // steps and finally sets alpha to exactly 1.
        while( _sprite.color.a > 0)
        {
            yield return null;
        }
        
        for(int i = 0; i < 10; ++i)
        {
			while(FortressGameManager.Instance.EnemyFreezeConsumableIsActive)
			{
                yield return null;
            }
             
            _sprite.color += new Color(0, 0, 0, 0.1f);
            yield return new WaitForSeconds(0.1f);
        }
        
        _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, 1);
    }
    
	private int PickNewLane()
	{
		return Random.Range(0, lanes.Length);
	}
	
	private void FlickerOff()
	{
		if (FlickerIsOn)
		{
			FlickerIsOn = false;
			CanBeAttacked = true;
			collider.enabled = true;
		}
	}
	
	protected override void FindPushedObject() {
        if (FlickerIsOn)
            return;
		
		base.FindPushedObject();
	}
	
	
	public override IEnumerator AttackTower(GameObject tower) {
		if (FlickerIsOn)
		{
			yield break; 
		}
		
		// The base attack runs as its own coroutine, and this one ends at once.
		StartCoroutine(base.AttackTower(tower));
    }
    
    public override bool OnTreadmillEnter(float speedMultiplier, TreadmilController other) {
        if (FlickerIsOn) {
            return false;
        }
        
        return base.OnTreadmillEnter(speedMultiplier, other);
    }
    
    public override void OnTreadmillExit(float speedMultiplier) {
        base.OnTreadmillExit(speedMultiplier);
    }
}

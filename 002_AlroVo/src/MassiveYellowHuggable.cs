/*
 * Moves an enemy in separate steps instead of every frame. Update only checks for pushed objects
 * and towers. A coroutine calls the base Move every _timeBetweenSteps until death and, when not
 * attacking, pulses a stun sphere of radius _stunRange after each step. The enemy cannot be
 * grabbed, ignores stuns coming from enemies, and destroys any treadmill it enters.
 */
using UnityEngine;
using System.Collections;

public class MassiveYellowHuggable : EnemyBase {

    [SerializeField]
    private float _timeBetweenSteps;
    [SerializeField]
    private StunSphereController _stunSphere;
    [SerializeField]
    private float _stunTime;
    [SerializeField]
    private float _stunRange;
    
    protected override void Start() {
        base.Start();
        StartCoroutine(TakeSteps());
        _stunSphere.Radius = _stunRange;
        _stunSphere.EnemyLayer = LayerMask.LayerToName(gameObject.layer);
    }

    protected override void Update() {
        FindPushedObject();
        FindTower();
    }

    private IEnumerator TakeSteps() {
        while (!IsDead) {
            if (!IsAttacking) {
                base.Move();
                StunTowersInRange();
            }
            yield return new WaitForSeconds(_timeBetweenSteps);
        }
    }

    private void StunTowersInRange() {
        // Activated and deactivated in the same call, so each step gives a single stun pulse.
        _stunSphere.Activate(gameObject, _stunTime);
        _stunSphere.Deactivate();
    }

    public override void Grab(GeneratorTowerController generator) {
        
    }

    public override void Drop() {
        
    }

    public override bool Stun(GameObject stunner, float stunTime) {
        if (FortressGameManager.Instance.GetEnemyComponent(stunner.name)) {
            return false;
        }
        return base.Stun(stunner, stunTime);
    }
    
    public override bool OnTreadmillEnter(float speedMultiplier, TreadmilController treadmill) {
		treadmill.ApplyDamage(treadmill.Health, gameObject);
		return false;
    }
    
    public override void OnTreadmillExit(float speedMultiplier) {
        
    }
}

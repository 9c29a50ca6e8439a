/*
 * Makes an enemy alternate between walking and charging on a coroutine started in Start, and stuns
 * any tower it reaches while charging. Each cycle plays the charge sound and walks for ten
 * seconds. Then, unless it is attacking, grabbed, dead or eating, it plays the charge clip and
 * runs at charge speed for three seconds. Each speed swap keeps any active slow or boost in
 * proportion. DamageTower adds an attack animation that switches back to the walk clip once it
 * stops playing.
 */
using UnityEngine;
using System.Collections;

public class EnemyCharge : EnemyBase {
    [SerializeField]
    private float _chargeSpeed;
    [SerializeField]
    private float _walkSpeed;
    [SerializeField]
    private float _stunTime;
    [SerializeField]
    private string _chargeClip;
    private bool _isCharging;
    
    [SerializeField]
    private string _sfxCharge = "sfx_huggabull_attack";
    
    protected override void Start()
	{
        base.Start();
		AudioController.Instance.LoadSound(_sfxCharge);
		StartCoroutine("Charge");
    }
    
    private IEnumerator Charge() {
		while (true)
		{
			if(IsAttacking || _isGrabbed || IsDead || _isEating)
			{
    	       yield return null;
    	       continue;
			}
			
            _isCharging = false;
			AudioController.Instance.PlayCachedSound(_sfxCharge, 0.1f);
            // Keeps any modifier on the current speed: with normal 2, current 1 and walk 4, the
            // new speed is 4 * (1 / 2) = 2.
            if (_currentSpeed == _normalSpeed) {
                _currentSpeed = _walkSpeed;
            }
            else {
                _currentSpeed = _walkSpeed * (_currentSpeed / _normalSpeed);
            }
            _normalSpeed = _walkSpeed;

            yield return new WaitForSeconds(10);

			// Checked again after the wait, because the state can change during it; skipping goes
			// straight back to the walk phase.
			if(IsAttacking || _isGrabbed || IsDead || _isEating)
			{
    	        continue;
			}
			
			
			PlayAnimation(_chargeClip);
            _isCharging = true;
            if (_currentSpeed == _normalSpeed) {
                _currentSpeed = _chargeSpeed;
            }
            else {
                _currentSpeed = _chargeSpeed * (_currentSpeed / _normalSpeed);
            }
            _normalSpeed = _chargeSpeed;

            yield return new WaitForSeconds(3);
			PlayAnimation(_walkClip);
        }
    }
	
	protected override void FindTower() {
        if (!IsAttacking) {
            GameObject tower = GetTowerInRange();
            if (tower != null) {
                // The stun only applies if the tower is met during the three-second charge window.
                if (_isCharging) {
                    FortressGameManager.Instance.GetTowerComponent(tower.name).Stun(gameObject, _stunTime);
                }
                StartCoroutine(AttackTower(tower));
            }
        }
    }
    
    protected override void DamageTower(GameObject tower) {
        base.DamageTower(tower);
        StartCoroutine(DoTheAttackAnimation());
    }
    
    private IEnumerator DoTheAttackAnimation() {
        _sprite.Play(_attackClip);
        while (_sprite.isPlaying()) {
            yield return null;
        }
        _sprite.Play(_walkClip);
    }
}

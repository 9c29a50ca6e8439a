/*
 * A melee tower that shocks enemies attacking it from close range. It changes to a broken look
 * below a health percentage and then flashes at random while broken. With the premium talent, it
 * spawns an explosion when it dies after having started.
 */
using UnityEngine;
using System.Collections;
using SkyVuEngine.Core.Enums;
using SkyVu.Common;

public class MeleeTowerController : BaseTowerController 
{
	
	[SerializeField]
	private string _brokenAnimation;
	[SerializeField]
	private string _flashAnimation;

	[SerializeField]
	private float _brokenLookPercent;
	[SerializeField]
	private float _numSecondsFlashed;
	[SerializeField]
	private float _chanceToFlash;

    [SerializeField]
    private GameObject _premiumExplosionPrefab;

    [SerializeField]
    private string _attackSound;

	private bool _isBroken;
	private bool _isFlashing;
	
	[SerializeField]
    private float _minimumDistance = 70f;

    void Awake(){
        // The sound is loaded up front so the cached play in ApplyDamage can find it.
        AudioController.Instance.LoadSound(_attackSound);
    }

    public override void Die(bool shouldRecycle = false){
        // A recycling death of a tower belonging to another player number returns here, before any
        // explosion or base handling.
        if(shouldRecycle && _myNumber != FortressGameManager.Instance.MyNumber)return;
        if(_isStarted && _premiumTalentEnabled && _premiumExplosionPrefab != null){
            Instantiate(_premiumExplosionPrefab, transform.position, Quaternion.identity);
        }
        base.Die(shouldRecycle);
    }
	
	public override void Update()
	{
		if (_isStarted) 
		{
			if (!_isBroken)
			{
				// The comparison is on a 0 to 100 scale: 20 health out of 100 gives 20, which is
				// below a broken-look percent of 25.
				if (_health / _maxHealth * 100  < _brokenLookPercent)
				{
					_isBroken = true;
					_sprite.Play(_brokenAnimation);
				}
			}
			else
			{
				// The roll happens every frame, so the chance is per frame. A chance of 0.01
				// starts a flash about once per 100 frames while not already flashing.
				if (Random.value <= _chanceToFlash && !_isFlashing)
				{
					StartCoroutine(Flash());
				}
			}
		}
	}
	
	private IEnumerator Flash()
	{
		_sprite.Play(_flashAnimation);
		_isFlashing = true;
		yield return new WaitForSeconds(_numSecondsFlashed);
		_sprite.Play(_brokenAnimation);
		_isFlashing = false;
	}

	public override void ApplyDamage(float amountOfDamage, GameObject attacker)
	{
		EnemyBase enemy = FortressGameManager.Instance.GetEnemyComponent(attacker.name);
		
		// The shock uses the tower's own damage field, not the incoming amount. It needs an
		// attackable, ungrabbed enemy within the minimum distance, an unstunned tower and no
		// _monkey. The incoming damage reaches base either way.
		if (enemy != null && enemy.CanBeAttacked && !enemy.IsGrabbed && !_isStunned && _monkey == null && Vector3.Distance(enemy.transform.position, transform.position) <= _minimumDistance)
		{
            enemy.Shock(_amountOfDamage);
            AudioController.Instance.PlayCachedSound(_attackSound,.1f);
		}
		
		base.ApplyDamage(amountOfDamage, attacker);
	}


}

/*
 * A knight tower that takes its knockback settings from its special values when the premium talent
 * is on, and switches to damaged animation clips once health drops to a fraction of max health.
 */
using UnityEngine;
using SkyVuEngine.Core.Enums;
using SkyVu.Common;

public class KnightTowerController : AttackTowerController
{
    [SerializeField]
    private string _attackDamaged;
    [SerializeField]
    private string _idleDamaged;
    [SerializeField]
    private float _percentDamageThreshold;
    
    public override void Start()
    {
        base.Start();
        if (_premiumTalentEnabled) 
        {
            // Special 1 sets the distance and special 2 the chance. Without premium, the distance
            // is zeroed and the chance is left as it was.
            _knockbackDistance = _towerSpecial1;
			_knockbackChancePercentage=_towerSpecial2;
		} 
        else
        {
			_knockbackDistance=0;
		}
    }

    public override void Update()
    {

        // Example: a threshold of 0.5 with max health 100 swaps the clips at 50 health or below,
        // before base.Update runs.
        if (_health <= _percentDamageThreshold * _maxHealth)
        {
            _attackClip = _attackDamaged;
            _idleClip = _idleDamaged;
        }
        base.Update();
    }
}

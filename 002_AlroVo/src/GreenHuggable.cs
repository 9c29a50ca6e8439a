/*
 * Plays one shared looping attack sound for all green huggables that are attacking towers. A
 * static counter shared by every instance starts the loop when the first one begins attacking. It
 * stops the loop when the last one stops attacking or is destroyed mid-attack.
 */
using UnityEngine;

public class GreenHuggable : EnemyBase {
	[SerializeField]
	private string _sfxLoopedAttack;
	
    //START Looping calculations
    private static int _numberOfAttackingGreens = 0;
    //END Looping calculations


    protected override void Start() {
        base.Start();
		AudioController.Instance.LoadSound(_sfxLoopedAttack);
    }

    protected override void OnDestroy() {
        if (IsAttacking) {
            DecrementNumberOfAttackers();
        }
        base.OnDestroy();
    }

    protected override void StartedAttackingTower() {
        IncrementNumberOfAttackers();
    }

    protected override void StoppedAttackingTower() {
        DecrementNumberOfAttackers();
    }

    private void IncrementNumberOfAttackers() {
        if (_numberOfAttackingGreens == 0) {
            AudioController.Instance.LoopCachedSound("GreenHuggableAttackSound",_sfxLoopedAttack, 0.5f);
        }
        _numberOfAttackingGreens += 1;
    }
    private void DecrementNumberOfAttackers() {
        _numberOfAttackingGreens -= 1;
        // Clamped at zero, because a negative count would stop the next increment from seeing 0
        // and starting the loop.
        if (_numberOfAttackingGreens < 0) {
            _numberOfAttackingGreens = 0;
        }
        if (_numberOfAttackingGreens == 0) {
			AudioController.Instance.StopLoopedSound("GreenHuggableAttackSound");
        }
    }
}

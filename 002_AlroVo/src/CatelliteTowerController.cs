/*
 * Satellite that adds its max health minus one to its host on start (6 adds 5) and, with the
 * premium talent, asks for recycling on every death.
 */
using UnityEngine;

public class CatelliteTowerController : SatelliteController
{
    public override void Start()
    {
        base.Start();
        if (this._host != null)
        {
            this._host.AddMaxHealth((int)this._maxHealth - 1);
        }
    }

    public override void Die(bool shouldRecycle = false)
    {
        if (shouldRecycle && this._myNumber != FortressGameManager.Instance.MyNumber)
        {
            return;
        }
        base.Die(shouldRecycle || this._premiumTalentEnabled);
    }
}

/*
 * With the premium talent on, only small enemies that also pass the base check can be grabbed;
 * otherwise the base check decides alone.
 */
using SkyVuEngine.Core.Enums;
using UnityEngine;

public class BasicGeneratorTowerController : GeneratorTowerController
{
    protected override bool HuggableCanBeGrabbed(EnemyBase enemy)
    {
        if (this._premiumTalentEnabled)
        {
            return !(enemy == null) && !(enemy.gameObject == null) && enemy.SpawnData.Size == SpawnData.EnemySize.Small && base.HuggableCanBeGrabbed(enemy);
        }
        return base.HuggableCanBeGrabbed(enemy);
    }
}

/*
 * Hero variant of the attack tower. With its premium talent on, it searches along three parallel
 * horizontal rays and fires two extra projectiles, each offset vertically by _spreadshotOffset.
 * Its lifetime comes from _towerSpecial3, which is set just before the base expiry routine runs.
 * The firing direction follows tile ownership: it fires rightward in non-multiplayer modes or on a
 * Player1 tile, and leftward on a Player2 tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hero attack tower controller that fires extra spread shots when its premium talent is enabled.
/// </summary>
public class HeroAttackTowerController : AttackTowerController 
{
    /// <summary>
    /// Vertical distance in world units between the center shot and each extra shot; the extra
    /// detection rays use the same distance.
    /// </summary>
    [SerializeField]
    private float _spreadshotOffset = 70f;

    #region Utility Methods
    protected override void SpawnProjectileWithOptions(GameObject projectilePrefab, bool multiplayer, Dictionary<ProjectileOptions, object> options)
    {
        base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);

        // Extra shots are fired only when the caller supplied a position. The same options
        // dictionary is reused and overwritten, so after this call it holds the second offset
        // position instead of the one that was passed in.
        if (_premiumTalentEnabled && options.ContainsKey(ProjectileOptions.ProjectilePosition))
        {
            Vector3 up = transform.position;
            Vector3 down = transform.position;
            // Example: at y = 100 with the default 70, the extra shots go to y = 30 and y = 170.
            up.y -= _spreadshotOffset;
            down.y += _spreadshotOffset;


            options[ProjectileOptions.ProjectilePosition] = up;
            base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
            options[ProjectileOptions.ProjectilePosition] = down;
            base.SpawnProjectileWithOptions(projectilePrefab, multiplayer, options);
        }
    }

    protected override IEnumerator DieAfterTTLExpires()
    {
        // Replaces any earlier time to live before the base coroutine reads it.
        _timeToLive = _towerSpecial3;

        return base.DieAfterTTLExpires();
    }

    protected override GameObject GetEnemyInRange()
    {
        if (!_isStunned)
        {
            // Turns the layer index into a bitmask so the raycasts only hit colliders on the enemy
            // layer.
            int layerMask = 1 << LayerMask.NameToLayer(_enemyLayer);

            Vector3 upPosition = transform.position;
            Vector3 downPosition = transform.position;
            upPosition.y -= _spreadshotOffset;
            downPosition.y += _spreadshotOffset;

            RaycastHit hit;

            // Make direction based on which player owns
            if (FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer || _tile.name.Contains("Player1"))
            {
                // shoot center
                if (Physics.Raycast(transform.position + new Vector3(_rangeOffset, 0, 0), new Vector3(1, 0, 0), out hit, _range, layerMask))
                {
                    Debug.DrawRay(transform.position, new Vector3(1f * _range, 0, 0), Color.red);

                    // The first hit wins, checked in this order: the center ray, then the lower-y
                    // ray, then the higher-y ray.
                    return hit.collider.gameObject;
                }

                if (_premiumTalentEnabled)
                {
                    // shoot up
                    if (Physics.Raycast(upPosition + new Vector3(_rangeOffset, 0, 0), new Vector3(1, 0, 0), out hit, _range, layerMask))
                    {
                        Debug.DrawRay(transform.position, new Vector3(1f * _range, 0, 0), Color.red);

                        return hit.collider.gameObject;
                    }

                    // shoot down
                    if (Physics.Raycast(downPosition + new Vector3(_rangeOffset, 0, 0), new Vector3(1, 0, 0), out hit, _range, layerMask))
                    {
                        Debug.DrawRay(transform.position, new Vector3(1f * _range, 0, 0), Color.red);

                        return hit.collider.gameObject;
                    }
                }
            }
            else if (_tile.name.Contains("Player2"))
            {
                // shoot center
                if (Physics.Raycast(transform.position + new Vector3(_rangeOffset * -1, 0, 0), new Vector3(-1, 0, 0), out hit, _range, layerMask))
                {
                    Debug.DrawRay(transform.position, new Vector3(-1f * _range, 0, 0), Color.red);

                    return hit.collider.gameObject;
                }

                if (_premiumTalentEnabled)
                {
                    // shoot up
                    if (Physics.Raycast(upPosition + new Vector3(_rangeOffset * -1, 0, 0), new Vector3(-1, 0, 0), out hit, _range, layerMask))
                    {
                        Debug.DrawRay(transform.position, new Vector3(-1f * _range, 0, 0), Color.red);

                        return hit.collider.gameObject;
                    }

                    // shoot down
                    if (Physics.Raycast(downPosition + new Vector3(_rangeOffset * -1, 0, 0), new Vector3(-1, 0, 0), out hit, _range, layerMask))
                    {
                        Debug.DrawRay(transform.position, new Vector3(-1f * _range, 0, 0), Color.red);

                        return hit.collider.gameObject;
                    }
                }
            }
        }

        // Reached when the tower is stunned, when no ray hits, or in multiplayer when the tile
        // name contains neither player marker.
        return null;
    }
    #endregion
}

/*
 * Hero tower that spawns a coin object every _coolDown seconds for as long as it is alive; its
 * lifetime comes from _towerSpecial2. In multiplayer, only the copy on the local player's own tile
 * runs the coin loop. With the premium talent, the tower is drawn with _phaseShiftColor (half
 * transparent by default) and its collider is turned off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hero generator tower that produces collectables continuously on a specified time interval.
/// </summary>
public class HeroGeneratorTowerController : BaseTowerController
{
    [SerializeField]
    private GameObject _coinPrefab;
    [SerializeField]
    private AudioClip _coinNoise;
    [SerializeField]
    private Color _phaseShiftColor = new Color(1, 1, 1, 0.5f);

    #region MonoBehaviour
    public override void Start()
    {
        base.Start();

        // && binds tighter than ||, so this reads: not multiplayer, or local player 1 on a Player1
        // tile, or local player 2 on a Player2 tile.
        if (FortressGameManager.Instance.CurrentGameType != SkyVuEngine.Core.Enums.GameType.Multiplayer || (FortressGameManager.Instance.MyNumber == 1 && _tile.name.Contains("Player1")) ||
            FortressGameManager.Instance.MyNumber == 2 && _tile.name.Contains("Player2"))
        {
            StartCoroutine(CollectEconomy());
        }
        
        if (_premiumTalentEnabled)
        {
            if (_sprite != null)
            {
                _sprite.color = _phaseShiftColor;
            }

            if (collider != null)
            {
                // A disabled collider takes no part in trigger contacts or raycasts.
                collider.enabled = false;
            }
        }
    }

    protected override IEnumerator DieAfterTTLExpires()
    {
        _timeToLive = _towerSpecial2;

        return base.DieAfterTTLExpires();
    }

    /// <summary>
    /// Executes the produce money on a specified interval.
    /// </summary>
    /// <returns> a money object every N seconds.</returns>
    private IEnumerator CollectEconomy()
    {
        while (!_isStarted)
        {
            yield return null;
        }

        // The first coin comes one full cooldown after the tower has started, not immediately.
        yield return new WaitForSeconds(_coolDown);

        while (!_isDead)
        {
            // While the tower is stunned or _monkey is set, the coin is skipped but the wait below
            // still runs, so that interval yields nothing.
            if (!_isStunned && _monkey == null)
            {
                CollectAnimation();
            }

            yield return new WaitForSeconds(_coolDown);
        }
    }

    /// <summary>
    /// Animate the coinPrefab and increase the player's money.
    /// </summary>
    protected void CollectAnimation()
    {
        GameObject coin = Instantiate(_coinPrefab, new Vector3(transform.position.x, transform.position.y + 32, -2.25f), Quaternion.identity) as GameObject;

        CoinScript coinScript = coin.GetComponent<CoinScript>();

        // In campaign mode every coin is marked as the local player's own; otherwise a coin is
        // only marked as owned when the tower's number matches this client's number.
        if (FortressGameManager.Instance.CurrentGameMode == SkyVuEngine.Core.Enums.GameMode.Campaign || _myNumber == FortressGameManager.Instance.MyNumber)
        {
            coinScript.IsMine = true;
        }
        else
        {
            coinScript.IsMine = false;
        }

        // The amount is truncated to a whole number, so 12.7 becomes 12.
        coin.GetComponent<CoinScript>().CollectionAmount = (int)_towerSpecial1;

        // The sound plays outside multiplayer mode, or when the tile belongs to this client's
        // player number.
        if (FortressGameManager.Instance.CurrentGameMode != SkyVuEngine.Core.Enums.GameMode.Multiplayer ||
            (_tile.name.Contains("Player1") && FortressGameManager.Instance.MyNumber == 1) ||
            (_tile.name.Contains("Player2") && FortressGameManager.Instance.MyNumber == 2))
        {
            AudioController.Instance.PlayAudioEffect(_coinNoise);
        }
    }
    #endregion

}

/*
 * Keeps an AI test scene running in a loop. Once LevelManager exists, its dialog is switched off.
 * On game over, single-player types reload "AITestScene", while in multiplayer only the master
 * client starts a networked reload of "AITestMultiplayer". On a won game, towers and enemies are
 * cleared and the campaign's next level is loaded.
 */
using System.Collections;
using UnityEngine;
using SkyVuEngine.Core.Enums;

public class AIRestarter : MonoBehaviour
{
    private bool _restartStarted;

    public AIRestarter()
	{
	}
	
	private void Awake()
	{
        StartCoroutine(DisableDialog());
    }

    private IEnumerator DisableDialog()
    {
        while (LevelManager.Instance == null)
        {
            // Waits frame by frame because LevelManager may not exist yet during Awake.
            yield return new WaitForEndOfFrame();
        }
        LevelManager.Instance.DialogEnabled = false;
    }

    private void Update()
    {
        if (LevelManager.Instance != null)
        {
            // This runs every frame while GameOver is set; the restart coroutine is started only
            // once before the scene changes.
            if (LevelManager.Instance.GameOver)
            {
                if (FortressGameManager.Instance.CurrentGameType != GameType.Multiplayer)
                {
                    // Reloads the scene directly without any network step when the game is not
                    // multiplayer.
                    Application.LoadLevel("AITestScene");
                }
                else 
                {
                    // Only the master client drives the networked reload, and the flag stops a
                    // second coroutine on later frames.
                    if (PhotonNetwork.isMasterClient && !_restartStarted)
                    {
                        _restartStarted = true;
                        StartCoroutine(RestartMultiplayer());
                    }
                }
            }
            else if (LevelManager.Instance.GameWon)
            {
                LevelManager.Instance.RemoveAllTowers();
                EnemySpawner.Instance.StopSpawningAndRemove();
                CampaignManager.Instance.LoadAndStartNextLevel(false);
            }
        }
    }

    private IEnumerator RestartMultiplayer()
    {
        yield return new WaitForSeconds(.02f);
        // Sends the level load through the RPC manager first, then waits briefly before the
        // networked load through the loading manager.
        RPCManager.Instance.LoadLevel("AITestMultiplayer");
        yield return new WaitForSeconds(.02f);
        LoadingManager.Instance.LoadLevelNetworked("AITestMultiplayer");
    }
}

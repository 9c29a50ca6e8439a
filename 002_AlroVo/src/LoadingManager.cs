/*
 * A persistent singleton component that runs scene loading. Its public methods either load a scene
 * directly or start coroutines that first free unused assets, then load the scene asynchronously
 * while IsLoading is true. The networked path pauses Photon's message queue during the load, so
 * incoming messages are held until the new scene exists. UnloadAllStartGame frees assets and marks
 * the game manager ready. In a multiplayer room without exactly two players, it also freezes time
 * and shows a disconnect popup.
 */
using UnityEngine;
using System.Collections;
using SkyVu.GameEngine;

public class LoadingManager : MonoBehaviour
{
    private float _loadingProgress = 0;
    /// <summary>
    /// Assigned by the first Awake. Any later instance destroys its own component there instead.
    /// </summary>
    private static LoadingManager _instance;

	public static LoadingManager Instance 
    {
		get
        {
			return _instance; 
		}
	}

    public bool IsLoading { get; set; }

	private void Awake()
    {
		if(_instance == null)
        {
			_instance = this;
		}
        else
        {
			Destroy(this);
		}
		// Keeps this GameObject alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}

    public void LoadLevel(string levelName)
    {
        Application.LoadLevel(levelName);
    }

    public void LoadLevelNetworked(string levelName)
    {
        if (RPCManager.Instance != null)
        {
            RPCManager.Instance.InvalidatePlayerStats();
        }

        GameObject _MultiplayerSplash = (GameObject)Instantiate(Resources.Load("MultiplayerSplash"));

        StartCoroutine(NetworkedLoadLevelWaiting(levelName));
    }

    public void LoadLevelAsync(string levelName)
    {
        StartCoroutine(LoadLevelCoroutine(levelName));
    }

    public void LoadLevelAdditiveAsync(string levelName)
    {
        Application.LoadLevelAdditiveAsync(levelName);
    }

    public void UnloadAllStartGame()
    {
        StartCoroutine("UnloadAllStartGameRoutine");
    }

    private IEnumerator UnloadAllStartGameRoutine()
    {
        yield return null;
        AsyncOperation unloadAssets = Resources.UnloadUnusedAssets();
        while (!unloadAssets.isDone)
        {
            yield return null;
        }
        yield return null;
        FortressGameManager.Instance.IsReady = true;
        // Multiplayer needs exactly two players in the room. Any other count, such as 1, stops
        // play.
        if (FortressGameManager.Instance.CurrentGameType == SkyVuEngine.Core.Enums.GameType.Multiplayer && PhotonNetwork.room.playerCount != 2)
        {
            Time.timeScale = 0.0f;

            GameObject camera = MultiplayerCamera.Instance.gameObject;

            GameObject popup = Instantiate(Resources.Load("DisconnectPopup")) as GameObject;
            popup.transform.parent = camera.transform;
            popup.transform.localPosition = new Vector3(480, 320, 5);
            yield break;
        }
    }

    private IEnumerator LoadLevelCoroutine(string levelName)
    {
        IsLoading = true;

        AsyncOperation unloadAssets = Resources.UnloadUnusedAssets();
        while (!unloadAssets.isDone)
        {
            yield return null;
        }

        AsyncOperation aoLevel = Application.LoadLevelAsync(levelName);

        while (!aoLevel.isDone)
        {
            // Keeps the last progress read before isDone, so the stored value may not reach 1.
            _loadingProgress = aoLevel.progress;
            yield return null;
        }

        IsLoading = false;

        yield return null;
    }

    private IEnumerator NetworkedLoadLevelWaiting(string levelName)
    {
        // Held messages are dispatched only after the queue is re-enabled, once the scene has
        // loaded.
        PhotonNetwork.isMessageQueueRunning = false;

        IsLoading = true;
        // Lowers background loading priority for the load. It is reset to Normal afterwards.
        Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
        if (RPCManager.Instance != null)
        {
            RPCManager.Instance.WaitingForPlayers = true;
        }
        AsyncOperation unloadAssets = Resources.UnloadUnusedAssets();
        while (!unloadAssets.isDone)
        {
            yield return null;
        }

        AsyncOperation asynchLevelLoad = Application.LoadLevelAsync(levelName);
        while (!asynchLevelLoad.isDone)
        {
            yield return null;
        }

        Application.backgroundLoadingPriority = ThreadPriority.Normal;
        IsLoading = false;
        PhotonNetwork.isMessageQueueRunning = true;
        yield return null;
    }

    private void DestroyLoadImageAndSetTimeScale()
    {
        // Only unsubscribes itself from PlayersReady, so each subscription fires at most once.
        RPCManager.Instance.PlayersReady -= DestroyLoadImageAndSetTimeScale;
    }

    /// <summary>
    /// Only LoadLevelAsync's coroutine updates this value. Other load paths leave it unchanged.
    /// </summary>
    public float GetLoadingProgress()
    {
        return _loadingProgress;
    }
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Applies the rank loss once when the connection drops or the app is paused, and returns to the
/// menu when this client is disconnected.
/// </summary>
public class MultiplayerDisconnectWatcher : MonoBehaviour 
{
	/* PRIVATE MEMBER VARIABLES **********/
	private bool _hasLostDeltaRank = false;
	
	/* UNITY FUNCTIONS *******************/
	private void Start()
	{
		// Register to be notified if we have been disconnected from Photon
		MatchMaking.Instance.MatchmakingDisconnectFromPhoton += DisconnectedFromPhoton;
		MatchMaking.Instance.MatchmakingPlayerDisconnected += OtherPlayerDisconnectedFromPhoton;
	}
	
	private void OnDestroy()
	{
		MatchMaking.Instance.MatchmakingDisconnectFromPhoton -= DisconnectedFromPhoton;
		MatchMaking.Instance.MatchmakingPlayerDisconnected -= OtherPlayerDisconnectedFromPhoton;
	}
	
	private void OnApplicationPause(bool pause)
	{
		// If game is paused, assume disconnected somewhere, decrease rank to player who initiated
		if (pause)
		{
			DecreaseRank();
		}
	}
	
	/* PRIVATE FUNCTIONS *******************/
	private void DecreaseRank()
	{
		// The flag makes the penalty one-time, even though pause and disconnect can both fire.
		if (_hasLostDeltaRank == false)
		{
			_hasLostDeltaRank = true;
			
			int deltaRank = 0;
			
			// Unranked matches still save data, but with a change of zero.
			if (FortressGameManager.Instance.IsRankedMatch && FortressGameManager.Instance.MyRankStatus != FortressGameManager.RankStatus.None)
			{
				deltaRank = DataManager.Instance.LoseDeltaRank(FortressGameManager.Instance.MyRankStatus);
			}
			
			DataManager.Instance.PlayerRank += deltaRank;
			DataManager.Instance.SaveDataLocally();
			LoginManager.Instance.SaveUserCustomData();
		}
	}
	
	private void DisconnectedFromPhoton()
	{
		DecreaseRank();
		LevelManager.Instance.RegisterDisconnect();
		
		// If we dont currently have a game ended call, 
		// someone has disconnected and we must show the error popup
		if (FortressGameManager.Instance.IsGameEnded == false)
		{
			StartCoroutine(ShowDisconnectedFromPhotonRoutine());
		}
		
		// Remove for non dublicate calls
		MatchMaking.Instance.MatchmakingDisconnectFromPhoton -= DisconnectedFromPhoton;
	}
	
	private IEnumerator ShowDisconnectedFromPhotonRoutine()
	{
		GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
		errorPopup.transform.parent = transform;
		errorPopup.transform.localPosition = new Vector3(0f, 560f, 2f);

		MatchMakingErrorPopupMenu errorMessage = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
		errorMessage.ErrorMessage = "Disconnected from servers.\nReturning to main menu.\nPlease try again later.";
		errorMessage.DisplayTime = 10f;
		
		// Real time is used so the five-second wait keeps running if Time.timeScale is zero.
		float closeTime = Time.realtimeSinceStartup + 5f;
		
		while (closeTime > Time.realtimeSinceStartup)
		{
			yield return null;
		}
		
		Application.LoadLevel("IntroScene");
	}
	
	private void OtherPlayerDisconnectedFromPhoton(PhotonPlayer otherPlayer)
	{
		// The concede screen is only shown while the match is neither started nor ended.
		if (!FortressGameManager.Instance.IsStarted && !FortressGameManager.Instance.IsGameEnded)
		{
			RPCManager.Instance.ShowOpponentConceded();
		}
		
		// Only listen for one call to the event
		MatchMaking.Instance.MatchmakingPlayerDisconnected -= OtherPlayerDisconnectedFromPhoton;
	}
}

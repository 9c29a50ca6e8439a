/*
 * Drives the two-player custom-room lobby screen: both player cards, the chosen map, invite
 * waiting text with a timeout, and a start countdown. Awake starts coroutines that poll
 * MatchMaking state and RPCManager until the room is ready and the opponent's stats arrive, then
 * fills the opponent's card. Button presses go through ButtonUnpressed to leave, start or kick,
 * and MatchMaking events handle disconnects and failures. On the master, a disconnect reopens the
 * room with the stored RoomName, Password and map and restarts the waiting coroutines; on a client
 * the screen destroys itself. OnDestroy unsubscribes the events and clears the shared invite
 * flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Card slot 1 shows the master and slot 2 the joining client, both for the local player
/// (ShowThisPlayerAsMaster/Client) and for the opponent (WaitAndShowOpponentStats).
/// </summary>
public class MultiplayerRoomMenuController : IButtonListener
{
	[SerializeField]
	private TextMesh _gamerTag1;
	
	[SerializeField]
	private TextMesh _rank1;
	
	[SerializeField]
	private TextMesh _winLoss1;
	
	[SerializeField]
	private TextMesh _gamerTag2;
	
	[SerializeField]
	private TextMesh _rank2;
	
	[SerializeField]
	private TextMesh _winLoss2;
	
	[SerializeField]
	private tk2dAnimatedSprite _levelSprite;
	
	[SerializeField]
	private GameObject _leaveButton;
	
	[SerializeField]
	private GameObject _playButton;
	
	[SerializeField]
	private GameObject _kickButton;

	[SerializeField]
	private GameObject _playerCard2;

	[SerializeField]
	private GameObject _opponentDarkCover;

	[SerializeField]
	private Transform _playerAvatarPosition1;

	[SerializeField]
	private Transform _playerAvatarPosition2;

	[SerializeField]
	private TextMesh _countdownText;
	
	[SerializeField]
	private TextMesh _waitingForInviteText;
	
	[SerializeField]
	private TextMesh _waitingForGamerTagText;

	[SerializeField]
	private TextMesh _timeoutCounterText;

	[SerializeField]
	private GameObject[] _grayoutSprites;

	/// <summary>
	/// RoomName and Password are read again when the master reopens the room after the opponent
	/// leaves.
	/// </summary>
	public string RoomName { get; set; }
	public string Password { get; set; }
	/// <summary>
	/// Selects the branch in PlayerDisconnected, while the stats display checks
	/// PhotonNetwork.isMasterClient instead.
	/// </summary>
	public bool ThisIsMaster { get; set; }

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no room screen exists.
	/// </summary>
	public static MultiplayerRoomMenuController Instance;

	/// <summary>
	/// Stored by SetMap so that a reopened room uses the same map.
	/// </summary>
	private MatchMakingMap _map;
	/// <summary>
	/// Set by KickOpponent so the next disconnect shows the kick message, and cleared once that
	/// message is shown.
	/// </summary>
	private bool _opponentWasKicked;
	/// <summary>
	/// Set only by JoinedRoom, which is subscribed only for invite matches; AnimateTimeoutCounter
	/// waits on it.
	/// </summary>
	private bool _roomIsJoined;

	// Use this for initialization
	private void Awake()
	{
		// Friend list updates are paused while the room screen is open and resumed in OnDestroy.
		FriendObserver.Instance.ShouldUpdate = false;

		// Subscribe to events
		StartCoroutine(WaitUntilRoomIsCreatedAndJoined());
		StartCoroutine(WaitAndShowOpponentStats());
		Instance = this;
		
		MatchMaking.Instance.MatchmakingPlayerDisconnected += PlayerDisconnected;
		MatchMaking.Instance.MatchmakingJoinRoomFailed += JoinGameFailed;
		MatchMaking.Instance.MatchmakingCreateRoomFailed += CreateRoomFailed;
		
		_leaveButton.SetActive(false);
		
		_opponentWasKicked = false;
		
		if (FortressGameManager.Instance.IsInviteMatch)
		{
			_waitingForGamerTagText.text = FortressGameManager.Instance.InvitedGamerTag;
			
			_waitingForInviteText.gameObject.SetActive(true);
			_waitingForGamerTagText.gameObject.SetActive(true);

			_roomIsJoined = false;
			MatchMaking.Instance.MatchmakingJoinedRoom += JoinedRoom;
			
			// Started by name so that WaitAndShowOpponentStats can stop them with
			// StopCoroutine(string), which only matches coroutines started by name.
			StartCoroutine("AnimateWaitingText");
			StartCoroutine("AnimateTimeoutCounter");
		}
	}
	
	private void OnDestroy()
	{
		FriendObserver.Instance.ShouldUpdate = true;

		// Unsubscribe to events
		MatchMaking.Instance.MatchmakingPlayerDisconnected -= PlayerDisconnected;
		MatchMaking.Instance.MatchmakingJoinRoomFailed -= JoinGameFailed;
		MatchMaking.Instance.MatchmakingCreateRoomFailed -= CreateRoomFailed;
		// Removed unconditionally; removing a handler that was never added leaves a C# event
		// unchanged.
		MatchMaking.Instance.MatchmakingJoinedRoom -= JoinedRoom;
		
		Instance = null;

		// Clears the invite state so that a later room does not start as an invite match.
		FortressGameManager.Instance.IsInviteMatch = false;
		FortressGameManager.Instance.IsInvitedToMatch = false;
		FortressGameManager.Instance.InvitedGamerTag = null;
		FortressGameManager.Instance.InviterGamerTag = null;
	}

	private IEnumerator AnimateWaitingText()
	{
		// Cycles three, one and two dots once a second until it is stopped by name or by
		// StopAllCoroutines.
		while (true)
		{
			_waitingForInviteText.text = "Waiting for...";
			yield return new WaitForSeconds(1f);
			_waitingForInviteText.text = "Waiting for.";
			yield return new WaitForSeconds(1f);
			_waitingForInviteText.text = "Waiting for..";
			yield return new WaitForSeconds(1f);
		}
	}

	private IEnumerator AnimateTimeoutCounter()
	{
		// Wait for room to be joined
		while (!_roomIsJoined)
		{
			yield return null;
		}

		// Give the network a frame to sync.
		yield return null;

		// The timeout is 300 seconds. For example, with 125 seconds left, minutes = 2 and seconds
		// = 5, padded to "05", so the text shows "2:05".
		const double TIMEOUT = 5 * 60; // No more than 5 minutes

		// PhotonNetwork.time is the shared network clock, and the deadline counts from one frame
		// after the room was joined.
		double expireTime = (PhotonNetwork.time + TIMEOUT);

		// Show the timer
		_timeoutCounterText.gameObject.SetActive(true);

		while (true)
		{
			// Break if time is up
			if (PhotonNetwork.time > expireTime)
			{
				break;
			}

			int remainingTime = (int)(expireTime - PhotonNetwork.time);
			
			int minutes = remainingTime / 60;
			int seconds = remainingTime % 60;
			
			string secondsString = seconds.ToString();
			if (secondsString.Length == 1)
			{
				secondsString = "0" + secondsString;
			}

			_timeoutCounterText.text = minutes + ":" + secondsString;

			yield return null;
		}

		// The popup is parented to this screen's parent so that it survives the Destroy in
		// LeaveRoom.
		GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
		errorPopup.transform.parent = transform.parent;
		errorPopup.transform.localPosition = new Vector3(0, 0, -4);
		
		MatchMakingErrorPopupMenu errorController = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
		errorController.ErrorMessage = "Game invite timed out.";
		errorController.DisplayTime = 3f;

		LeaveRoom();
	}

	private IEnumerator WaitUntilRoomIsCreatedAndJoined()
	{
		// Polls each frame until MatchMaking reports one of the two custom-room states; the leave
		// button stays hidden until then.
		while (MatchMaking.Instance.State != MatchMakingState.WaitForCustomOpponent
		       && MatchMaking.Instance.State != MatchMakingState.JoinedCustomRoom)
		{
			yield return null;
		}
		
		_leaveButton.SetActive(true);
	}

	private IEnumerator WaitAndShowOpponentStats()
	{
		// RPCManager may not exist yet, so null is checked before the stats flag is read.
		while (RPCManager.Instance == null || !RPCManager.Instance.OpponentStatsAreSet)
		{
			yield return null;
		}
		
		string gamerTag = RPCManager.Instance.OpponentGamerTag;
		// Names longer than eight characters are cut to seven plus "...", so a nine-letter name
		// becomes ten characters. Names of exactly eight characters pass unchanged.
		if (gamerTag.Length > 8)
		{
			gamerTag = gamerTag.Substring(0, 7) + "...";
		}
		
		// Instantiated from the opponent's avatar name, then parented to a card slot and centred
		// on it below.
		GameObject avatar = Instantiate(Resources.Load(RPCManager.Instance.OpponentAvatarName)) as GameObject;
		
		// On the master, the opponent is the client and goes in slot 2, which also reveals Play
		// and Kick and ends the invite wait. On a client, the opponent is the master and goes in
		// slot 1.
		if (PhotonNetwork.isMasterClient)
		{
			_gamerTag2.text = gamerTag;
			_rank2.text = RPCManager.Instance.OpponentRank.ToString();
			_winLoss2.text = RPCManager.Instance.OpponentWins + "-" + RPCManager.Instance.OpponentLosses;

			_playButton.SetActive(true);
			_playerCard2.SetActive(true);
			_kickButton.SetActive(true);
			_opponentDarkCover.SetActive(false);
			
			_waitingForInviteText.gameObject.SetActive(false);
			_waitingForGamerTagText.gameObject.SetActive(false);
			_timeoutCounterText.gameObject.SetActive(false);

			avatar.transform.parent = _playerAvatarPosition2;

			StopCoroutine("AnimateWaitingText");
			StopCoroutine("AnimateTimeoutCounter");
		}
		else
		{

			_gamerTag1.text = gamerTag;
			_rank1.text = RPCManager.Instance.OpponentRank.ToString();
			_winLoss1.text = RPCManager.Instance.OpponentWins + "-" + RPCManager.Instance.OpponentLosses;
			avatar.transform.parent = _playerAvatarPosition1;
		}
		
		avatar.transform.localPosition = Vector3.zero;
	}

	public override void ButtonUnpressed(GUIButton button)
	{
		// Dispatches on the GameObject name of the released button; any other name is ignored.
		switch (button.name)
		{
		case "LeaveButton":
			LeaveRoom();
			break;
		case "PlayButton":
			PlayButtonPressed();
			break;
		case "XButton":
			KickOpponent();
			break;
		}
	}

	private void LeaveRoom()
	{
		// Stats are invalidated and cleared before leaving, and only the master removes the
		// networked RPCManager object.
		if (RPCManager.Instance != null)
		{
			RPCManager.Instance.InvalidatePlayerStats();
			RPCManager.Instance.ClearPlayerStats();
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.Destroy(RPCManager.Instance.gameObject);
			}
		}

		MatchMaking.Instance.LeaveRoom();
		// Destroying this screen triggers OnDestroy, which unsubscribes the events and clears the
		// invite flags.
		Destroy(gameObject);
	}

	private void PlayButtonPressed()
	{
		// The countdown is requested through RPCManager; this method does not call StartCountdown
		// itself.
		RPCManager.Instance.StartCountDown();
	}

	private void KickOpponent()
	{
		RPCManager.Instance.KickOpponent();
		// Remembered so that PlayerDisconnected, fired when the kicked player leaves, shows the
		// kick message.
		_opponentWasKicked = true;
		
		// The invite flags are cleared now because the invited opponent is gone while the master
		// stays in the room.
		FortressGameManager.Instance.IsInviteMatch = false;
		FortressGameManager.Instance.IsInvitedToMatch = false;
		FortressGameManager.Instance.InvitedGamerTag = null;
		FortressGameManager.Instance.InviterGamerTag = null;
	}

	public void KickThisPlayer()
	{
		MatchMaking.Instance.LeaveRoom();

		// The popup is parented to this screen's parent so that it outlives the Destroy below.
		GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
		errorPopup.transform.parent = transform.parent;
		errorPopup.transform.localPosition = new Vector3(0, 0, -4);
		
		MatchMakingErrorPopupMenu errorController = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
		errorController.ErrorMessage = "Kicked by room master.";
		
		Destroy(gameObject);
	}

	public void ShowThisPlayerAsMaster()
	{
		string gamerTag = DataManager.Instance.UserSelectedName;
		if (gamerTag.Length > 8)
		{
			gamerTag = gamerTag.Substring(0, 7) + "...";
		}
		
		_gamerTag1.text = gamerTag;
		_rank1.text = DataManager.Instance.PlayerRank.ToString();
		_winLoss1.text = DataManager.Instance.Wins + "-" + DataManager.Instance.Losses;
		
		// An empty CurrentAvatar falls back to the "DefaultAvatar" resource.
		string avatarName = DataManager.Instance.CurrentAvatar.Length > 0 ? DataManager.Instance.CurrentAvatar : "DefaultAvatar";
		GameObject avatar = Instantiate(Resources.Load(avatarName)) as GameObject;
		avatar.transform.parent = _playerAvatarPosition1;
		avatar.transform.localPosition = Vector3.zero;

		// Grayout sprites are hidden for the master and shown for the client.
		foreach (GameObject sprite in _grayoutSprites)
		{
			sprite.SetActive(false);
		}
	}

	public void ShowThisPlayerAsClient()
	{
		string gamerTag = DataManager.Instance.UserSelectedName;
		if (gamerTag.Length > 8)
		{
			gamerTag = gamerTag.Substring(0, 7) + "...";
		}

		_gamerTag2.text = gamerTag;
		_rank2.text = DataManager.Instance.PlayerRank.ToString();
		_winLoss2.text = DataManager.Instance.Wins + "-" + DataManager.Instance.Losses;
		
		_playerCard2.SetActive(true);
		_opponentDarkCover.SetActive(false);
		
		string avatarName = DataManager.Instance.CurrentAvatar.Length > 0 ? DataManager.Instance.CurrentAvatar : "DefaultAvatar";
		GameObject avatar = Instantiate(Resources.Load(avatarName)) as GameObject;
		avatar.transform.parent = _playerAvatarPosition2;
		avatar.transform.localPosition = Vector3.zero;

		foreach (GameObject sprite in _grayoutSprites)
		{
			sprite.SetActive(true);
		}
	}

	public void SetMap(MatchMakingMap map)
	{
		_map = map;

		// Each known map selects the animation clip of the same name. An unknown value logs an
		// error, and Play then runs whichever clip was already set.
		switch (map)
		{
		case MatchMakingMap.Field:
			_levelSprite.clipId = _levelSprite.GetClipIdByName("Field");
			break;
		case MatchMakingMap.Canyon:
			_levelSprite.clipId = _levelSprite.GetClipIdByName("Canyon");
			break;
		case MatchMakingMap.Jungle:
			_levelSprite.clipId = _levelSprite.GetClipIdByName("Jungle");
			break;
		default:
			Debug.LogError("Unrecognized map: " + map + ". Did you forget to add it to this list?");
			break;
		}

		_levelSprite.Play();
	}

	public void StartCountdown()
	{
		_countdownText.gameObject.SetActive(true);
		// Play is hidden so the countdown cannot be started a second time from this screen.
		_playButton.SetActive(false);
		StartCoroutine(DoTheCountdown());
	}

	private IEnumerator DoTheCountdown()
	{
		// Shows 5, 4 and 3 one second apart, hides Leave for the last three seconds, then shows 2,
		// 1 and "GO!", six seconds in total. Only the master then starts the match.
		for (int i = 5; i >= 3; i--)
		{
			_countdownText.text = i.ToString();
			yield return StartCoroutine(WaitRealtimeSeconds(1f));
		}

		_leaveButton.SetActive(false);
		
		for (int i = 2; i >= 0; i--)
		{
			if (i == 0)
			{
				_countdownText.text = "GO!";
			}
			else
			{
				_countdownText.text = i.ToString();
			}

			yield return StartCoroutine(WaitRealtimeSeconds(1f));
		}
		
		if (PhotonNetwork.isMasterClient)
		{
			MatchMaking.Instance.StartCustomMatch();
		}
	}

	/// <summary>
	/// Uses real time, so the countdown is unaffected by Time.timeScale.
	/// </summary>
	private IEnumerator WaitRealtimeSeconds(float seconds)
	{
		float stopTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < stopTime)
		{
			yield return null;
		}
	}

	private void PlayerDisconnected(PhotonPlayer otherPlayer)
	{
		// Stops the waiting, timeout and countdown coroutines; the master path restarts only the
		// two waiting ones.
		StopAllCoroutines();

		if (ThisIsMaster)
		{
			GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
			// Parented to this screen because the master keeps the screen alive; the client path
			// uses the parent because that path destroys the screen.
			errorPopup.transform.parent = transform;
			errorPopup.transform.localPosition = new Vector3(0, 0, -2);

			MatchMakingErrorPopupMenu errorController = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
			if (_opponentWasKicked)
			{
				errorController.ErrorMessage = "Opponent kicked. Reopening room.";
				_opponentWasKicked = false;
			}
			else
			{
				errorController.ErrorMessage = "Other player left. Reopening room.";
			}

			// Leaves and recreates the room with the same name, password and stored map, then
			// returns the opponent card to its empty waiting look.
			MatchMaking.Instance.LeaveRoom();
			MatchMaking.Instance.CreateCustomRoom(RoomName, Password, _map, null);
			
			_leaveButton.SetActive(false);
			_playButton.SetActive(false);
			_kickButton.SetActive(false);
			_playerCard2.SetActive(false);
			_opponentDarkCover.SetActive(true);
			_countdownText.gameObject.SetActive(false);
			
			RPCManager.Instance.InvalidatePlayerStats();
			RPCManager.Instance.ClearPlayerStats();

			// The RPCManager object is removed over the network, so WaitAndShowOpponentStats waits
			// for a new one with fresh stats.
			PhotonNetwork.Destroy(RPCManager.Instance.gameObject);

			StopAllCoroutines();
			StartCoroutine(WaitUntilRoomIsCreatedAndJoined());
			StartCoroutine(WaitAndShowOpponentStats());
		}
		else
		{
			GameObject errorPopup = Instantiate(Resources.Load("MatchMakingErrorPopup")) as GameObject;
			errorPopup.transform.parent = transform.parent;
			errorPopup.transform.localPosition = new Vector3(0, 0, -2);

			MatchMakingErrorPopupMenu errorController = errorPopup.GetComponent<MatchMakingErrorPopupMenu>();
			errorController.ErrorMessage = "Room destroyed by master.";

			Destroy(gameObject);
		}
	}
	
	private void JoinedRoom()
	{
		_roomIsJoined = true;
	}

	/// <summary>
	/// A failed join closes the screen, and OnDestroy then runs its cleanup.
	/// </summary>
	private void JoinGameFailed()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// A failed room creation also closes the screen, with the same OnDestroy cleanup.
	/// </summary>
	private void CreateRoomFailed()
	{
		Destroy(gameObject);
	}
}

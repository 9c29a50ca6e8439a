using System;
using System.Collections;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The game's matchmaking over Photon, kept across scenes: connects to Photon, makes and joins the
/// two-player rooms of custom games and of ranked quick matches (by skill), starts the versus match
/// on both sides, and puts Photon into offline mode, with a room of its own, for single-player
/// play. Tells the menus what happened through its events.
/// </summary>
public class MatchMaking : MonoBehaviour
{
	private const int PlayersPerRoom = 2;

	private static MatchMaking _instance;

	[SerializeField]
	private string _gameVersion = "1.0";

	/// <summary>
	/// Ranks within one band of this width are matched together.
	/// </summary>
	[SerializeField]
	private int _skillBandWidth = 200;

	[SerializeField]
	private string _rpcManagerPrefab = "RPCManager";

	private Action _pendingRoomOperation;
	private Action _skillRoomToCreate;
	private bool _goingOffline;
	private bool _roomIsComplete;
	private GameObject _rpcManager;

	public static MatchMaking Instance
	{
		get { return _instance; }
	}

	public MatchMakingState State { get; private set; }

	#region Events
	public event Action MatchmakingCreateRoomFailed;
	public event Action MatchmakingJoinRoomFailed;
	public event Action MatchmakingJoinedRoom;
	public event Action<PhotonPlayer> MatchmakingPlayerDisconnected;
	public event Action MatchmakingDisconnectFromPhoton;
	public event Action MatchmakingUpdatedFriends;

	/// <summary>
	/// Both players are in the room.
	/// </summary>
	public event Action OnRoomComplete;
	#endregion

	#region Unity messages
	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		State = MatchMakingState.NotConnected;
	}

	private void Start()
	{
		Connect();
	}

	/// <summary>
	/// A scene loaded with both players in the room is their match (the master loaded it for both):
	/// the opponent is sent this player's stats again, as the match waits for them.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		if (_roomIsComplete && !PhotonNetwork.offlineMode)
		{
			State = MatchMakingState.InMatch;
			StartCoroutine(SendPlayerStatsRoutine());
		}
	}
	#endregion

	#region Custom rooms
	/// <summary>
	/// Makes a room named roomName that others find in the room list, with its map, password ("" for
	/// none) and the gamer tag of an invited friend (null for none). This player is player 1.
	/// </summary>
	public void CreateCustomRoom(string roomName, string password, MatchMakingMap map, string invitee)
	{
		State = MatchMakingState.CreatingCustomRoom;

		Hashtable properties = new Hashtable();
		properties["map"] = (int)map;
		properties["password"] = password ?? string.Empty;
		properties["creatorName"] = roomName;
		if (invitee != null)
		{
			properties["invitee"] = invitee;
		}
		string[] listedProperties = { "map", "password", "creatorName", "invitee" };

		RunRoomOperation(() => PhotonNetwork.CreateRoom(roomName, true, true, PlayersPerRoom, properties, listedProperties));
	}

	/// <summary>
	/// Joins the room of that name as player 2.
	/// </summary>
	public void JoinCustomRoom(string roomName)
	{
		State = MatchMakingState.JoiningCustomRoom;
		RunRoomOperation(() => PhotonNetwork.JoinRoom(roomName));
	}

	/// <summary>
	/// The room's master starts the match: both sides load the scene of the room's map.
	/// </summary>
	public void StartCustomMatch()
	{
		if (PhotonNetwork.room == null || !PhotonNetwork.isMasterClient)
		{
			return;
		}
		State = MatchMakingState.InMatch;

		string sceneName = MatchSceneName(PhotonNetwork.room.customProperties["map"]);
		RPCManager.Instance.LoadLevel(sceneName);
		LoadingManager.Instance.LoadLevelNetworked(sceneName);
	}

	/// <summary>
	/// Leaves the room this player is in, versus or single-player.
	/// </summary>
	public void LeaveRoom()
	{
		_pendingRoomOperation = null;
		_roomIsComplete = false;
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.LeaveRoom();
		}
		if (!PhotonNetwork.offlineMode)
		{
			State = PhotonNetwork.connected ? MatchMakingState.AtMatchMakingScreen : MatchMakingState.NotConnected;
		}
	}
	#endregion

	#region Skill matching
	/// <summary>
	/// Looks for a player of about this rank: joins a room of this rank's band, or makes one (on
	/// this map) and waits for such a player. The match starts as soon as both are in.
	/// </summary>
	public void StartSkillMatching(int rank, MatchMakingMap map)
	{
		State = MatchMakingState.SkillMatching;

		int skill = rank / _skillBandWidth;
		Hashtable expected = new Hashtable();
		expected["skill"] = skill;

		RunRoomOperation(() => PhotonNetwork.JoinRandomRoom(expected, PlayersPerRoom));
		_skillRoomToCreate = () =>
		{
			Hashtable properties = new Hashtable();
			properties["skill"] = skill;
			properties["map"] = (int)map;
			PhotonNetwork.CreateRoom(null, true, true, PlayersPerRoom, properties, new string[] { "skill", "map" });
		};
	}

	public void StopSkillMatching()
	{
		_skillRoomToCreate = null;
		LeaveRoom();
	}
	#endregion

	#region Single player
	/// <summary>
	/// Campaign and AI matches play in Photon's offline mode, in a room of this player alone. In
	/// a match against the computer, the computer is player 1 and this player is player 2.
	/// </summary>
	public void SinglePlayerStarted()
	{
		_pendingRoomOperation = null;
		_skillRoomToCreate = null;
		State = MatchMakingState.SinglePlayer;
		FortressGameManager.Instance.MyNumber = FortressGameManager.Instance.IsMultiplayerAIMatch ? 2 : 1;

		if (PhotonNetwork.offlineMode)
		{
			if (PhotonNetwork.room == null)
			{
				PhotonNetwork.CreateRoom(null);
			}
			return;
		}

		if (PhotonNetwork.connected || PhotonNetwork.connectionState == ConnectionState.Connecting)
		{
			// Offline mode can only start once the client has left the server.
			_goingOffline = true;
			PhotonNetwork.Disconnect();
			return;
		}
		GoOffline();
	}

	/// <summary>
	/// Back from single-player play: Photon leaves offline mode and connects again.
	/// </summary>
	public void SinglePlayerEnded()
	{
		_goingOffline = false;
		if (PhotonNetwork.offlineMode)
		{
			PhotonNetwork.offlineMode = false;
		}
		if (State == MatchMakingState.SinglePlayer)
		{
			State = MatchMakingState.NotConnected;
		}
		Connect();
	}

	private void GoOffline()
	{
		_goingOffline = false;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom(null);
	}
	#endregion

	#region Photon messages
	private void OnJoinedLobby()
	{
		ArrivedOnServer();
	}

	private void OnConnectedToMaster()
	{
		if (!PhotonNetwork.offlineMode)
		{
			ArrivedOnServer();
		}
	}

	private void OnPhotonCreateRoomFailed()
	{
		State = MatchMakingState.AtMatchMakingScreen;
		if (MatchmakingCreateRoomFailed != null)
		{
			MatchmakingCreateRoomFailed();
		}
	}

	private void OnPhotonJoinRoomFailed()
	{
		State = MatchMakingState.AtMatchMakingScreen;
		if (MatchmakingJoinRoomFailed != null)
		{
			MatchmakingJoinRoomFailed();
		}
	}

	/// <summary>
	/// No room of this player's skill was free: it makes one and waits in it.
	/// </summary>
	private void OnPhotonRandomJoinFailed()
	{
		if (State == MatchMakingState.SkillMatching && _skillRoomToCreate != null)
		{
			_skillRoomToCreate();
		}
	}

	private void OnCreatedRoom()
	{
		if (PhotonNetwork.offlineMode || !IsLookingForRoom())
		{
			return;
		}

		// The room's master owns the RPC manager both players talk through.
		_rpcManager = PhotonNetwork.Instantiate(_rpcManagerPrefab, Vector3.zero, Quaternion.identity, 0);
		if (_rpcManager != null)
		{
			DontDestroyOnLoad(_rpcManager);
		}
	}

	private void OnJoinedRoom()
	{
		if (PhotonNetwork.offlineMode)
		{
			return;
		}
		if (!IsLookingForRoom())
		{
			// The search for this room was called off meanwhile.
			PhotonNetwork.LeaveRoom();
			return;
		}

		_skillRoomToCreate = null;
		_roomIsComplete = false;
		FortressGameManager.Instance.MyNumber = PhotonNetwork.isMasterClient ? 1 : 2;

		if (State == MatchMakingState.CreatingCustomRoom)
		{
			State = MatchMakingState.WaitForCustomOpponent;
		}
		else if (State == MatchMakingState.JoiningCustomRoom)
		{
			State = MatchMakingState.JoinedCustomRoom;
		}
		else if (State == MatchMakingState.SkillMatching)
		{
			State = MatchMakingState.WaitForSkillOpponent;
		}

		if (MatchmakingJoinedRoom != null)
		{
			MatchmakingJoinedRoom();
		}
		CheckRoomComplete();
	}

	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		CheckRoomComplete();
	}

	private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		_roomIsComplete = false;
		if (State == MatchMakingState.JoinedCustomRoom && PhotonNetwork.isMasterClient)
		{
			State = MatchMakingState.WaitForCustomOpponent;
		}
		if (MatchmakingPlayerDisconnected != null)
		{
			MatchmakingPlayerDisconnected(otherPlayer);
		}
	}

	private void OnLeftRoom()
	{
		_roomIsComplete = false;
		if (_rpcManager != null)
		{
			Destroy(_rpcManager);
			_rpcManager = null;
		}
	}

	private void OnDisconnectedFromPhoton()
	{
		if (_goingOffline)
		{
			GoOffline();
			return;
		}
		if (State == MatchMakingState.SinglePlayer)
		{
			return;
		}

		State = MatchMakingState.NotConnected;
		if (MatchmakingDisconnectFromPhoton != null)
		{
			MatchmakingDisconnectFromPhoton();
		}
	}

	private void OnUpdatedFriendList()
	{
		if (MatchmakingUpdatedFriends != null)
		{
			MatchmakingUpdatedFriends();
		}
	}
	#endregion

	private bool IsLookingForRoom()
	{
		return State == MatchMakingState.CreatingCustomRoom || State == MatchMakingState.JoiningCustomRoom || State == MatchMakingState.SkillMatching;
	}

	private void Connect()
	{
		if (PhotonNetwork.connected || PhotonNetwork.connectionState == ConnectionState.Connecting)
		{
			return;
		}
		State = MatchMakingState.Connecting;
		PhotonNetwork.playerName = PlayerName();
		PhotonNetwork.ConnectUsingSettings(_gameVersion);
	}

	/// <summary>
	/// On the server, out of any room: the menus can matchmake, and a room operation asked for
	/// meanwhile runs now.
	/// </summary>
	private void ArrivedOnServer()
	{
		if (State == MatchMakingState.Connecting || State == MatchMakingState.NotConnected)
		{
			State = MatchMakingState.AtMatchMakingScreen;
		}

		Action operation = _pendingRoomOperation;
		_pendingRoomOperation = null;
		if (operation != null)
		{
			operation();
		}
	}

	/// <summary>
	/// Runs a create or join now when the client is on the server and out of a room, otherwise once
	/// it gets there (e.g. right after leaving a room).
	/// </summary>
	private void RunRoomOperation(Action operation)
	{
		PhotonNetwork.playerName = PlayerName();

		PeerState peerState = PhotonNetwork.connectionStateDetailed;
		if (!PhotonNetwork.offlineMode && (peerState == PeerState.JoinedLobby || peerState == PeerState.ConnectedToMaster))
		{
			_pendingRoomOperation = null;
			operation();
		}
		else
		{
			_pendingRoomOperation = operation;
			if (PhotonNetwork.offlineMode)
			{
				SinglePlayerEnded();
			}
		}
	}

	/// <summary>
	/// With both players in the room, each sends the other its stats; a quick match starts at once.
	/// </summary>
	private void CheckRoomComplete()
	{
		if (_roomIsComplete || PhotonNetwork.room == null || PhotonNetwork.room.playerCount < PlayersPerRoom)
		{
			return;
		}
		_roomIsComplete = true;

		if (OnRoomComplete != null)
		{
			OnRoomComplete();
		}
		StartCoroutine(SendPlayerStatsRoutine());

		if (State == MatchMakingState.WaitForSkillOpponent)
		{
			if (MultiplayerWaitController.Instance != null)
			{
				MultiplayerWaitController.Instance.HideXButton();
			}
			StartCoroutine(StartSkillMatchRoutine());
		}
	}

	private IEnumerator StartSkillMatchRoutine()
	{
		// The master's RPC manager reaches the other player first.
		while (RPCManager.Instance == null)
		{
			yield return null;
		}
		if (PhotonNetwork.isMasterClient)
		{
			StartCustomMatch();
		}
		else
		{
			State = MatchMakingState.InMatch;
		}
	}

	private IEnumerator SendPlayerStatsRoutine()
	{
		while (RPCManager.Instance == null)
		{
			yield return null;
		}

		DataManager data = DataManager.Instance;
		RPCManager.Instance.SendPlayerStats(data.UserSelectedName, data.PlayerRank, 0, (int)FortressGameManager.Instance.SelectedHero,
			data.CurrentAvatar.Length > 0 ? data.CurrentAvatar : "DefaultAvatar", data.Wins, data.Losses);
	}

	private string PlayerName()
	{
		return DataManager.Instance != null ? DataManager.Instance.UserSelectedName : string.Empty;
	}

	private static string MatchSceneName(object map)
	{
		switch (map is int ? (MatchMakingMap)(int)map : MatchMakingMap.Field)
		{
			case MatchMakingMap.Canyon:
				return SceneNames.MultiplayerCanyon.ToString();
			case MatchMakingMap.Jungle:
				return SceneNames.MultiplayerJungle.ToString();
			default:
				return SceneNames.MultiplayerField.ToString();
		}
	}
}

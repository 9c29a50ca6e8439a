// Stand-in for Photon PUN's PhotonNetwork: the client's static front to a game server, here with an in-process server and no network.
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Photon's static client API. One local client talks to an in-process server front (NetworkingPeer):
/// connecting, offline mode, rooms (created, joined by name or at random, listed, left), instantiation,
/// RPCs and friends. Replies to online calls arrive as Photon messages, sent by name to every
/// MonoBehaviour in the scene, on the next frame while the message queue runs; offline calls reply at once.
/// </summary>
public static class PhotonNetwork
{
    /// <summary>The client peer behind this API.</summary>
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    /// <summary>Times per second the client sends updates; the game waits 1/sendRate between some RPCs.</summary>
    public static int sendRate = 20;

    /// <summary>If true, the client joins the lobby after connecting (OnJoinedLobby), otherwise it stays on the master server (OnConnectedToMaster).</summary>
    public static bool autoJoinLobby = true;

    /// <summary>While false, replies and messages from the server wait (used while a level loads).</summary>
    public static bool isMessageQueueRunning = true;

    /// <summary>
    /// Offline mode: a single-player session that acts as connected, with rooms of this client only.
    /// Switching it on sends OnConnectedToMaster.
    /// </summary>
    public static bool offlineMode
    {
        get { return networkingPeer.offline; }
        set
        {
            if (value == networkingPeer.offline)
                return;
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            networkingPeer.SetOffline(value);
        }
    }

    /// <summary>True when connected to the server, or in offline mode.</summary>
    public static bool connected
    {
        get
        {
            if (offlineMode)
                return true;
            PeerState state = networkingPeer.State;
            return state != PeerState.Uninitialized && state != PeerState.PeerCreated && state != PeerState.Connecting
                && state != PeerState.Disconnecting && state != PeerState.Disconnected;
        }
    }

    public static ConnectionState connectionState
    {
        get
        {
            if (offlineMode)
                return ConnectionState.Connected;
            switch (networkingPeer.State)
            {
                case PeerState.Uninitialized:
                case PeerState.PeerCreated:
                case PeerState.Disconnected:
                    return ConnectionState.Disconnected;
                case PeerState.Connecting:
                    return ConnectionState.Connecting;
                case PeerState.Disconnecting:
                    return ConnectionState.Disconnecting;
                default:
                    return ConnectionState.Connected;
            }
        }
    }

    public static PeerState connectionStateDetailed
    {
        get { return offlineMode ? (room != null ? PeerState.Joined : PeerState.ConnectedToMaster) : networkingPeer.State; }
    }

    /// <summary>Server time in seconds: the engine's clock (scaled game time in offline mode).</summary>
    public static double time
    {
        get { return offlineMode ? Time.time : Time.realtimeSinceStartup; }
    }

    /// <summary>The local player.</summary>
    public static PhotonPlayer player
    {
        get { return networkingPeer.localPlayer; }
    }

    /// <summary>The local player's name, seen by the others in a room.</summary>
    public static string playerName
    {
        get { return networkingPeer.localPlayer.name; }
        set { networkingPeer.localPlayer.name = value; }
    }

    /// <summary>The room this client is in, or null.</summary>
    public static Room room
    {
        get { return networkingPeer.currentRoom; }
    }

    /// <summary>The players of the room other than the local one.</summary>
    public static PhotonPlayer[] otherPlayers
    {
        get
        {
            List<PhotonPlayer> others = new List<PhotonPlayer>();
            if (room != null)
            {
                foreach (PhotonPlayer roomPlayer in room.players)
                {
                    if (!roomPlayer.isLocal)
                        others.Add(roomPlayer);
                }
            }
            return others.ToArray();
        }
    }

    /// <summary>True in offline mode, or when the local player has the lowest actor number of the room.</summary>
    public static bool isMasterClient
    {
        get { return offlineMode || (room != null && room.MasterClient == player); }
    }

    /// <summary>The friends' states found by the last FindFriends, or null before one answered.</summary>
    public static List<FriendInfo> Friends { get; internal set; }

    /// <summary>Connects to the server (in process); replies with OnConnectedToPhoton, then OnJoinedLobby or OnConnectedToMaster.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return networkingPeer.Connect(gameVersion);
    }

    /// <summary>Leaves the room and the server (OnLeftRoom, OnDisconnectedFromPhoton); in offline mode, ends offline mode.</summary>
    public static void Disconnect()
    {
        networkingPeer.Disconnect();
    }

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, true, true, 0, null, null);
    }

    /// <summary>
    /// Creates a room and joins it (OnCreatedRoom, OnJoinedRoom), or replies OnPhotonCreateRoomFailed if the
    /// name is taken. The room list shows only the properties named in propsToListInLobby.
    /// </summary>
    public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
    {
        return networkingPeer.CreateRoom(roomName, isVisible, isOpen, maxPlayers, customRoomProperties, propsToListInLobby);
    }

    /// <summary>Joins the room of that name (OnJoinedRoom), or replies OnPhotonJoinRoomFailed if it is missing, closed or full.</summary>
    public static bool JoinRoom(string roomName)
    {
        return networkingPeer.JoinRoom(roomName);
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    /// <summary>
    /// Joins an open, visible, not full room whose lobby-listed properties hold the expected values (and of
    /// that many players, unless 0), or replies OnPhotonRandomJoinFailed.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return networkingPeer.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);
    }

    /// <summary>Leaves the room (OnLeftRoom, then back in the lobby); a room nobody is left in is gone.</summary>
    public static bool LeaveRoom()
    {
        return networkingPeer.LeaveRoom();
    }

    /// <summary>The visible rooms of the server, as the lobby lists them (none offline or when not connected).</summary>
    public static RoomInfo[] GetRoomList()
    {
        return networkingPeer.GetRoomList();
    }

    /// <summary>Asks which of these players are online; replies with OnUpdatedFriendList and fills Friends. False if it can't ask now.</summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        return networkingPeer.FindFriends(friendsToFind);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    /// <summary>
    /// Instantiates the prefab of that name from Resources; its PhotonViews get new ids, the local player as
    /// owner and the data as instantiationData.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!connected)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        return networkingPeer.Instantiate(prefabName, position, rotation, data);
    }

    /// <summary>
    /// Destroys a GameObject made by PhotonNetwork.Instantiate, if this client owns it or is the master
    /// client (any PhotonView GameObject outside a room).
    /// </summary>
    public static void Destroy(GameObject targetGo)
    {
        networkingPeer.RemoveInstantiatedGO(targetGo, room == null);
    }
}

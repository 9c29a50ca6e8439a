// Stand-in for Photon PUN's NetworkingPeer: the client peer behind PhotonNetwork, here joined to an in-process server front (its rooms) instead of a network.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// The client's state (connection, local player, current room, instantiated objects, views) and the
/// in-process server's rooms. Online replies are queued and dispatched by Photon.PhotonHandler each frame.
/// </summary>
public class NetworkingPeer
{
    /// <summary>GameObjects made by PhotonNetwork.Instantiate, by instantiation id.</summary>
    public Dictionary<int, GameObject> instantiatedObjects = new Dictionary<int, GameObject>();

    internal PeerState State = PeerState.PeerCreated;
    internal bool offline;
    internal PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
    internal Room currentRoom;

    private readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
    private readonly Dictionary<int, PhotonView> _photonViews = new Dictionary<int, PhotonView>();
    private readonly List<Action> _incoming = new List<Action>();
    private readonly Dictionary<PhotonPlayer, int> _remoteViewSubIds = new Dictionary<PhotonPlayer, int>();
    private int _lastViewSubId;
    private bool _isFetchingFriends;
    private Photon.PhotonHandler _handler;

    #region Connection
    /// <summary>
    /// Unlike PUN, which reaches the Photon servers over the network, no connection is made here:
    /// the client counts as connected to the master when the queued reply runs on a later frame,
    /// and the only room server is this object's _rooms table.
    /// </summary>
    internal bool Connect(string gameVersion)
    {
        if (offline || State != PeerState.PeerCreated && State != PeerState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + State);
            return false;
        }
        State = PeerState.Connecting;
        Queue(delegate
        {
            if (State != PeerState.Connecting)
                return;
            State = PeerState.ConnectedToMaster;
            SendMonoMessage("OnConnectedToPhoton");
            ArriveOnMaster();
        });
        return true;
    }

    /// <summary>On the master server: joins the lobby (and gets the room list) if autoJoinLobby.</summary>
    private void ArriveOnMaster()
    {
        BackOnMaster();
        if (State == PeerState.JoinedLobby)
        {
            SendMonoMessage("OnJoinedLobby");
            SendMonoMessage("OnReceivedRoomListUpdate");
        }
        else
        {
            SendMonoMessage("OnConnectedToMaster");
        }
    }

    /// <summary>Back on the master server (in the lobby if autoJoinLobby), without messages: where a failed join leaves the client.</summary>
    private void BackOnMaster()
    {
        State = PhotonNetwork.autoJoinLobby ? PeerState.JoinedLobby : PeerState.ConnectedToMaster;
    }

    internal void Disconnect()
    {
        if (offline)
        {
            SetOffline(false);
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (State == PeerState.PeerCreated || State == PeerState.Disconnected || State == PeerState.Disconnecting)
            return;
        State = PeerState.Disconnecting;
        Queue(delegate
        {
            if (State == PeerState.Disconnecting)
                FinishDisconnect();
        });
    }

    private void FinishDisconnect()
    {
        LeaveCurrentRoom();
        State = PeerState.Disconnected;
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    internal void SetOffline(bool value)
    {
        if (!value)
        {
            offline = false;
            currentRoom = null;
            localPlayer.ID = -1;
            return;
        }
        if (State != PeerState.PeerCreated && State != PeerState.Disconnected)
            FinishDisconnect();
        offline = true;
        SendMonoMessage("OnConnectedToMaster");
    }
    #endregion

    #region Rooms
    private bool OnMaster(string operation)
    {
        if (State == PeerState.JoinedLobby || State == PeerState.ConnectedToMaster)
            return true;
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    /// <summary>Offline mode's room: one at a time, of this client only, replied to at once.</summary>
    private bool EnterOfflineRoom(string roomName, bool created)
    {
        if (currentRoom != null)
        {
            Debug.LogError("In offline mode you still have to leave a room to enter another.");
            return false;
        }
        currentRoom = new Room(roomName ?? "offline room", true, true, 1, null, null);
        localPlayer.ID = 1;
        currentRoom.players.Add(localPlayer);
        if (created)
            SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
        return true;
    }

    internal bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
    {
        if (offline)
            return EnterOfflineRoom(roomName, true);
        if (!OnMaster("CreateRoom"))
            return false;
        State = PeerState.Joining;
        Queue(delegate
        {
            if (State != PeerState.Joining)
                return;
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            if (_rooms.ContainsKey(name))
            {
                BackOnMaster();
                SendMonoMessage("OnPhotonCreateRoomFailed");
                return;
            }
            Room created = new Room(name, isVisible, isOpen, maxPlayers, customRoomProperties, propsToListInLobby);
            _rooms.Add(name, created);
            EnterRoom(created);
            SendMonoMessage("OnCreatedRoom");
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    internal bool JoinRoom(string roomName)
    {
        if (offline)
            return EnterOfflineRoom(roomName, false);
        if (!OnMaster("JoinRoom"))
            return false;
        State = PeerState.Joining;
        Queue(delegate
        {
            if (State != PeerState.Joining)
                return;
            Room found;
            if (!_rooms.TryGetValue(roomName ?? string.Empty, out found) || !CanJoin(found))
            {
                BackOnMaster();
                SendMonoMessage("OnPhotonJoinRoomFailed");
                return;
            }
            EnterRoom(found);
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    internal bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (offline)
            return EnterOfflineRoom(null, false);
        if (!OnMaster("JoinRandomRoom"))
            return false;
        State = PeerState.Joining;
        Queue(delegate
        {
            if (State != PeerState.Joining)
                return;
            foreach (Room candidate in _rooms.Values)
            {
                if (!candidate.visible || !CanJoin(candidate))
                    continue;
                if (expectedMaxPlayers != 0 && candidate.maxPlayers != expectedMaxPlayers)
                    continue;
                if (!MatchesListedProperties(candidate, expectedCustomRoomProperties))
                    continue;
                EnterRoom(candidate);
                SendMonoMessage("OnJoinedRoom");
                return;
            }
            BackOnMaster();
            SendMonoMessage("OnPhotonRandomJoinFailed");
        });
        return true;
    }

    private static bool CanJoin(Room candidate)
    {
        return candidate.open && (candidate.maxPlayers == 0 || candidate.players.Count < candidate.maxPlayers);
    }

    private static bool MatchesListedProperties(Room candidate, Hashtable expected)
    {
        if (expected == null)
            return true;
        Hashtable listed = candidate.ToListEntry().customProperties;
        foreach (KeyValuePair<object, object> pair in expected)
        {
            if (!listed.ContainsKey(pair.Key) || !Equals(listed[pair.Key], pair.Value))
                return false;
        }
        return true;
    }

    /// <summary>Joins the room; what its other clients left in the room's cache reaches this client after the join's reply.</summary>
    private void EnterRoom(Room target)
    {
        localPlayer.ID = ++target.lastActorNumber;
        target.players.Add(localPlayer);
        currentRoom = target;
        State = PeerState.Joined;
        foreach (Action cachedEvent in target.eventCache)
            Queue(cachedEvent);
    }

    internal bool LeaveRoom()
    {
        if (offline)
        {
            if (currentRoom == null)
                return false;
            currentRoom = null;
            localPlayer.ID = -1;
            SendMonoMessage("OnLeftRoom");
            return true;
        }
        if (State != PeerState.Joined)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() is not possible: the client is not in a room.");
            return false;
        }
        State = PeerState.Leaving;
        Queue(delegate
        {
            if (State != PeerState.Leaving)
                return;
            LeaveCurrentRoom();
            ArriveOnMaster();
        });
        return true;
    }

    /// <summary>Takes the local player out of its room (a room left empty is removed) and sends OnLeftRoom.</summary>
    private void LeaveCurrentRoom()
    {
        if (currentRoom == null)
            return;
        currentRoom.players.Remove(localPlayer);
        if (currentRoom.players.Count == 0)
            _rooms.Remove(currentRoom.name);
        currentRoom = null;
        localPlayer.ID = -1;
        SendMonoMessage("OnLeftRoom");
    }

    internal RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        if (!offline && PhotonNetwork.connected)
        {
            foreach (Room listedRoom in _rooms.Values)
            {
                if (listedRoom.visible)
                    list.Add(listedRoom.ToListEntry());
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Unlike PUN, which asks the Photon server, a friend counts as online here only if the name is
    /// the local player's or belongs to a player in one of this object's in-process rooms.
    /// </summary>
    internal bool FindFriends(string[] friendsToFind)
    {
        if (offline || _isFetchingFriends || (State != PeerState.JoinedLobby && State != PeerState.ConnectedToMaster))
            return false;
        _isFetchingFriends = true;
        Queue(delegate
        {
            _isFetchingFriends = false;
            if (!PhotonNetwork.connected)
                return;
            List<FriendInfo> friends = new List<FriendInfo>();
            foreach (string friendName in friendsToFind)
                friends.Add(new FriendInfo { Name = friendName, IsOnline = IsPlayerOnline(friendName) });
            PhotonNetwork.Friends = friends;
            SendMonoMessage("OnUpdatedFriendList");
        });
        return true;
    }

    /// <summary>Online players the server knows: the local one, and those in its rooms.</summary>
    private bool IsPlayerOnline(string playerName)
    {
        if (PhotonNetwork.connected && localPlayer.name == playerName)
            return true;
        foreach (Room serverRoom in _rooms.Values)
        {
            foreach (PhotonPlayer roomPlayer in serverRoom.players)
            {
                if (roomPlayer.name == playerName)
                    return true;
            }
        }
        return false;
    }
    #endregion

    #region Other clients (the server's side, played by tests)
    /// <summary>A room made by another client, who is its first player.</summary>
    internal PhotonPlayer CreateRemoteRoom(string roomName, string creatorName, Hashtable customRoomProperties, string[] propsToListInLobby, int maxPlayers)
    {
        Room created = new Room(roomName, true, true, maxPlayers, customRoomProperties, propsToListInLobby);
        _rooms.Add(roomName, created);
        return JoinRemotePlayer(roomName, creatorName);
    }

    /// <summary>A client in the lobby is sent the changed room list.</summary>
    private void RoomListChanged()
    {
        if (State == PeerState.JoinedLobby)
            Queue(delegate { SendMonoMessage("OnReceivedRoomListUpdate"); });
    }

    /// <summary>Another client joins the room; if this client is in it, OnPhotonPlayerConnected reaches it.</summary>
    internal PhotonPlayer JoinRemotePlayer(string roomName, string playerName)
    {
        Room target = _rooms[roomName];
        PhotonPlayer joined = new PhotonPlayer(false, ++target.lastActorNumber, playerName);
        target.players.Add(joined);
        if (currentRoom == target)
            Queue(delegate { SendMonoMessage("OnPhotonPlayerConnected", joined); });
        RoomListChanged();
        return joined;
    }

    /// <summary>Another client leaves its room; if this client is in it, OnPhotonPlayerDisconnected reaches it.</summary>
    internal void LeaveRemotePlayer(PhotonPlayer player)
    {
        foreach (Room serverRoom in new List<Room>(_rooms.Values))
        {
            if (!serverRoom.players.Remove(player))
                continue;
            if (serverRoom.players.Count == 0)
                _rooms.Remove(serverRoom.name);
            if (currentRoom == serverRoom)
                Queue(delegate { SendMonoMessage("OnPhotonPlayerDisconnected", player); });
            RoomListChanged();
        }
    }

    /// <summary>
    /// Another client's PhotonNetwork.Instantiate: the room caches it for players who join later and
    /// it reaches this client if it is in the room, made from the same prefab with that player as
    /// owner. The views get the ids the sender gives them (its actor number times 1000 on); the first
    /// is returned.
    /// </summary>
    internal int InstantiateRemote(PhotonPlayer player, string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        Room room = RoomOf(player);
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (room == null || prefab == null)
        {
            Debug.LogError("PhotonNetwork error: the other client could not Instantiate [" + prefabName + "]: it is in no room or the prefab is missing.");
            return 0;
        }
        int viewCount = prefab.GetComponentsInChildren<PhotonView>().Length;
        int lastSubId;
        _remoteViewSubIds.TryGetValue(player, out lastSubId);
        int firstViewId = player.ID * 1000 + lastSubId + 1;
        _remoteViewSubIds[player] = lastSubId + viewCount;
        Action instantiation = delegate
        {
            if (currentRoom != room)
                return;
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
            PhotonView[] views = instance.GetComponentsInChildren<PhotonView>();
            for (int i = 0; i < views.Length; i++)
            {
                views[i].ownerId = player.ID;
                views[i].viewID = firstViewId + i;
                views[i].instantiationId = firstViewId;
                views[i].instantiationData = data;
            }
            instantiatedObjects[firstViewId] = instance;
        };
        room.eventCache.Add(instantiation);
        if (currentRoom == room)
            Queue(instantiation);
        return firstViewId;
    }

    /// <summary>
    /// Another client's PhotonView.RPC on the view of that id: it reaches this client when the target
    /// includes it (every target but MasterClient, which only the master gets); a buffered one is also
    /// cached in the room for players who join later. An RPC for a view this client lacks is dropped.
    /// </summary>
    internal void RPCFromRemote(PhotonPlayer sender, int viewID, string methodName, PhotonTargets target, object[] parameters)
    {
        Room room = RoomOf(sender);
        if (room == null)
        {
            Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped.");
            return;
        }
        Action call = delegate
        {
            if (currentRoom != room || (target == PhotonTargets.MasterClient && room.MasterClient != localPlayer))
                return;
            PhotonView view = GetPhotonView(viewID);
            if (view == null)
            {
                Debug.LogWarning("Received RPC \"" + methodName + "\" for viewID " + viewID + " but this PhotonView does not exist!");
                return;
            }
            ExecuteRPC(view, methodName, parameters ?? new object[0]);
        };
        if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered)
            room.eventCache.Add(call);
        if (currentRoom == room)
            Queue(call);
    }

    private Room RoomOf(PhotonPlayer player)
    {
        foreach (Room serverRoom in _rooms.Values)
        {
            if (serverRoom.players.Contains(player))
                return serverRoom;
        }
        return null;
    }

    /// <summary>A new client and an empty server: no rooms, no pending replies, no views or instantiated objects.</summary>
    internal void Reset()
    {
        _rooms.Clear();
        _incoming.Clear();
        _photonViews.Clear();
        _remoteViewSubIds.Clear();
        instantiatedObjects.Clear();
        _isFetchingFriends = false;
        _lastViewSubId = 0;
        State = PeerState.PeerCreated;
        offline = false;
        currentRoom = null;
        localPlayer = new PhotonPlayer(true, -1, string.Empty);
        PhotonNetwork.Friends = null;
        PhotonNetwork.isMessageQueueRunning = true;
    }
    #endregion

    #region Instantiation and views
    /// <summary>
    /// Unlike PUN, no instantiation event is sent to other clients or cached in the room, so a
    /// player who joins later does not get this object; view ids come from a counter that only
    /// counts up.
    /// </summary>
    internal GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder.");
            return null;
        }
        if (prefab.GetComponentsInChildren<PhotonView>().Length == 0)
        {
            Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName);
            return null;
        }

        GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
        PhotonView[] views = instance.GetComponentsInChildren<PhotonView>();
        int owner = localPlayer.ID;
        int instantiationId = 0;
        foreach (PhotonView view in views)
        {
            view.ownerId = owner;
            view.viewID = Math.Max(owner, 1) * 1000 + ++_lastViewSubId;
            if (instantiationId == 0)
                instantiationId = view.viewID;
            view.instantiationId = instantiationId;
            view.instantiationData = data;
        }
        instantiatedObjects[instantiationId] = instance;
        return instance;
    }

    /// <summary>
    /// Only the local object is destroyed: unlike PUN, no destroy event reaches other clients, and
    /// the room's cached instantiation and buffered RPCs stay in eventCache, so a player who joins
    /// later still gets them.
    /// </summary>
    internal void RemoveInstantiatedGO(GameObject go, bool localOnly)
    {
        if (go == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it's null.");
            return;
        }
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>();
        if (views.Length == 0)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + go);
            return;
        }
        PhotonView viewZero = views[0];
        if (!localOnly && !viewZero.isMine && !PhotonNetwork.isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + viewZero);
            return;
        }
        instantiatedObjects.Remove(viewZero.instantiationId);
        foreach (PhotonView view in views)
            UnregisterPhotonView(view);
        UnityEngine.Object.Destroy(go);
    }

    internal void RegisterPhotonView(PhotonView view)
    {
        if (view.viewID != 0)
            _photonViews[view.viewID] = view;
    }

    internal void UnregisterPhotonView(PhotonView view)
    {
        PhotonView registered;
        if (_photonViews.TryGetValue(view.viewID, out registered) && ReferenceEquals(registered, view))
            _photonViews.Remove(view.viewID);
    }

    internal PhotonView GetPhotonView(int viewID)
    {
        PhotonView view;
        _photonViews.TryGetValue(viewID, out view);
        return view;
    }
    #endregion

    #region RPCs and messages
    /// <summary>
    /// Runs the RPC on this client when the target includes it. Other clients are not in this process, so
    /// what is meant only for them goes nowhere.
    /// </summary>
    internal void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (!PhotonNetwork.connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return;
        }
        if (currentRoom == null)
        {
            Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped.");
            return;
        }
        bool toThisClient = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
            || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (toThisClient)
            ExecuteRPC(view, methodName, parameters ?? new object[0]);
    }

    /// <summary>Calls every [RPC] method of that name, taking these arguments, on the view's components.</summary>
    private static void ExecuteRPC(PhotonView view, string methodName, object[] parameters)
    {
        int called = 0;
        foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
        {
            for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !method.IsDefined(typeof(RPC), true) || !ParametersFit(method, parameters))
                        continue;
                    method.Invoke(behaviour, parameters);
                    called++;
                }
            }
        }
        if (called == 0)
        {
            List<string> argTypes = new List<string>();
            foreach (object parameter in parameters)
                argTypes.Add(parameter == null ? "null" : parameter.GetType().Name);
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC](C#) or @RPC(JS) property! Args: " + string.Join(", ", argTypes.ToArray()));
        }
    }

    private static bool ParametersFit(MethodInfo method, object[] parameters)
    {
        ParameterInfo[] declared = method.GetParameters();
        if (declared.Length != parameters.Length)
            return false;
        for (int i = 0; i < declared.Length; i++)
        {
            if (parameters[i] == null ? declared[i].ParameterType.IsValueType : !declared[i].ParameterType.IsInstanceOfType(parameters[i]))
                return false;
        }
        return true;
    }

    /// <summary>Sends a Photon message by name to every GameObject holding a MonoBehaviour, as Photon does.</summary>
    internal static void SendMonoMessage(string methodName, params object[] parameters)
    {
        HashSet<GameObject> targets = new HashSet<GameObject>();
        foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            targets.Add(((MonoBehaviour)found).gameObject);
        foreach (GameObject target in targets)
        {
            if (parameters != null && parameters.Length == 1)
                target.SendMessage(methodName, parameters[0], SendMessageOptions.DontRequireReceiver);
            else
                target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Queues a server reply for the next frame (the PhotonHandler object is made when the scene lacks it).</summary>
    private void Queue(Action reply)
    {
        if (_handler == null || GameObject.Find(_handler.name) != _handler.gameObject)
            _handler = Photon.PhotonHandler.Create();
        _incoming.Add(reply);
    }

    /// <summary>Runs the queued replies, in order, unless PhotonNetwork.isMessageQueueRunning is off.</summary>
    internal void DispatchIncoming()
    {
        while (PhotonNetwork.isMessageQueueRunning && _incoming.Count > 0)
        {
            Action reply = _incoming[0];
            _incoming.RemoveAt(0);
            reply();
        }
    }
    #endregion
}

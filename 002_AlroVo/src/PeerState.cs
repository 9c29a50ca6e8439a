/// <summary>Representation of the clients connection (and game) situation from a "state" perspective.</summary>
public enum PeerState
{
    /// <summary>Not yet initialized.</summary>
    Uninitialized, 

    /// <summary>Peer created, but not yet connecting.</summary>
    PeerCreated, 

    /// <summary>Connecting to the Photon server.</summary>
    Connecting, 

    /// <summary>Connected to some server.</summary>
    Connected, 

    /// <summary>Queued on the server.</summary>
    Queued, 

    /// <summary>Authenticated on the server.</summary>
    Authenticated, 

    /// <summary>In the lobby.</summary>
    JoinedLobby, 

    /// <summary>Disconnecting from MasterServer.</summary>
    DisconnectingFromMasterserver, 

    /// <summary>Connecting to the game server.</summary>
    ConnectingToGameserver, 

    /// <summary>Connected to the game server.</summary>
    ConnectedToGameserver, 

    /// <summary>Joining a room.</summary>
    Joining, 

    /// <summary>In a room.</summary>
    Joined, 

    /// <summary>Leaving a room.</summary>
    Leaving, 

    /// <summary>Disconnecting from the game server.</summary>
    DisconnectingFromGameserver, 

    /// <summary>Connecting to the Master server.</summary>
    ConnectingToMasterserver, 

    /// <summary>Connected to the master server after leaving a game server.</summary>
    ConnectedComingFromGameserver, 

    /// <summary>Queued on the master server after leaving a game server.</summary>
    QueuedComingFromGameserver, 

    /// <summary>Disconnecting.</summary>
    Disconnecting, 

    /// <summary>Disconnected.</summary>
    Disconnected, 

    /// <summary>Connected to the master server.</summary>
    ConnectedToMaster
}

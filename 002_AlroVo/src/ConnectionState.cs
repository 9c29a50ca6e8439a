/// <summary>Represents the connection and communication state of a client.</summary>
public enum ConnectionState
{
    /// <summary>Peer is initialized but not connected.</summary>
    Disconnected,

    /// <summary>Peer is in the process of connecting.</summary>
    Connecting,

    /// <summary>Peer is connected.</summary>
    Connected,

    /// <summary>Peer is in the process of disconnecting.</summary>
    Disconnecting,

    /// <summary>Client is initializing.</summary>
    InitializingApplication
}

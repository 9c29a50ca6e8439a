/// <summary> Lists reasons for a client being disconnected from the Photon server. </summary>
public enum DisconnectCause
{
    /// <summary>An exception occurred while connecting.</summary>
    ExceptionOnConnect = 1023,

    /// <summary>A security exception occurred while connecting.</summary>
    SecurityExceptionOnConnect = 1022,

    /// <summary>The client was inactive too long. Can also occur due to network issues.</summary>
    TimeoutDisconnect = 1040,

    /// <summary>An exception occurred while receiving data.</summary>
    InternalReceiveException = 1039,

    /// <summary>Disconnect initiated by the server.</summary>
    DisconnectByServer = 1041,

    /// <summary>Disconnect initiated by server logic.</summary>
    DisconnectByServerLogic = 1043,

    /// <summary>The server does not accept any more players.</summary>
    DisconnectByServerUserLimit = 1042,

    /// <summary>An exception occurred.</summary>
    Exception = 1026,

    /// <summary>The region is not valid.</summary>
    InvalidRegion = 32756,

    /// <summary>Server reports that max. CCU is reached.</summary>
    MaxCcuReached = 32757
}

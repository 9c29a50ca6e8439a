/// <summary>
/// Enum of "target" options for RPCs. These define which remote clients get your RPC call.
/// </summary>
public enum PhotonTargets
{
    /// <summary>
    /// Sends the RPC to everyone else and executes it on this client.
    /// </summary>
    All, 

    /// <summary>
    /// Sends the RPC to everyone else.
    /// </summary>
    Others, 

    /// <summary>
    /// Sends the RPC to the Master Client only.
    /// </summary>
    MasterClient, 

    /// <summary>
    /// Like All, but buffered for players who join later.
    /// </summary>
    AllBuffered, 

    /// <summary>
    /// Like Others, but buffered for players who join later.
    /// </summary>
    OthersBuffered
}

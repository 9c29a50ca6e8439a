// Stand-in for Photon PUN's PhotonPlayer: a client in a room (the local one, or one a test adds).

/// <summary>
/// A player of Photon: its actor number in the room and its name.
/// </summary>
public class PhotonPlayer
{
    private string _name;

    /// <summary>Actor number in the current room (-1 outside a room).</summary>
    public int ID { get; internal set; }

    /// <summary>True for this client's own player.</summary>
    public bool isLocal { get; private set; }

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        _name = name;
    }

    /// <summary>The player's nickname; only the local player's can be set (PhotonNetwork.playerName).</summary>
    public string name
    {
        get { return _name; }
        set
        {
            if (!isLocal)
            {
                UnityEngine.Debug.LogError("Error: Cannot change the name of a remote player!");
                return;
            }
            _name = value;
        }
    }
}

// Stand-in for Photon PUN's RoomInfo: a room as the lobby's room list shows it.
using ExitGames.Client.Photon;

/// <summary>
/// A room of the room list: its name, state, player count and the custom properties listed in the lobby.
/// </summary>
public class RoomInfo
{
    protected string _name;
    protected bool _open = true;
    protected bool _visible = true;
    protected int _maxPlayers;
    protected int _playerCount;
    protected Hashtable _customProperties = new Hashtable();

    protected RoomInfo() { }

    internal RoomInfo(string roomName, bool open, bool visible, int maxPlayers, int playerCount, Hashtable customProperties)
    {
        _name = roomName;
        _open = open;
        _visible = visible;
        _maxPlayers = maxPlayers;
        _playerCount = playerCount;
        _customProperties = customProperties;
    }

    public string name { get { return _name; } }

    public virtual int playerCount { get { return _playerCount; } }

    /// <summary>Most players the room takes; 0 for no limit.</summary>
    public int maxPlayers { get { return _maxPlayers; } }

    /// <summary>A closed room can't be joined.</summary>
    public bool open { get { return _open; } }

    /// <summary>An invisible room is left out of the room list and of random joins.</summary>
    public bool visible { get { return _visible; } }

    /// <summary>The room's custom properties (in the room list: only those listed in the lobby).</summary>
    public Hashtable customProperties { get { return _customProperties; } }
}

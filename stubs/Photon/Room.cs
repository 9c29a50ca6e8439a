// Stand-in for Photon PUN's Room: the room this client is in, kept by the in-process server front.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// A room on the (in-process) server: its players and all its custom properties.
/// </summary>
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal string[] propsListedInLobby;
    internal int lastActorNumber;

    /// <summary>The room's event cache: instantiations and buffered RPCs, delivered to each player who joins.</summary>
    internal readonly List<System.Action> eventCache = new List<System.Action>();

    internal Room(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
    {
        _name = roomName;
        _visible = isVisible;
        _open = isOpen;
        _maxPlayers = maxPlayers;
        if (customRoomProperties != null)
            SetCustomProperties(customRoomProperties);
        propsListedInLobby = propsToListInLobby ?? new string[0];
    }

    public override int playerCount { get { return players.Count; } }

    /// <summary>Sets or replaces the given custom properties; a null value removes its key.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
        {
            if (pair.Value == null)
                _customProperties.Remove(pair.Key);
            else
                _customProperties[pair.Key] = pair.Value;
        }
    }

    /// <summary>The room as the lobby lists it: only the properties named in propsToListInLobby.</summary>
    internal RoomInfo ToListEntry()
    {
        Hashtable listed = new Hashtable();
        foreach (string key in propsListedInLobby)
        {
            if (_customProperties.ContainsKey(key))
                listed[key] = _customProperties[key];
        }
        return new RoomInfo(_name, _open, _visible, _maxPlayers, players.Count, listed);
    }

    /// <summary>The player with the lowest actor number.</summary>
    internal PhotonPlayer MasterClient
    {
        get
        {
            PhotonPlayer master = null;
            foreach (PhotonPlayer player in players)
            {
                if (master == null || player.ID < master.ID)
                    master = player;
            }
            return master;
        }
    }
}

// Stand-in only (not Photon API): the in-process server's side of Photon, for tests that play the other clients.
using ExitGames.Client.Photon;

namespace Photon.StandIn
{
    /// <summary>
    /// What other clients and the server do: make rooms, join and leave them. Their messages reach this
    /// client on a later frame, as replies do.
    /// </summary>
    public static class Server
    {
        /// <summary>A fresh client (disconnected, not offline) and an empty server.</summary>
        public static void Reset()
        {
            PhotonNetwork.networkingPeer.Reset();
        }

        /// <summary>Another client creates a room (visible and open) and is its first player.</summary>
        public static PhotonPlayer CreateRoom(string roomName, string creatorName, Hashtable customRoomProperties, string[] propsToListInLobby, int maxPlayers)
        {
            return PhotonNetwork.networkingPeer.CreateRemoteRoom(roomName, creatorName, customRoomProperties, propsToListInLobby, maxPlayers);
        }

        /// <summary>Another client joins a room (the local client's, or one made by CreateRoom).</summary>
        public static PhotonPlayer JoinRoom(string roomName, string playerName)
        {
            return PhotonNetwork.networkingPeer.JoinRemotePlayer(roomName, playerName);
        }

        /// <summary>Another client leaves its room (or drops out of it).</summary>
        public static void LeaveRoom(PhotonPlayer player)
        {
            PhotonNetwork.networkingPeer.LeaveRemotePlayer(player);
        }
    }
}

// Stand-in only (not Photon API): the in-process server's side of Photon, for tests that play the other clients.
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.StandIn
{
    /// <summary>
    /// What other clients and the server do: make rooms, join and leave them, instantiate through Photon
    /// and send RPCs. Their messages reach this client on a later frame, as replies do.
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

        /// <summary>
        /// Another client's PhotonNetwork.Instantiate in its room: this client gets the object (owned by
        /// that player) if it is in the room, or when it joins. Returns the first view's id.
        /// </summary>
        public static int Instantiate(PhotonPlayer player, string prefabName, Vector3 position, Quaternion rotation, object[] data)
        {
            return PhotonNetwork.networkingPeer.InstantiateRemote(player, prefabName, position, rotation, data);
        }

        /// <summary>
        /// Another client's PhotonView.RPC on the view of that id: it runs on this client when the
        /// target includes it; a buffered one also reaches players who join later.
        /// </summary>
        public static void RPC(PhotonPlayer sender, int viewID, string methodName, PhotonTargets target, params object[] parameters)
        {
            PhotonNetwork.networkingPeer.RPCFromRemote(sender, viewID, methodName, target, parameters);
        }
    }
}

// Stand-in for Photon PUN's PhotonHandler: the hidden MonoBehaviour that services the client each frame.
using UnityEngine;

namespace Photon
{
    /// <summary>
    /// Kept on a "PhotonMono" GameObject that survives level loads; each frame it hands the client the
    /// server's replies (NetworkingPeer.DispatchIncoming).
    /// </summary>
    public class PhotonHandler : UnityEngine.MonoBehaviour
    {
        internal static PhotonHandler Create()
        {
            GameObject photonMono = new GameObject("PhotonMono");
            DontDestroyOnLoad(photonMono);
            return photonMono.AddComponent<PhotonHandler>();
        }

        private void Update()
        {
            PhotonNetwork.networkingPeer.DispatchIncoming();
        }
    }
}

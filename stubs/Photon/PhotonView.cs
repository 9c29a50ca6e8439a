// Stand-in for Photon PUN's PhotonView: a networked object's id, owner, instantiation data and RPC entry point.
using UnityEngine;

/// <summary>
/// Identifies a GameObject on the network. PhotonNetwork.Instantiate gives it its id, owner and
/// instantiationData; a view placed in a scene is a scene view (owner 0) that the master client owns.
/// </summary>
public class PhotonView : MonoBehaviour
{
    [SerializeField]
    private int _viewID;

    /// <summary>Actor number of the player who owns this view (0 for a scene view).</summary>
    public int ownerId;

    /// <summary>View id of the first view of the instantiated GameObject (0 for a scene view).</summary>
    public int instantiationId;

    /// <summary>The data array that was passed to PhotonNetwork.Instantiate.</summary>
    public object[] instantiationData;

    public int viewID
    {
        get { return _viewID; }
        set
        {
            PhotonNetwork.networkingPeer.UnregisterPhotonView(this);
            _viewID = value;
            PhotonNetwork.networkingPeer.RegisterPhotonView(this);
        }
    }

    /// <summary>True if this client controls the view: it owns it, or it is a scene view and this client is the master client.</summary>
    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    private void Awake()
    {
        PhotonNetwork.networkingPeer.RegisterPhotonView(this);
    }

    private void OnDestroy()
    {
        PhotonNetwork.networkingPeer.UnregisterPhotonView(this);
    }

    /// <summary>
    /// Calls the [RPC] method of that name on this GameObject's components, with the parameters, on the
    /// clients the target names.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.networkingPeer.RPC(this, methodName, target, parameters);
    }

    /// <summary>The view with that id, or null.</summary>
    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.networkingPeer.GetPhotonView(viewID);
    }
}

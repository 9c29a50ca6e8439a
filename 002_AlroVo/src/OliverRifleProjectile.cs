/*
 * Flies a networked rifle bullet in a straight line and removes it on arrival. Start reads the
 * start and end points from the Photon instantiation data, puts both at depth -25 and places the
 * bullet at the start. Each Update then steps toward EndPosition at _moveSpeed per second and
 * destroys the bullet once it is within 1 unit.
 */
using UnityEngine;
using SkyVuEngine.Core.Enums;
/// <summary>
/// controller for the rifle bullet projectile
/// </summary>
public class OliverRifleProjectile : MonoBehaviour 
{
    public Vector3 StartPosition;
    public Vector3 EndPosition;

    [SerializeField]
    private float _moveSpeed;

    [SerializeField]
    private PhotonView _photonView;

    void Start () 
    {
        //get details
        if (_photonView != null && _photonView.instantiationData != null)
        {
            // Index 0 is the start and index 1 the end.
            StartPosition = (Vector3)_photonView.instantiationData[0];
            EndPosition = (Vector3)_photonView.instantiationData[1];
        }

        StartPosition.z = -25;
        EndPosition.z = -25;

        transform.position = StartPosition;
	}

    void Update()
    { 
        float distance = Mathf.Abs(Vector3.Distance(transform.position, EndPosition));
        
        //visually destroy at destination and wait for kill confirm
        if (distance < 1.0f)
        {
            if (PhotonNetwork.connected && FortressGameManager.Instance.CurrentGameType == GameType.Multiplayer)
            {
                // In a connected multiplayer game only the owning client destroys the networked
                // object.
                if (_photonView.isMine)
                {
                    PhotonNetwork.Destroy(gameObject);
                }
            }
            else
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
        
        //move to the location

        Vector3 position = (EndPosition - StartPosition).normalized * _moveSpeed * Time.deltaTime;

        //this corrects overshot when timing is off
        if (distance < Mathf.Abs(Vector3.Distance(Vector3.zero, position)))
        {
            // Shortens the last step to the remaining distance, for example distance 0.4 with a
            // step of length 2 becomes 0.4, so the bullet lands on EndPosition.
            position = position.normalized * distance;
        }

        transform.position += position;
    }
}

/*
 * Maps a ray from one view into another: it takes the origin's offset from the lower-left corner
 * object, drops the z component, adds the destination camera's position, and raycasts from that
 * point using the given direction and layer mask.
 */
using UnityEngine;

public class GUIFriendsMenuViewportCollider : MonoBehaviour
{
    [SerializeField]
    private tk2dCamera _originCamera;

    [SerializeField]
    private tk2dCamera _destinationCamera;

    [SerializeField]
    private GameObject _lowerLeftCorner;

    public bool RayCastInViewport(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
    {
        Vector3 direction2 = origin - _lowerLeftCorner.transform.position;
        direction2.z = 0.0f;
        direction2 += _destinationCamera.transform.position;

        return Physics.Raycast(direction2, direction, out hit, 100.0f, layerMask);
    }
}

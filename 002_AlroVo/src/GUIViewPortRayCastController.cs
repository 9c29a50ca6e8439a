using UnityEngine;

public class GUIViewPortRayCastController : MonoBehaviour
{
    [SerializeField] tk2dCamera _viewportCamera;

   public bool RaycastInViewport(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
        Vector3 orig = origin;
        // Only z is moved to the viewport camera's depth, so x and y stay as given.
        orig.z = _viewportCamera.transform.position.z; //We want to consider the viewport camera as the new 0, 0, 0.
        // The distance parameter is not used here, and the ray length is always 100.
        return Physics.Raycast(orig, direction, out hit, 100f, layerMask);
   }
}

// Stand-in for the Unity engine: Camera, mapping screen points to the world orthographically.
namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera: the screen's centre is the camera's position, and one screen pixel is
    /// one world unit (orthographic size half the screen height, as a pixel-perfect 2D camera sets it).
    /// </summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>Screen point (pixels, z = distance in front of the camera) to world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 camera = transform.position;
            return new Vector3(
                camera.x + (position.x - Screen.width * 0.5f),
                camera.y + (position.y - Screen.height * 0.5f),
                camera.z + position.z);
        }
    }
}

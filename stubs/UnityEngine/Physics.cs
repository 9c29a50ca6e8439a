// Stand-in for the Unity engine: Physics raycasts against colliders' world bounds.
namespace UnityEngine
{
    /// <summary>Raycasts against the axis-aligned world bounds of enabled colliders on live objects.</summary>
    public sealed class Physics
    {
        /// <summary>Every layer but "Ignore Raycast".</summary>
        const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
        }

        /// <summary>
        /// The nearest collider within distance on a layer of the mask. As in Unity, a collider the
        /// ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (GameObject go in Scene.LiveObjects())
            {
                if ((layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component component in go._components)
                {
                    Collider collider = component as Collider;
                    if ((object)collider == null || collider._destroyed || !collider.enabled) continue;
                    float along;
                    if (!collider.bounds.IntersectRay(ray, out along) || along <= 0f || along > distance) continue;
                    if (hit && along >= hitInfo.m_Distance) continue;
                    hit = true;
                    hitInfo.m_Collider = collider;
                    hitInfo.m_Distance = along;
                    hitInfo.m_Point = ray.origin + ray.direction * along;
                }
            }
            return hit;
        }
    }
}

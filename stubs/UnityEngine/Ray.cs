// Stand-in for the Unity engine: Ray, RaycastHit and Bounds.
using System;

namespace UnityEngine
{
    /// <summary>A half-line from origin along a unit direction.</summary>
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }
    }

    /// <summary>What a Physics raycast hit.</summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }

        /// <summary>
        /// Always the collider's transform in this stub, unlike Unity, which gives the transform of
        /// the attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }

        public Vector3 point { get { return m_Point; } }
    }

    /// <summary>An axis-aligned box by centre and extents.</summary>
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 extents { get { return m_Extents; } }

        /// <summary>
        /// Internal in this stub, as are max and Intersects, while Unity's Bounds makes all three
        /// public.
        /// </summary>
        internal Vector3 min { get { return m_Center - m_Extents; } }

        internal Vector3 max { get { return m_Center + m_Extents; } }

        internal bool Intersects(Bounds other)
        {
            return min.x <= other.max.x && max.x >= other.min.x
                && min.y <= other.max.y && max.y >= other.min.y
                && min.z <= other.max.z && max.z >= other.min.z;
        }

        /// <summary>Distance along the ray to where it enters the box (0 if it starts inside), or false.</summary>
        internal bool IntersectRay(Ray ray, out float distance)
        {
            double near = 0.0;
            double far = double.PositiveInfinity;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { min.x, min.y, min.z };
            float[] high = { max.x, max.y, max.z };
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(direction[axis]) < 1e-12)
                {
                    if (origin[axis] < low[axis] || origin[axis] > high[axis]) return false;
                    continue;
                }
                double t1 = (low[axis] - origin[axis]) / direction[axis];
                double t2 = (high[axis] - origin[axis]) / direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = (float)near;
            return true;
        }
    }
}

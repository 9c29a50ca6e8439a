// Stand-in for the Unity engine: Collider, BoxCollider and Rigidbody.
namespace UnityEngine
{
    /// <summary>A shape for raycasts and trigger messages; its world bounds are axis-aligned.</summary>
    public class Collider : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }
    }

    /// <summary>A box of the given size around the object's position, scaled by its world scale.</summary>
    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 _size = new Vector3(1f, 1f, 1f);

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            return new Bounds(transform.position, new Vector3(System.Math.Abs(_size.x * scale.x), System.Math.Abs(_size.y * scale.y), System.Math.Abs(_size.z * scale.z)));
        }
    }

    /// <summary>A physics body; nothing is simulated here.</summary>
    public sealed class Rigidbody : Component
    {
    }

    /// <summary>Collision details (a game method takes one; the engine sends none, as no physics runs).</summary>
    public class Collision
    {
    }
}

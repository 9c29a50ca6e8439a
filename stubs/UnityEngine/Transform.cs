// Stand-in for the Unity engine: Transform, the position, rotation, scale and parent of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Local position, rotation and scale relative to the parent; world values are worked out through
    /// the parent chain.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Vector3 _localPosition = Vector3.zero;
        [NonSerialized] internal Quaternion _localRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 _localScale = new Vector3(1f, 1f, 1f);
        [NonSerialized] Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return position + rotation * Vector3.Scale(lossyScale, local);
        }

        /// <summary>
        /// Private in this stub, while Unity's Transform.InverseTransformPoint is public; here only
        /// the position setter calls it.
        /// </summary>
        Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (world - position);
            Vector3 scale = lossyScale;
            return new Vector3(
                scale.x == 0f ? 0f : local.x / scale.x,
                scale.y == 0f ? 0f : local.y / scale.y,
                scale.z == 0f ? 0f : local.z / scale.z);
        }

        /// <summary>The parent; setting it keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                if ((object)_parent == (object)value) return;
                List<GameObject> before = Scene.LiveSubtree(gameObject);
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                if ((object)_parent != null) _parent._children.Remove(this);
                _parent = value;
                if ((object)_parent != null) _parent._children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = (object)_parent == null ? new Vector3(1f, 1f, 1f) : _parent.lossyScale;
                _localScale = new Vector3(
                    parentScale.x == 0f ? 0f : worldScale.x / parentScale.x,
                    parentScale.y == 0f ? 0f : worldScale.y / parentScale.y,
                    parentScale.z == 0f ? 0f : worldScale.z / parentScale.z);
                Scene.ActivationChanged(before, Scene.LiveSubtree(gameObject));
            }
        }

        /// <summary>Links a freshly cloned child under its cloned parent, keeping its local values.</summary>
        internal void SetParentKeepingLocal(Transform parent)
        {
            _parent = parent;
            parent._children.Add(this);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount { get { return _children.Count; } }

        public int GetChildCount() { return _children.Count; }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
        /// whereas Unity throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return _children[index]; }

        /// <summary>The child with this name, or the descendant at a path "a/b".</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null) return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name) { return Find(name); }
    }
}

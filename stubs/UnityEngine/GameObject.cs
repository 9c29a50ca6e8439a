// Stand-in for the Unity engine: GameObject, the holder of components in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    /// <summary>
    /// An object of the scene: a name, tag, layer, active flag and a list of components, the first of
    /// which is its Transform.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _keptOnLoad;
        /// <summary>True for a prefab asset root (Resources or a test's prefab): not part of the scene.</summary>
        [NonSerialized] internal bool _isAsset;
        [NonSerialized] Transform _transform;

        [NonSerialized] string _tag = "Untagged";
        [NonSerialized] int _layer;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            _isAsset = isAsset;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Scene.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public int layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public Transform transform { get { return _transform; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = _transform.parent;
                return _activeSelf && ((object)parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>True when the object takes part in the frame loop: active and in the scene.</summary>
        internal bool IsLive
        {
            get { return !_destroyed && activeInHierarchy && !IsAssetPart; }
        }

        internal bool IsAssetPart
        {
            get { return _transform.root.gameObject._isAsset; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            List<GameObject> before = Scene.LiveSubtree(this);
            _activeSelf = value;
            Scene.ActivationChanged(before, Scene.LiveSubtree(this));
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public Animation animation { get { return GetComponent<Animation>(); } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        /// <summary>Adds a component; on a live object its Awake runs at once, then OnEnable.</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            if (IsLive)
            {
                Scene.Wake(component);
            }
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (!component._destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        /// <summary>First component of the type on this object or its children (depth first), on active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            return (T)(object)FindInChildren(this, typeof(T));
        }

        static Component FindInChildren(GameObject go, Type type)
        {
            if (!go.activeInHierarchy) return null;
            Component found = go.GetComponent(type);
            if ((object)found != null) return found;
            foreach (Transform child in go._transform._children)
            {
                found = FindInChildren(child.gameObject, type);
                if ((object)found != null) return found;
            }
            return null;
        }

        /// <summary>Every component of the type on this object.</summary>
        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component component in _components)
            {
                if (!component._destroyed && component is T)
                {
                    result.Add((T)(object)component);
                }
            }
            return result.ToArray();
        }

        /// <summary>The components of the type on this object and its children, on active objects only.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            CollectInChildren(this, typeof(T), result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, Type type, List<T> result)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component component in go._components)
            {
                if (!component._destroyed && type.IsInstanceOfType(component))
                {
                    result.Add((T)(object)component);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                CollectInChildren(child.gameObject, type, result);
            }
        }

        /// <summary>Calls the method named methodName on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Calls the method on every MonoBehaviour of this object and of each of its ancestors.</summary>
        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = _transform; (object)t != null; t = t.parent)
            {
                received |= Messages.Send(t.gameObject, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>The first active GameObject of the scene with this name (or path "a/b").</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in Scene.LiveObjects())
            {
                if (go.name != path[path.Length - 1]) continue;
                Transform t = go._transform;
                bool matches = true;
                for (int i = path.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = (object)t != null && t.name == path[i];
                }
                if (matches && (!name.StartsWith("/") || (object)t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Scene.LiveObjects())
            {
                if (go.tag == tag) result.Add(go);
            }
            return result.ToArray();
        }
    }
}

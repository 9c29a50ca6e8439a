// Stand-in for the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine
{
    /// <summary>A part of a GameObject; forwards the GameObject's shortcuts.</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject.transform; } }

        internal override string GetName() { return _gameObject.name; }

        internal override void SetName(string value) { _gameObject.name = value; }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public Renderer renderer { get { return _gameObject.renderer; } }

        public Collider collider { get { return _gameObject.collider; } }

        public Animation animation { get { return _gameObject.animation; } }

        public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }

        public Camera camera { get { return _gameObject.camera; } }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }

        public void SendMessageUpwards(string methodName) { _gameObject.SendMessageUpwards(methodName); }
    }

    /// <summary>A component that can be switched on and off; a MonoBehaviour gets OnEnable/OnDisable.</summary>
    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Scene.EnabledChanged(this);
            }
        }
    }
}

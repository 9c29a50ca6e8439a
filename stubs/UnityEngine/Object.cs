// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine owns.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and is false as a bool,
    /// as in Unity.
    /// </summary>
    public class Object
    {
        static int _nextInstanceId = 1;

        [NonSerialized] internal readonly int _instanceId = _nextInstanceId++;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] string _name = string.Empty;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }

        internal virtual void SetName(string value) { _name = value; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object rhs = other as Object;
            if (rhs == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, rhs);
        }

        public override int GetHashCode() { return _instanceId; }

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull) return true;
            if (rhsNull) return lhs._destroyed;
            if (lhsNull) return rhs._destroyed;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }

        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

        public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

        /// <summary>Clones a GameObject (with its children and components) or a component's GameObject.</summary>
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object once t seconds of game time have passed, at the end of a frame.</summary>
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null) return;
            Scene.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null) return;
            Scene.DestroyNow(obj);
        }

        /// <summary>Keeps the object's GameObject (and its hierarchy) through Application.LoadLevel.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if ((object)go != null)
            {
                go.transform.root.gameObject._keptOnLoad = true;
            }
        }

        /// <summary>Objects of the type on active GameObjects of the scene (an array of that type).</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Scene.FindObjects(type);
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = found[i];
            }
            return result;
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Scene.FindObjects(type);
            return found.Count > 0 ? found[0] : null;
        }
    }
}

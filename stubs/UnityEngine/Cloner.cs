// Stand-in for the Unity engine: Object.Instantiate, cloning a GameObject hierarchy and its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Clones as Unity does: the GameObjects and components of the hierarchy, with the fields Unity
    /// serializes (public or [SerializeField]; engine components' own data) copied, and references into
    /// the cloned hierarchy pointed at the clones. The clone's scripts then get Awake and OnEnable.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if ((object)source == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform._localPosition = position ?? source.transform.position;
            clone.transform._localRotation = rotation ?? source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                }
            }
            Scene.ActivationChanged(new List<GameObject>(), Scene.LiveSubtree(clone));
            return map[original];
        }

        static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform._localPosition = source.transform._localPosition;
            go.transform._localRotation = source.transform._localRotation;
            go.transform._localScale = source.transform._localScale;
            if ((object)parent != null)
            {
                go.transform.SetParentKeepingLocal(parent.transform);
            }
            foreach (Component component in source._components)
            {
                if (component is Transform || component._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform._children)
            {
                CloneTree(child.gameObject, go, map);
            }
            return go;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    if (field.IsNotSerialized || field.IsInitOnly || field.IsLiteral) continue;
                    bool engineData = t.Assembly == Engine;
                    if (!engineData && !(field.IsPublic || field.IsDefined(typeof(SerializeField), true))) continue;
                    if (!engineData && !IsSerializable(field.FieldType)) continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
                }
            }
        }

        /// <summary>Whether Unity would serialize a field of this type.</summary>
        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsValueType && type.Assembly == Engine) return true;
            // An array or List whose elements are themselves arrays or Lists passes this check and
            // is copied, so jagged arrays and nested lists survive cloning here, unlike Unity,
            // which does not serialize nested containers and leaves them out of the clone.
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return !type.IsGenericType && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object engineObject = value as Object;
            if ((object)engineObject != null)
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (depth > 7) return null;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != Engine && type.Assembly != typeof(object).Assembly)
            {
                object copy = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}

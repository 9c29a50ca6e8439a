// Stand-in for the Unity engine: calling Unity messages and SendMessage targets by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds and calls a script's message methods (public or not, declared on it or a base class).</summary>
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<string, MethodInfo> _cache = new Dictionary<string, MethodInfo>();

        /// <summary>The method of this name on the most derived type that has one, fewest parameters first.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            return Find(type, name, -1);
        }

        /// <summary>The method of this name taking exactly parameterCount parameters (-1: none or one).</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (_cache.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Declared))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition) continue;
                    int count = method.GetParameters().Length;
                    if (parameterCount >= 0 ? count != parameterCount : count > 1) continue;
                    if (found == null || count < found.GetParameters().Length) found = method;
                }
            }
            _cache[key] = found;
            return found;
        }

        /// <summary>Calls a Unity message (Awake, Update, OnTriggerEnter ...) if the script has it.</summary>
        internal static void Call(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method != null) Invoke(target, method, args);
        }

        internal static bool Has(MonoBehaviour target, string name)
        {
            return Find(target.GetType(), name, 0) != null;
        }

        /// <summary>SendMessage: calls the method on every script of the object; true if one had it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component component in go._components.ToArray())
            {
                MonoBehaviour target = component as MonoBehaviour;
                if ((object)target == null || target._destroyed) continue;
                MethodInfo method = Find(target.GetType(), name);
                if (method == null) continue;
                received = true;
                Invoke(target, method, method.GetParameters().Length == 0 ? new object[0] : new object[] { value });
            }
            return received;
        }

        static void Invoke(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}

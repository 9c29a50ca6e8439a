// Stand-in for the Unity engine: the attributes the scripts use.
using System;

namespace UnityEngine
{
    /// <summary>Serializes a private field, so a prefab (and Instantiate) keeps its value.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>Marks a method that a network view may call remotely.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }
}

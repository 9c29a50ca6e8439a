// Stand-in for the Unity engine: the scene of live GameObjects and the frame loop that drives them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The engine's own part: holds the scene's GameObjects and runs a frame: Start, trigger messages,
    /// Update, animations, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, pending destroys, then a pending
    /// level load. As in Unity, a script that became live during the frame gets its Start in the frame's next pass
    /// of delayed calls (after the Update pass and coroutines, after LateUpdate), so before a destroy or level load
    /// at the frame's end, and its first Update in the next frame.
    /// </summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        /// <summary>Exceptions thrown by scripts (logged, and the frame went on).</summary>
        internal static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set when a script woke or was enabled, so a Start may be due.</summary>
        static bool _startDue;

        internal static int FrameCount;
        internal static bool InFrame;
        internal static bool AtEndOfFrame;
        internal static string PendingLevel;
        internal static AsyncOperation PendingLevelOperation;

        /// <summary>
        /// Empties the scene (its objects count as destroyed, without messages, so references kept
        /// by scripts compare equal to null) and forgets pending work.
        /// </summary>
        internal static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                foreach (Component component in go._components) component._destroyed = true;
                go._destroyed = true;
            }
            Objects.Clear();
            Coroutines.Clear();
            _pendingDestroys.Clear();
            _touching.Clear();
            Exceptions.Clear();
            FrameCount = 0;
            InFrame = false;
            AtEndOfFrame = false;
            PendingLevel = null;
            PendingLevelOperation = null;
        }

        internal static void Add(GameObject go)
        {
            Objects.Add(go);
        }

        /// <summary>The scene's GameObjects that are active and not part of a prefab asset.</summary>
        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> live = new List<GameObject>();
            foreach (GameObject go in Objects)
            {
                if (go.IsLive) live.Add(go);
            }
            return live;
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in LiveObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component component in go._components)
                {
                    if (!component._destroyed && type.IsInstanceOfType(component)) found.Add(component);
                }
            }
            return found;
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform._children)
            {
                Subtree(child.gameObject, into);
            }
        }

        internal static List<GameObject> LiveSubtree(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(go, all);
            return all.FindAll(g => g.IsLive);
        }

        /// <summary>Sends OnDisable to objects that stopped being live and Awake/OnEnable to those that became live.</summary>
        internal static void ActivationChanged(List<GameObject> before, List<GameObject> after)
        {
            foreach (GameObject go in before)
            {
                if (after.Contains(go)) continue;
                foreach (Component component in go._components.ToArray())
                {
                    Disable(component as MonoBehaviour);
                }
            }
            foreach (GameObject go in after)
            {
                if (before.Contains(go)) continue;
                foreach (Component component in go._components.ToArray())
                {
                    Wake(component);
                }
            }
        }

        /// <summary>Awake (once), then OnEnable if enabled, for a script on a live object.</summary>
        internal static void Wake(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour == null || behaviour._destroyed) return;
            _startDue = true;
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                Messages.Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour._onEnableSent && !behaviour._destroyed && behaviour.gameObject.IsLive)
            {
                behaviour._onEnableSent = true;
                Messages.Call(behaviour, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour changed)
        {
            MonoBehaviour behaviour = changed as MonoBehaviour;
            if ((object)behaviour == null || !behaviour._awoken || (object)behaviour.gameObject == null || !behaviour.gameObject.IsLive) return;
            if (behaviour.enabled && !behaviour._onEnableSent)
            {
                _startDue = true;
                behaviour._onEnableSent = true;
                Messages.Call(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour._onEnableSent)
            {
                behaviour._onEnableSent = false;
                Messages.Call(behaviour, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        /// <summary>Destroys now: OnDisable then OnDestroy for the scripts that woke, children included.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if ((object)go != null)
            {
                List<GameObject> all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components.ToArray()) Disable(c as MonoBehaviour);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components.ToArray()) SendOnDestroy(c as MonoBehaviour);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components) c._destroyed = true;
                    g._destroyed = true;
                    Objects.Remove(g);
                }
                Transform parent = go.transform.parent;
                if ((object)parent != null) parent._children.Remove(go.transform);
            }
            else if ((object)component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Disable(component as MonoBehaviour);
                SendOnDestroy(component as MonoBehaviour);
                component._destroyed = true;
                component._gameObject._components.Remove(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        /// <summary>Stops the script's coroutines and sends OnDisable if it had OnEnable.</summary>
        static void Disable(MonoBehaviour behaviour)
        {
            if ((object)behaviour == null) return;
            behaviour.StopAllCoroutines();
            if (behaviour._onEnableSent)
            {
                behaviour._onEnableSent = false;
                Messages.Call(behaviour, "OnDisable");
            }
        }

        static void SendOnDestroy(MonoBehaviour behaviour)
        {
            if ((object)behaviour == null || behaviour._destroyed) return;
            if (behaviour._awoken) Messages.Call(behaviour, "OnDestroy");
            behaviour.StopAllCoroutines();
        }

        /// <summary>The scripts of live objects, in scene order, taken before a pass of the frame.</summary>
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component component in go._components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if ((object)behaviour != null) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour._destroyed && behaviour.enabled && behaviour._awoken && behaviour.gameObject.IsLive;
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (Runs(behaviour) && behaviour._started) Messages.Call(behaviour, message);
            }
        }

        /// <summary>
        /// Start, once, for the scripts of live objects that have not had it, those made by a Start included.
        /// </summary>
        static void StartNew()
        {
            while (_startDue)
            {
                _startDue = false;
                foreach (MonoBehaviour behaviour in Behaviours())
                {
                    if (Runs(behaviour) && !behaviour._started)
                    {
                        behaviour._started = true;
                        Messages.Call(behaviour, "Start");
                    }
                }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine._atEndOfFrame == endOfFrame && coroutine.IsReady) coroutine.Step();
            }
        }

        /// <summary>Runs one frame of the game.</summary>
        internal static void RunFrame()
        {
            FrameCount++;
            InFrame = true;
            AtEndOfFrame = false;
            Time.Advance();
            Input.BeginFrame();
            StartNew();
            SendTriggers();
            // No FixedUpdate pass is run here, unlike Unity, which calls FixedUpdate on its fixed
            // timestep before the Update pass. A script that moves things only in FixedUpdate does
            // nothing in this stub's frames.
            CallAll("Update");
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component component in go._components.ToArray())
                {
                    Animation animation = component as Animation;
                    if ((object)animation != null && animation.enabled) animation.Advance(Time.deltaTime);
                }
            }
            StepCoroutines(false);
            StartNew();
            CallAll("LateUpdate");
            StartNew();
            foreach (Event guiEvent in Input.GUIEvents())
            {
                Event.current = guiEvent;
                CallAll("OnGUI");
            }
            Event.current = null;
            AtEndOfFrame = true;
            StepCoroutines(true);
            foreach (KeyValuePair<Object, float> pending in _pendingDestroys.ToArray())
            {
                if (pending.Value > Time.time) continue;
                _pendingDestroys.Remove(pending);
                DestroyNow(pending.Key);
            }
            if (PendingLevel != null) LoadPendingLevel();
            Input.EndFrame();
            InFrame = false;
            AtEndOfFrame = false;
        }

        /// <summary>
        /// OnTriggerEnter/OnTriggerStay/OnTriggerExit between enabled colliders of live objects, by the
        /// overlap of their world bounds (no other physics).
        /// </summary>
        static void SendTriggers()
        {
            // Trigger messages go to every pair of enabled colliders on live objects whose world
            // bounds overlap. In Unity, at least one of the pair must be a trigger and a Rigidbody
            // must be involved, and the messages come from the physics step. This stub checks
            // neither.
            List<Collider> colliders = new List<Collider>();
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component component in go._components)
                {
                    Collider collider = component as Collider;
                    if ((object)collider != null && collider.enabled) colliders.Add(collider);
                }
            }
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            Bounds[] bounds = colliders.ConvertAll(collider => collider.bounds).ToArray();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((object)colliders[i].gameObject == (object)colliders[j].gameObject) continue;
                    if (bounds[i].Intersects(bounds[j]))
                    {
                        bool ordered = colliders[i]._instanceId < colliders[j]._instanceId;
                        touching.Add(ordered ? (colliders[i], colliders[j]) : (colliders[j], colliders[i]));
                    }
                }
            }
            foreach ((Collider, Collider) pair in _touching)
            {
                if (touching.Contains(pair) || !colliders.Contains(pair.Item1) || !colliders.Contains(pair.Item2)) continue;
                SendTrigger(pair, "OnTriggerExit");
            }
            foreach ((Collider, Collider) pair in touching)
            {
                SendTrigger(pair, _touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            _touching.Clear();
            _touching.UnionWith(touching);
        }

        static void SendTrigger((Collider, Collider) pair, string message)
        {
            SendTrigger(pair.Item1, pair.Item2, message);
            SendTrigger(pair.Item2, pair.Item1, message);
        }

        static void SendTrigger(Collider receiver, Collider other, string message)
        {
            if (receiver._destroyed || other._destroyed) return;
            foreach (Component component in receiver.gameObject._components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if ((object)behaviour != null && !behaviour._destroyed) Messages.Call(behaviour, message, other);
            }
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad; the level itself loads empty.</summary>
        static void LoadPendingLevel()
        {
            string level = PendingLevel;
            AsyncOperation operation = PendingLevelOperation;
            PendingLevel = null;
            PendingLevelOperation = null;
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go._destroyed && (object)go.transform.parent == null && !go._keptOnLoad && !go._isAsset)
                {
                    DestroyNow(go);
                }
            }
            Application.loadedLevelName = level;
            if (operation != null) operation._isDone = true;
            foreach (GameObject go in LiveObjects())
            {
                // Every live object gets 0 as the level index, unlike Unity, which passes the
                // index of the level that was loaded.
                Messages.Send(go, "OnLevelWasLoaded", 0);
            }
        }
    }
}

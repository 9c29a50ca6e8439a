// Stand-in for the Unity engine: MonoBehaviour, coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of the game's scripts: Unity messages are called on it by the frame loop.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _onEnableSent;
        [NonSerialized] internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now, then steps it each frame as it asks.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        /// <summary>Starts the coroutine method of this name; StopCoroutine(name) can stop it.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.Find(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            return StartCoroutine((IEnumerator)method.Invoke(this, args), methodName);
        }

        internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            _coroutines.Add(coroutine);
            Scene.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>Stops the coroutines of this behaviour started by this method name.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (coroutine._methodName == methodName) coroutine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>Suspends a coroutine for the given seconds of game (scaled) time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>Suspends a coroutine until the end of the frame, after OnGUI.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine; another coroutine that yields it waits until it ends, and goes on at once when it does
    /// (as in Unity, in the same frame).
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly string _methodName;
        readonly IEnumerator _routine;
        internal bool _done;
        object _waitingOn;
        Coroutine _waiter;
        int _minFrame;
        float _resumeTime;
        internal bool _atEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
        }

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
            Scene.Coroutines.Remove(this);
        }

        /// <summary>Whether what the coroutine last yielded lets it go on now.</summary>
        internal bool IsReady
        {
            get
            {
                if (_done || Scene.FrameCount < _minFrame) return false;
                if (_waitingOn is WaitForSeconds) return Time.time >= _resumeTime;
                if (_waitingOn is Coroutine) return ((Coroutine)_waitingOn)._done;
                if (_waitingOn is AsyncOperation) return ((AsyncOperation)_waitingOn).isDone;
                if (_waitingOn is WWW)
                {
                    // Frames take no real time here, so the frame waits for the request to finish.
                    ((WWW)_waitingOn).WaitUntilDone();
                }
                return true;
            }
        }

        /// <summary>Runs the routine to its next yield and records what it waits on.</summary>
        internal void Step()
        {
            object yielded;
            try
            {
                if (!_routine.MoveNext())
                {
                    Stop();
                    if (_waiter != null && !_waiter._done && _waiter._waitingOn == this) _waiter.Step();
                    return;
                }
                yielded = _routine.Current;
            }
            catch (Exception e)
            {
                Stop();
                Debug.LogException(e);
                return;
            }
            if (_done) return;
            _waitingOn = yielded;
            _atEndOfFrame = yielded is WaitForEndOfFrame;
            _minFrame = Scene.FrameCount + 1;
            if (_atEndOfFrame && Scene.InFrame && !Scene.AtEndOfFrame)
            {
                _minFrame = Scene.FrameCount;
            }
            if (yielded is WaitForSeconds)
            {
                _resumeTime = Time.time + ((WaitForSeconds)yielded)._seconds;
            }
            else if (yielded is IEnumerator)
            {
                _waitingOn = _owner.StartCoroutine((IEnumerator)yielded, null);
            }
            Coroutine nested = _waitingOn as Coroutine;
            if (nested != null && !nested._done) nested._waiter = this;
        }
    }
}

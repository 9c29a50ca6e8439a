// Stand-in for the Unity engine: Input (touch, mouse and keyboard state that the player or a test sets), Touch and TouchPhase.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        internal Vector2 m_Position;
        internal Vector2 m_PositionDelta;
        internal TouchPhase m_Phase;

        public Vector2 position { get { return m_Position; } }

        public Vector2 deltaPosition { get { return m_PositionDelta; } }

        public TouchPhase phase { get { return m_Phase; } }
    }

    /// <summary>
    /// The input state for the frame. The touches, mouse, keys and typed text are what the player (or a
    /// test) set; a button or key counts as pressed down (or released) in the first frame its state differs.
    /// </summary>
    public sealed class Input
    {
        internal static Touch[] _touches = new Touch[0];
        internal static Vector3 _mousePosition;
        internal static readonly bool[] _buttons = new bool[3];
        static readonly bool[] _buttonsLastFrame = new bool[3];
        static readonly bool[] _buttonsAtFrameStart = new bool[3];
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _keysAtFrameStart = new HashSet<KeyCode>();
        internal static string _typed = string.Empty;
        static string _typedThisFrame = string.Empty;

        internal static void Reset()
        {
            _touches = new Touch[0];
            _mousePosition = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                _buttons[i] = false;
                _buttonsLastFrame[i] = false;
                _buttonsAtFrameStart[i] = false;
            }
            _keys.Clear();
            _keysLastFrame.Clear();
            _keysAtFrameStart.Clear();
            _typed = string.Empty;
            _typedThisFrame = string.Empty;
        }

        internal static void BeginFrame()
        {
            System.Array.Copy(_buttons, _buttonsAtFrameStart, 3);
            _keysAtFrameStart.Clear();
            _keysAtFrameStart.UnionWith(_keys);
            _typedThisFrame = _typed;
            _typed = string.Empty;
        }

        internal static void EndFrame()
        {
            System.Array.Copy(_buttonsAtFrameStart, _buttonsLastFrame, 3);
            _keysLastFrame.Clear();
            _keysLastFrame.UnionWith(_keysAtFrameStart);
            _typedThisFrame = string.Empty;
        }

        /// <summary>The frame's GUI events, in the order OnGUI gets them: typed characters, a left click's release, released keys, then Repaint.</summary>
        internal static List<Event> GUIEvents()
        {
            List<Event> events = new List<Event>();
            foreach (char typed in _typedThisFrame)
            {
                events.Add(new Event(EventType.KeyDown) { character = typed });
            }
            if (GetMouseButtonUp(0)) events.Add(new Event(EventType.MouseUp));
            foreach (KeyCode key in _keysLastFrame)
            {
                if (!_keysAtFrameStart.Contains(key)) events.Add(new Event(EventType.KeyUp) { keyCode = key });
            }
            events.Add(new Event(EventType.Repaint));
            return events;
        }

        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

        public static int touchCount { get { return _touches.Length; } }

        public static Vector3 mousePosition { get { return _mousePosition; } }

        public static bool GetMouseButton(int button)
        {
            return _buttonsAtFrameStart[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _buttonsAtFrameStart[button] && !_buttonsLastFrame[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !_buttonsAtFrameStart[button] && _buttonsLastFrame[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysAtFrameStart.Contains(key) && !_keysLastFrame.Contains(key);
        }
    }
}

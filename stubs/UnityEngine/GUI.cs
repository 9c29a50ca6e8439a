// Stand-in for the Unity engine: immediate-mode GUI, GUIStyle, Event, EventType and KeyCode (plain: nothing is drawn or clicked).
namespace UnityEngine
{
    /// <summary>
    /// OnGUI controls: nothing is drawn and no user clicks them, so a button returns false and a
    /// field or toggle returns the value it was given. The focus and colour settings are kept.
    /// </summary>
    public class GUI
    {
        static string _nextControlName = string.Empty;
        static string _focusedControl = string.Empty;

        public static bool enabled { get; set; } = true;

        public static Color backgroundColor { get; set; } = Color.white;

        internal static void Reset()
        {
            _nextControlName = string.Empty;
            _focusedControl = string.Empty;
            enabled = true;
            backgroundColor = Color.white;
        }

        public static bool Button(Rect position, string text)
        {
            _nextControlName = string.Empty;
            return false;
        }

        public static void Label(Rect position, string text)
        {
            _nextControlName = string.Empty;
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            _nextControlName = string.Empty;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            _nextControlName = string.Empty;
            return value;
        }

        public static string TextField(Rect position, string text)
        {
            _nextControlName = string.Empty;
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        /// <summary>Names the next control, so FocusControl can focus it.</summary>
        public static void SetNextControlName(string name)
        {
            _nextControlName = name;
        }

        public static void FocusControl(string name)
        {
            _focusedControl = name;
        }

        public static string GetNameOfFocusedControl()
        {
            return _focusedControl;
        }
    }

    public class GUIStyle
    {
    }

    public enum EventType
    {
        KeyUp = 5,
        Repaint = 7
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        UpArrow = 273,
        DownArrow = 274
    }

    /// <summary>The GUI event being handled; the frame loop runs OnGUI once per frame with a Repaint event.</summary>
    public sealed class Event
    {
        internal Event(EventType type)
        {
            this.type = type;
        }

        public static Event current { get; internal set; }

        public EventType type { get; private set; }

        public KeyCode keyCode { get; private set; }
    }
}

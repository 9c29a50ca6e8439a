// Stand-in for the Unity engine: immediate-mode GUI, GUIStyle, Event, EventType and KeyCode (plain: nothing is drawn; clicks and typing come from Input).
namespace UnityEngine
{
    /// <summary>
    /// OnGUI controls: nothing is drawn. While enabled, a button answers true (a toggle flips) in the
    /// MouseUp event of a left click released inside its rect (GUI y measured from the top of the
    /// screen), and the focused text field takes the character of each KeyDown event. The focus and
    /// colour settings are kept.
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

        /// <summary>Whether the event being handled is a left click released inside position.</summary>
        static bool Clicked(Rect position)
        {
            Vector3 mouse = Input.mousePosition;
            float y = Screen.height - mouse.y;
            return enabled && Event.current != null && Event.current.type == EventType.MouseUp
                && mouse.x >= position.xMin && mouse.x < position.xMax && y >= position.yMin && y < position.yMax;
        }

        public static bool Button(Rect position, string text)
        {
            _nextControlName = string.Empty;
            return Clicked(position);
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
            return Clicked(position) ? !value : value;
        }

        public static string TextField(Rect position, string text)
        {
            bool focused = _nextControlName.Length > 0 && _nextControlName == _focusedControl;
            _nextControlName = string.Empty;
            Event typed = Event.current;
            if (enabled && focused && typed != null && typed.type == EventType.KeyDown && typed.character != '\0')
            {
                return text + typed.character;
            }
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
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        BackQuote = 96,
        UpArrow = 273,
        DownArrow = 274
    }

    /// <summary>
    /// The GUI event being handled: the frame loop runs OnGUI once for each of the frame's input events
    /// (a KeyDown per typed character, a MouseUp, a KeyUp per released key), then for a Repaint.
    /// </summary>
    public sealed class Event
    {
        internal Event(EventType type)
        {
            this.type = type;
        }

        public static Event current { get; internal set; }

        public EventType type { get; private set; }

        public KeyCode keyCode { get; internal set; }

        /// <summary>The character typed, in a KeyDown event.</summary>
        public char character { get; internal set; }
    }
}

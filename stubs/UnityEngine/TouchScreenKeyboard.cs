// Stand-in for the Unity engine: the on-screen keyboard of touch devices.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    /// <summary>An on-screen keyboard: keeps its text; it is done when the user (a test) finishes typing.</summary>
    public class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public string text { get; set; }

        public bool done { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false)
        {
            return new TouchScreenKeyboard(text);
        }
    }
}

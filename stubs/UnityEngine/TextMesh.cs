// Stand-in for the Unity engine: TextMesh (plain data: nothing is drawn).
namespace UnityEngine
{
    /// <summary>3D text: keeps the text set on it.</summary>
    public sealed class TextMesh : Component
    {
        [SerializeField] string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}

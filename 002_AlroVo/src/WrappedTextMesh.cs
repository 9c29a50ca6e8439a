using System.Text;
using UnityEngine;

/// <summary>
/// Shows a text on a <see cref="TextMesh"/>, broken into lines at spaces so that no line is longer than the box
/// allows.
/// </summary>
public class WrappedTextMesh : MonoBehaviour
{
    /// <summary>
    /// The text mesh that shows the wrapped text; the one on this object when not set.
    /// </summary>
    [SerializeField]
    private TextMesh _textMesh;

    /// <summary>
    /// The most characters a line may hold.
    /// </summary>
    [SerializeField]
    private int _maxLineLength = 30;

    private string _text = string.Empty;

    /// <summary>
    /// Gets or sets the text, unwrapped. Setting it wraps it onto the text mesh at once.
    /// </summary>
    public string Text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            CalculateTextWrap();
        }
    }

    /// <summary>
    /// Wraps the text onto the text mesh again. A word longer than a line keeps a line of its own; line breaks in
    /// the text are kept.
    /// </summary>
    public void CalculateTextWrap()
    {
        if (_textMesh == null)
        {
            _textMesh = GetComponent<TextMesh>();
        }

        StringBuilder wrapped = new StringBuilder();
        string[] paragraphs = _text.Split('\n');
        for (int p = 0; p < paragraphs.Length; p++)
        {
            if (p > 0)
            {
                wrapped.Append('\n');
            }

            int lineLength = 0;
            foreach (string word in paragraphs[p].Split(' '))
            {
                if (word.Length == 0)
                {
                    continue;
                }

                if (lineLength > 0 && lineLength + 1 + word.Length > _maxLineLength)
                {
                    wrapped.Append('\n');
                    lineLength = 0;
                }
                else if (lineLength > 0)
                {
                    wrapped.Append(' ');
                    lineLength++;
                }

                wrapped.Append(word);
                lineLength += word.Length;
            }
        }

        _textMesh.text = wrapped.ToString();
    }
}

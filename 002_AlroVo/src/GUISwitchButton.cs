using UnityEngine;

/// <summary>
/// A button that shows one of several clips (the speed button's X1, X2, X3) and steps to the next one when told.
/// Its name carries the clip it shows, so a menu can tell from the name which clip is up.
/// </summary>
public class GUISwitchButton : GUIButton
{
    /// <summary>
    /// The clips in the order the button cycles through them.
    /// </summary>
    [SerializeField]
    private string[] _clips;

    /// <summary>
    /// The sprite that plays the clips.
    /// </summary>
    [SerializeField]
    private tk2dAnimatedSprite _sprite;

    private int _currentClip;

    private string _baseName;

    /// <summary>
    /// Gets the name of the clip the button shows.
    /// </summary>
    public string CurrentClip
    {
        get { return _clips[_currentClip]; }
    }

    private void Awake()
    {
        _baseName = name;
        ShowClip();
    }

    /// <summary>
    /// Shows the next clip, after the last going back to the first.
    /// </summary>
    public void CycleClip()
    {
        _currentClip = (_currentClip + 1) % _clips.Length;
        ShowClip();
    }

    private void ShowClip()
    {
        name = _baseName + CurrentClip;
        if (_sprite != null)
        {
            _sprite.Play(CurrentClip);
        }
    }
}

using UnityEngine;

/// <summary>
/// A button that stays down after a click and comes up with the next (the deconstruct button). The state changes
/// on release, before the listener hears of it, so ButtonUnpressed reads the new state.
/// </summary>
public class GUIToggleButton : GUIButton
{
    /// <summary>
    /// The sprite that shows whether the button is down.
    /// </summary>
    [SerializeField]
    private tk2dBaseSprite _sprite;

    [SerializeField]
    private string _upSpriteName;

    [SerializeField]
    private string _downSpriteName;

    private bool _isDown;

    /// <summary>
    /// Gets whether the button is down.
    /// </summary>
    public bool IsDown
    {
        get { return _isDown; }
    }

    /// <summary>
    /// Puts the button down or up without telling the listener.
    /// </summary>
    public void SetIsDown(bool isDown)
    {
        _isDown = isDown;
        if (_sprite != null)
        {
            _sprite.spriteId = _sprite.GetSpriteIdByName(_isDown ? _downSpriteName : _upSpriteName);
        }
    }

    /// <summary>
    /// A click flips the button, then reports it.
    /// </summary>
    protected override void OnButtonDepressed()
    {
        if (!isDisabled())
        {
            SetIsDown(!_isDown);
        }

        base.OnButtonDepressed();
    }
}

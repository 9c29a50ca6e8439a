using UnityEngine;

/// <summary>
/// A menu button. The <see cref="GUIController"/> of its menu raycasts touches onto the button's collider and sends
/// it OnButtonPressed (touched), OnButtonDepressed (lifted while still on it) or OnButtonReleased (the touch left it,
/// or another button took over). The button passes these on to its <see cref="IButtonListener"/> as ButtonPressed,
/// ButtonUnpressed and ButtonReleased, unless it is disabled.
/// </summary>
public class GUIButton : MonoBehaviour
{
    /// <summary>
    /// The menu that handles this button. GUIController sets it on every press; a prefab or a menu may set it
    /// beforehand.
    /// </summary>
    [SerializeField]
    private IButtonListener _listener;

    /// <summary>
    /// The colour a disabled button's sprite is tinted with.
    /// </summary>
    [SerializeField]
    private Color _disabledColor = Color.gray;

    private bool _isDisabled;

    /// <summary>
    /// The sprite's colour before disable tinted it, given back by enable.
    /// </summary>
    private Color _enabledColor;

    /// <summary>
    /// Gets or sets the listener that this button reports to.
    /// </summary>
    public IButtonListener Listener
    {
        get { return _listener; }
        set { _listener = value; }
    }

    /// <summary>
    /// Sent by GUIController when a touch begins on this button.
    /// </summary>
    protected virtual void OnButtonPressed()
    {
        if (!_isDisabled && _listener != null)
        {
            _listener.ButtonPressed(this);
        }
    }

    /// <summary>
    /// Sent by GUIController when a touch that began on this button is lifted on it: the button was clicked.
    /// </summary>
    protected virtual void OnButtonDepressed()
    {
        if (!_isDisabled && _listener != null)
        {
            _listener.ButtonUnpressed(this);
        }
    }

    /// <summary>
    /// Sent by GUIController when the touch left this button before it was lifted, so the press is dropped.
    /// </summary>
    protected virtual void OnButtonReleased()
    {
        if (!_isDisabled && _listener != null)
        {
            _listener.ButtonReleased(this);
        }
    }

    /// <summary>
    /// Lets the button report presses again and gives its sprite back its colour.
    /// </summary>
    public void enable()
    {
        if (_isDisabled)
        {
            _isDisabled = false;
            tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
            if (sprite != null)
            {
                sprite.color = _enabledColor;
            }
        }
    }

    /// <summary>
    /// Makes the button ignore presses and tints its sprite grey.
    /// </summary>
    public void disable()
    {
        if (!_isDisabled)
        {
            _isDisabled = true;
            tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
            if (sprite != null)
            {
                _enabledColor = sprite.color;
                sprite.color = _disabledColor;
            }
        }
    }

    /// <summary>
    /// Whether the button ignores presses.
    /// </summary>
    public bool isDisabled()
    {
        return _isDisabled;
    }

    /// <summary>
    /// Shows the button again after <see cref="Hide"/>: its renderers draw and its collider can be touched.
    /// </summary>
    public void Show()
    {
        SetVisible(true);
    }

    /// <summary>
    /// Hides the button: its renderers stop drawing and its collider no longer catches touches.
    /// </summary>
    public void Hide()
    {
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        foreach (Renderer buttonRenderer in GetComponentsInChildren<Renderer>())
        {
            buttonRenderer.enabled = visible;
        }

        foreach (Collider buttonCollider in GetComponentsInChildren<Collider>())
        {
            buttonCollider.enabled = visible;
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// The base of the popup menus (campaign and level pickers, game modes, game over, currency shop, matchmaking waits,
/// network errors). A popup listens to its own buttons and closes itself with <see cref="Exit"/>, telling whoever
/// waits on it through <see cref="ExitCallBack"/>.
/// </summary>
public class PopupMenuController : IButtonListener
{
    private event Action<PopupMenuController> _exitCallBack;

    /// <summary>
    /// Raised with the popup when it closes.
    /// </summary>
    public event Action<PopupMenuController> ExitCallBack
    {
        add { _exitCallBack += value; }
        remove { _exitCallBack -= value; }
    }

    /// <summary>
    /// Start this instance. Popups that set themselves up call this first.
    /// </summary>
    protected virtual void Start()
    {
    }

    /// <summary>
    /// Closes the popup: tells the ExitCallBack listeners, then destroys the popup with its buttons (its
    /// GUIController then hands input back to the menu below).
    /// </summary>
    protected virtual void Exit()
    {
        if (_exitCallBack != null)
        {
            _exitCallBack(this);
        }

        Destroy(gameObject);
    }
}

// Stand-in for Prime31's EtceteraAndroidManager: the object the native dialogs report the user's answers to, raised as static events.
using System;
using UnityEngine;

/// <summary>
/// Raises the dialog events. The native side calls these methods by name with the user's answer; here a
/// caller playing the user calls them.
/// </summary>
public class EtceteraAndroidManager : MonoBehaviour
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;
    public static event Action<string> promptFinishedWithTextEvent;
    public static event Action promptCancelledEvent;
    public static event Action<string, string> twoFieldPromptFinishedWithTextEvent;
    public static event Action twoFieldPromptCancelledEvent;

    /// <summary>An alert button was pressed; gives its label.</summary>
    public void alertButtonClicked(string positiveButton)
    {
        if (alertButtonClickedEvent != null)
            alertButtonClickedEvent(positiveButton);
    }

    /// <summary>The alert was dismissed with the back button.</summary>
    public void alertCancelled(string empty)
    {
        if (alertCancelledEvent != null)
            alertCancelledEvent();
    }

    /// <summary>The prompt was answered with this text.</summary>
    public void promptFinishedWithText(string text)
    {
        if (promptFinishedWithTextEvent != null)
            promptFinishedWithTextEvent(text);
    }

    public void promptCancelled(string empty)
    {
        if (promptCancelledEvent != null)
            promptCancelledEvent();
    }

    /// <summary>The two-field prompt was answered: both texts, joined by "|||".</summary>
    public void twoFieldPromptFinishedWithText(string text)
    {
        string[] texts = text.Split(new string[] { "|||" }, StringSplitOptions.None);
        if (twoFieldPromptFinishedWithTextEvent != null)
            twoFieldPromptFinishedWithTextEvent(texts[0], texts.Length > 1 ? texts[1] : string.Empty);
    }

    public void twoFieldPromptCancelled(string empty)
    {
        if (twoFieldPromptCancelledEvent != null)
            twoFieldPromptCancelledEvent();
    }
}

// Stand-in for Prime31's FacebookManager: the object the native Facebook session reports to, raised as static events.
using System;
using UnityEngine;

/// <summary>
/// Raises the Facebook session events. The native side calls these methods by name; here a caller playing
/// the user and Facebook calls them.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    public static event Action sessionOpenedEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action reauthorizationSucceededEvent;

    public void sessionOpened(string accessToken)
    {
        if (sessionOpenedEvent != null)
            sessionOpenedEvent();
    }

    public void loginFailed(string error)
    {
        if (loginFailedEvent != null)
            loginFailedEvent(error);
    }

    public void reauthorizationSucceeded(string empty)
    {
        if (reauthorizationSucceededEvent != null)
            reauthorizationSucceededEvent();
    }
}

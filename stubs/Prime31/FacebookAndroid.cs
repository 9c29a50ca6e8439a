// Stand-in for Prime31's Facebook Android plugin (FacebookAndroid): the native Facebook session.
using UnityEngine;

/// <summary>
/// Facebook sign-in on the device. Each call is logged; no session ever opens by itself (FacebookManager
/// reports one only when a caller playing the user and Facebook says so).
/// </summary>
public static class FacebookAndroid
{
    public static void init(bool printKeyHash)
    {
        Debug.Log("FacebookAndroid.init");
    }

    public static void loginWithPublishPermissions(string[] permissions)
    {
        Debug.Log("FacebookAndroid.loginWithPublishPermissions: " + string.Join(",", permissions));
    }

    public static void logout()
    {
        Debug.Log("FacebookAndroid.logout");
    }
}

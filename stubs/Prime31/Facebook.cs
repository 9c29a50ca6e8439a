// Stand-in for Prime31's Facebook class: the Graph API client (requests to Facebook's web service).
using System;
using UnityEngine;

/// <summary>
/// Facebook's Graph API. There is no network here: each request is logged and gets no answer; a posted image is
/// kept in Prime31.StandIn.FacebookGraph.
/// </summary>
public class Facebook
{
    public static readonly Facebook instance = new Facebook();

    public void getAppAccessToken(string appId, string appSecret, Action<string> completionHandler)
    {
        Debug.Log("Facebook.getAppAccessToken");
    }

    public void postImage(byte[] image, string message, Action<string, object> completionHandler)
    {
        Debug.Log("Facebook.postImage: " + image.Length + " bytes | " + message);
        Prime31.StandIn.FacebookGraph.PostedImages.Add(image);
    }
}

// Stand-in for Prime31's Flurry Android plugin (FlurryAndroid): sends analytics events to Flurry.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flurry analytics. Each event is logged here and sent nowhere.
/// </summary>
public static class FlurryAndroid
{
    public static void logEvent(string eventName, bool isTimed)
    {
        Debug.Log("FlurryAndroid.logEvent: " + eventName + (isTimed ? " (timed)" : string.Empty));
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> pair in parameters)
            pairs.Add(pair.Key + "=" + pair.Value);
        Debug.Log("FlurryAndroid.logEvent: " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}" + (isTimed ? " (timed)" : string.Empty));
    }
}

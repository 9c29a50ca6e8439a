using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics front: every screen logs its named events, with their parameters, through
/// Instance, which hands them to the Flurry plugin. The object is made on first use and survives
/// scene loads.
/// </summary>
public class FlurryLoggingManager : MonoBehaviour
{
    private static FlurryLoggingManager _instance = null;

    public static FlurryLoggingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject instance = new GameObject("FlurryLoggingManager");
                _instance = instance.AddComponent<FlurryLoggingManager>();
                DontDestroyOnLoad(instance);
            }
            return _instance;
        }
    }

    /// <summary>Logs an event without parameters; a timed event lasts until Flurry is told it ended.</summary>
    public void LogEvent(string eventName, bool isTimed)
    {
        FlurryAndroid.logEvent(eventName, isTimed);
    }

    /// <summary>Logs an untimed event with its parameters.</summary>
    public void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        LogEvent(eventName, parameters, false);
    }

    public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        FlurryAndroid.logEvent(eventName, parameters, isTimed);
    }
}

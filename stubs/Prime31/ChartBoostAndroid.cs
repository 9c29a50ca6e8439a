// Stand-in for Prime31's ChartBoost Android plugin (ChartBoostAndroid): interstitial and "more apps" ads.
using UnityEngine;

/// <summary>
/// Ads. Each call is logged and shows nothing; no interstitial is ever cached.
/// </summary>
public static class ChartBoostAndroid
{
    public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
    {
        Debug.Log("ChartBoostAndroid.init");
    }

    public static void cacheMoreApps()
    {
        Debug.Log("ChartBoostAndroid.cacheMoreApps");
    }

    public static bool hasCachedInterstitial(string location)
    {
        Debug.Log("ChartBoostAndroid.hasCachedInterstitial: " + location);
        return false;
    }

    public static void cacheInterstitial(string location)
    {
        Debug.Log("ChartBoostAndroid.cacheInterstitial: " + location);
    }

    public static void showInterstitial(string location)
    {
        Debug.Log("ChartBoostAndroid.showInterstitial: " + location);
    }
}

// Stand-in for the W3i (NativeX) ad plugin's manager: interstitial ads and the offer wall for free currency.
using UnityEngine;

/// <summary>
/// W3i ads. Each call is logged and shows nothing; no offer is ever completed, so no currency is awarded.
/// </summary>
public class W3iManager
{
    private static readonly W3iManager _instance = new W3iManager();

    public static W3iManager Instance
    {
        get { return _instance; }
    }

    public void ShowInterstitial()
    {
        Debug.Log("W3iManager.ShowInterstitial");
    }

    public void ShowNativeOfferWall()
    {
        Debug.Log("W3iManager.ShowNativeOfferWall");
    }
}

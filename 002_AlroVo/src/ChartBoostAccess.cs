/// <summary>
/// Static pass-through that forwards init, more-apps caching and interstitial cache, check and show
/// calls by location to ChartBoostAndroid; Init always passes true as its third argument.
/// </summary>
public class ChartBoostAccess
{
	public ChartBoostAccess ()
	{
	}
	
	public static void Init(string appId, string signature){
		ChartBoostAndroid.init(appId, signature, true);
	}
	
	public static void CacheMoreApps(){
		ChartBoostAndroid.cacheMoreApps();
	}
	
	public static bool HasInterstitial(string location){
		return ChartBoostAndroid.hasCachedInterstitial(location);
	}
	
	public static void CacheInterstitial(string location){
		ChartBoostAndroid.cacheInterstitial(location);
	}
	
	public static void ShowInterstitial(string location){
		ChartBoostAndroid.showInterstitial(location);
	}
}

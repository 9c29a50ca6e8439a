/// <summary>
/// Three ad positions, two banners and full screen, with implicit values 0, 1 and 2 in declaration
/// order.
/// </summary>
public enum FlurryAdPlacement
{
	BannerBottom,
	BannerTop,
	FullScreen
}

/// <summary>
/// Banner placement and size choices, both numbered from 1.
/// </summary>
public enum IronSourceBannerPosition {
	TOP = 1,
	BOTTOM
}

/// <summary>
/// TABLET_BANNER still holds value 4, so SMART_BANNER stays at 5.
/// </summary>
public enum IronSourceBannerSize {
	BANNER = 1,			// 320 * 50
	LARGE_BANNER,		// 320 * 90
	RECTANGLE_BANNER,	// 300 * 250
	[System.ObsoleteAttribute("TABLET_BANNER has been retired")]
	TABLET_BANNER,		// 728 * 90   (No longer available)
	SMART_BANNER,		// iPhone/Android = 320 * 50, iPad = 728 * 90
}

/*
 * Holds the RevMob placement ids used by RevMobAd.GetAdPlacement and the per-platform app id table
 * passed to RevMob.Start.
 */
using System.Collections.Generic;

public static class RevMobSettings
{
	public const string Splash = "YOUR_REVMOB_SPLASH_PLACEMENT_ID";
    public const string Loading = "YOUR_REVMOB_LOADING_PLACEMENT_ID";
    public const string Ending = "YOUR_REVMOB_ENDING_PLACEMENT_ID";

	public static readonly Dictionary<string, string> AppIds = new Dictionary<string, string> {
		{ "Android", "YOUR_REVMOB_ANDROID_APP_ID" },
		{ "IOS", "YOUR_REVMOB_IOS_APP_ID" }
	};
}

/*
 * Skips all ads on first launch, and game ads too when paid, unless forced.
 */
using UnityEngine;

public static class AdConfig
{
	public static bool IsIgnoreAd
	{
		get {
			return AppLaunch.IsFirstLaunch;
		}
	}

	public static bool IsIgnoreGameAd
	{
		get {
			return IsIgnoreAd || (!ClientSettings.ForceShowAd && TheGame.IsPaid);
		}
	}
}

/// <summary>
/// Provides the Vungle application id and security key by looking them up in the active region
/// metadata for the Vungle network.
/// </summary>
public static class VungleSettings
{
    public const string androidAppID = "YOUR_VUNGLE_ANDROID_APP_ID";
    public const string iosAppID = "YOUR_VUNGLE_IOS_APP_ID";

    public static string GetApplicationId()
    {
        return AppRegionMeta.Active.GetAdApplicationId(AdNetworkType.Vungle);
    }

    public static string GetSecurityKey()
    {
        return AppRegionMeta.Active.GetAdSecurityKey(AdNetworkType.Vungle);
    }
}

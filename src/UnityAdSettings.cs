/// <summary>
/// Resolves a Unity Ads placement name for a location from the active region metadata.
/// </summary>
public static class UnityAdSettings
{
    public static string GetPlacementName(AdLocation location, bool isIncent)
    {
        return AppRegionMeta.Active.GetAdId(AdNetworkType.Unity, location);
    }
}

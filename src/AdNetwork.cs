using UnityEngine;

/// <summary>
/// Finds the component of a network on the GlobalManager object; null before the boot or for a
/// network that has no component.
/// </summary>
public static class AdNetwork
{
    public static IAdNetwork GetAdNetwork(AdNetworkType type)
    {
        if (GlobalManager.instance == null)
        {
            return null;
        }
        GameObject go = GlobalManager.instance.gameObject;
        switch (type)
        {
            case AdNetworkType.Chartboost:
                return go.GetComponent<ChartboostAd>();
            case AdNetworkType.RevMob:
                return go.GetComponent<RevMobAd>();
            case AdNetworkType.SkyRocket:
                return go.GetComponent<SkyRocket>();
            default:
                return null;
        }
    }

    public static T GetAdNetwork<T>(AdNetworkType type) where T : class, IAdNetwork
    {
        return GetAdNetwork(type) as T;
    }
}

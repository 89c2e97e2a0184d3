// Stand-in of the Chartboost plug-in (not the SDK): init keeps the app id of the platform;
// showInterstitial answers through AdPlugins with the cache and finish events, or the fail event.
using System;
using UnityEngine;

public static class Chartboost
{
    static string appId;

    public static event Action<string> didCacheInterstitialEvent;
    public static event Action<string> didFailToCacheInterstitialEvent;
    public static event Action<string> didFinishInterstitialEvent;
    public static event Action didCacheMoreAppsEvent;
    public static event Action didFailToCacheMoreAppsEvent;
    public static event Action<string> didFinishMoreAppsEvent;

    public static void init(string iosAppId, string iosAppSignature, string androidAppId, string androidAppSignature, bool shouldRequestInterstitialsInFirstSession)
    {
        appId = Application.platform == RuntimePlatform.Android ? androidAppId : iosAppId;
    }

    public static void showInterstitial(string location)
    {
        AdPlugins.Request("Chartboost", location, appId != null,
            () => didFailToCacheInterstitialEvent?.Invoke(location),
            () => didCacheInterstitialEvent?.Invoke(location),
            () => didFinishInterstitialEvent?.Invoke("close"));
    }
}

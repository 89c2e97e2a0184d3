// Stand-in of the Burstly (SkyRocket) plug-in (not the SDK): keeps the placements and their
// targeting; showAd answers "placement|code" messages (shown 32, then hidden 16; failed 2) to every
// BurstlyCallback method of the live objects, through AdPlugins.
using System.Collections.Generic;
using UnityEngine;

public static class BurstlyAds
{
    static readonly Dictionary<string, string> zones = new Dictionary<string, string>();

    /// <summary>(host) The targeting string the game last set for each placement.</summary>
    public static readonly Dictionary<string, string> Targeting = new Dictionary<string, string>();

    public static void createInterstitialPlacement(string placementName, string appId, string zoneId)
    {
        zones[placementName] = zoneId;
    }

    public static void setTargettingParameters(string placementName, string parameters)
    {
        Targeting[placementName] = parameters;
    }

    public static void showAd(string placementName)
    {
        AdPlugins.Request("Burstly", placementName, zones.ContainsKey(placementName),
            () => Send(placementName + "|2"),
            () => Send(placementName + "|32"),
            () => Send(placementName + "|16"));
    }

    static void Send(string message)
    {
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            PlayerLoop.Call(behaviour, "BurstlyCallback", message);
        }
    }
}

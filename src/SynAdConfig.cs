using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SynAd settings; ServerSettings.Initialize sets UsingSandbox from BrivotraConfig. The ad server's
/// URLs (sandbox and production) come from the shipped BrivotraConfig file.
/// </summary>
public static class SynAdConfig
{
    public static bool UsingSandbox;

    public static bool LogEnabled;

    private static Dictionary<string, object> shippedConfig;

    /// <summary>
    /// The ad server's base URL, ending in "/", which "requests" and "events" are added to.
    /// </summary>
    public static string ServerUrl {
        get {
            if (shippedConfig == null) {
                shippedConfig = MiniJSON.Deserialize (Resources.Load<TextAsset> ("BrivotraConfig").text) as Dictionary<string, object>;
            }
            return SynAdHelper.TryGetDictionary (shippedConfig, UsingSandbox ? "synAdSandboxServer" : "synAdServer", string.Empty);
        }
    }
}

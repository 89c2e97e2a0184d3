// Stand-in part shared by the ad SDK stand-ins Chartboost, RevMob, BurstlyAds and Flurry (not any SDK):
// the native side of an ad plug-in, which answers the game on later frames. A shown ad stays on
// screen AdSeconds, then the user closes it; with Fail set every request fails instead.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdPlugins
{
    /// <summary>Seconds the native side takes to load an ad.</summary>
    public const float LoadSeconds = 0.1f;

    /// <summary>(host) Set to make every ad request fail.</summary>
    public static bool Fail;

    /// <summary>(host) Seconds a shown ad stays on screen before the user closes it.</summary>
    public static float AdSeconds = 1f;

    /// <summary>(host) What the game asked each SDK to show, e.g. "RevMob YOUR_REVMOB_LOADING_PLACEMENT_ID".</summary>
    public static readonly List<string> Shown = new List<string>();

    /// <summary>Loads the ad asked for; then, unless it fails or the SDK is not ready for it, shows it
    /// (shown may be null) and after AdSeconds closes it.</summary>
    internal static void Request(string sdk, string id, bool ready, Action failed, Action shown, Action closed)
    {
        Shown.Add(sdk + " " + id);
        bool fails = Fail || !ready;
        Later(LoadSeconds, () =>
        {
            if (fails)
            {
                failed();
                return;
            }
            shown?.Invoke();
            Later(AdSeconds, closed);
        });
    }

    static void Later(float seconds, Action answer)
    {
        PlayerLoop.timers.Add(new PlayerLoop.Timer { due = Time.time + seconds, run = answer });
    }
}

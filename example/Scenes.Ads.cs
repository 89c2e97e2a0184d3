// The host's part: the in-house ad scene that AdDisplay loads additively once an ad bundle is in.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Registers Ad_Scene1: one object whose CokeAd draws the ad art the scene holds.</summary>
    public static void AdScene()
    {
        PlayerLoop.RegisterScene("Ad_Scene1", () =>
        {
            var ad = new GameObject("Ad_Scene1").AddComponent<CokeAd>();
            ad.texture = new Texture2D(64, 48) { name = "cokead" };
        });
    }
}

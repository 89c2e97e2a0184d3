/*
 * Runs three SkyRocketPlacement components, created and set up in Start, for the splash, loading
 * and ending placements. Callers get them by placement type through GetAdPlacement, while
 * BurstlyCallback routes incoming event messages to them by placement name, so each placement sits
 * in both dictionaries. The bulk methods apply targeting parameters or caching to all three in
 * turn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SkyRocket : MonoBehaviour, IAdNetwork {

	public static SkyRocket Instance
	{
		get
		{
			return AdNetwork.GetAdNetwork(AdNetworkType.SkyRocket) as SkyRocket;
		}
	}

    private SkyRocketPlacement splash;
    private SkyRocketPlacement loading;
    private SkyRocketPlacement ending;
    private bool autoCaching;
	private Dictionary<string, SkyRocketPlacement> mappings = new Dictionary<string, SkyRocketPlacement>();
	private Dictionary<AdPlacementType, SkyRocketPlacement> newmappings = new Dictionary<AdPlacementType, SkyRocketPlacement>();

    
    #region IAdNetwork implementation
    
    public IAdPlacement GetAdPlacement(AdPlacementType placement)
    {
        // Start must have run first, and any type other than the three registered ones throws
        // KeyNotFoundException.
        return newmappings[placement];
    }
    
    #endregion
    
    void Start()
    {
        splash = gameObject.AddComponent<SkyRocketPlacement>();
        loading = gameObject.AddComponent<SkyRocketPlacement>();
        ending = gameObject.AddComponent<SkyRocketPlacement>();
        
        
        splash.Setup("splash", SkyRocketSettings.appid, SkyRocketSettings.splash);
        loading.Setup("loading", SkyRocketSettings.appid, SkyRocketSettings.loading);
        ending.Setup("ending", SkyRocketSettings.appid, SkyRocketSettings.ending);
        
        mappings.Add("splash", splash);
        mappings.Add("loading", loading);
        mappings.Add("ending", ending);

		newmappings.Add(AdPlacementType.Splash, splash);
		newmappings.Add(AdPlacementType.Loading, loading);
		newmappings.Add(AdPlacementType.Ending, ending);
    }

    public void UpdateAllPlacementTargetingParams (params string[] parametersString) {
        splash.UpdateTargetingParameters(parametersString);
        loading.UpdateTargetingParameters(parametersString);
        ending.UpdateTargetingParameters(parametersString);
    }

    public void CacheAllAds (bool forceReCache) {
        splash.CacheAd(forceReCache);
        loading.CacheAd(forceReCache);
        ending.CacheAd(forceReCache);
    }

    public void BurstlyCallback(string message) {
        // Expects "name|code": for example, "loading|3" sets event 3 on the loading placement, and
        // fields past the second are ignored.
        string[] values = message.Split(new char[]{'|'});
        if (values.Length >= 2) {
            string placement = values[0];
            string ev = values[1];

            int evcode = 0;
            // If ev is not an integer, TryParse leaves evcode at 0, so event 0 is sent; messages
            // with fewer than two fields or an unknown name do nothing.
            int.TryParse(ev, out evcode);

            SkyRocketEvent evType = (SkyRocketEvent) evcode;

            if (mappings.ContainsKey(placement)) {
                mappings[placement].SetEvent(evType);
            }
        }
    }
}

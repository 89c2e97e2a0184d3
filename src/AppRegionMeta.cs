using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The app regions and each region's data, from Resources/AppRegionMeta.json. The user region is
/// the device's country; the app region is the one listing that country, else the default.
/// </summary>
public class AppRegionMeta
{
    public string id;
    public string[] countries;
    /// <summary>
    /// The region's ids with the outside ad networks: per network, "applicationId", "securityKey"
    /// and the ad id of each AdLocation by its name.
    /// </summary>
    public Dictionary<AdNetworkType, Dictionary<string, string>> adIds;

    private class RegionFile
    {
        public string defaultRegionId;
        public List<AppRegionMeta> regions;
    }

    private static RegionFile regionFile;

    private static RegionFile Regions
    {
        get
        {
            if (regionFile == null)
            {
                regionFile = JsonConvert.DeserializeObject<RegionFile>(Resources.Load<TextAsset>("AppRegionMeta").text);
            }
            return regionFile;
        }
    }

    /// <summary>
    /// The selected region's data; the default region's when no region has that id.
    /// </summary>
    public static AppRegionMeta Active
    {
        get
        {
            string selected = SelectedAppRegionId;
            AppRegionMeta fallback = null;
            foreach (AppRegionMeta region in Regions.regions)
            {
                if (region.id == selected)
                {
                    return region;
                }
                if (region.id == Regions.defaultRegionId)
                {
                    fallback = region;
                }
            }
            return fallback;
        }
    }

    public static string DetectedUserRegionId
    {
        get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
    }

    public static string DetectedAppRegionId
    {
        get
        {
            string userRegionId = DetectedUserRegionId;
            foreach (AppRegionMeta region in Regions.regions)
            {
                if (Array.IndexOf(region.countries, userRegionId) >= 0)
                {
                    return region.id;
                }
            }
            return Regions.defaultRegionId;
        }
    }

    /// <summary>
    /// BrivotraConfig.forceRegion when set, else the detected app region.
    /// </summary>
    public static string SelectedAppRegionId
    {
        get
        {
            string forced = BrivotraConfig.Instance.forceRegion;
            return string.IsNullOrEmpty(forced) ? DetectedAppRegionId : forced;
        }
    }

    public string GetAdApplicationId(AdNetworkType type)
    {
        return GetAdValue(type, "applicationId");
    }

    public string GetAdSecurityKey(AdNetworkType type)
    {
        return GetAdValue(type, "securityKey");
    }

    /// <summary>
    /// Null when the region has no ad of that network at that location.
    /// </summary>
    public string GetAdId(AdNetworkType type, AdLocation location)
    {
        return GetAdValue(type, location.ToString());
    }

    private string GetAdValue(AdNetworkType type, string key)
    {
        Dictionary<string, string> ids;
        string value;
        if (adIds != null && adIds.TryGetValue(type, out ids) && ids.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }
}

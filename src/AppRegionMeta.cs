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
}

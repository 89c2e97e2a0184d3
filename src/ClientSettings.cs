using System.IO;
using UnityEngine;

/// <summary>
/// Client-side switches and paths. The switches start open.
/// </summary>
public static class ClientSettings
{
    public static bool IsAccountCanPlayBeta = true;
    public static bool IsShoppingEnabled = true;

    public static string SupportMessage
    {
        get { return "If this keeps happening, please contact support and quote the code above (version " + SoftwareVersion.CurrentVersionString + ")."; }
    }

    public static string CacheAdAssetsLocation
    {
        get { return Path.Combine(Application.persistentDataPath, "AdAssets"); }
    }

    /// <summary>
    /// file:// URL for a local path, for loading it through WWW.
    /// </summary>
    public static string CreateFileUrl(string path)
    {
        return "file://" + Path.GetFullPath(path);
    }
}

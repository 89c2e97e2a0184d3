using System.IO;
using UnityEngine;

/// <summary>
/// The download cache: a folder under persistentDataPath that relative cache paths point into.
/// </summary>
public static class MeldaniaCache
{
    public static string Root
    {
        get { return Path.Combine(Application.persistentDataPath, "MeldaniaCache"); }
    }

    public static string GetFullCachePath(string relativePath)
    {
        return Path.Combine(Root, relativePath);
    }

    public static string GetAbsoluteCacheUri(string relativePath)
    {
        return ClientSettings.CreateFileUrl(GetFullCachePath(relativePath));
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Download
{
    /// <summary>
    /// Fetches a URL (file:// reads a local file); noCache asks caches on the way for a fresh copy.
    /// </summary>
    public static FileManagerTransaction GenericDownload(string url, bool noCache, Action<FileManagerTransaction> callback)
    {
        return new FileManagerTransaction(Instruction(url, noCache), null, callback);
    }

    /// <summary>
    /// Fetches a URL into folder/fileName. Without overwrite an existing file is read instead of
    /// fetching again.
    /// </summary>
    public static FileManagerTransaction GenericDownloadWithCache(string fileName, string folder, string url, bool noCache, bool overwrite, Action<FileManagerTransaction> callback)
    {
        string path = Path.Combine(folder, fileName);
        IOInstruction instruction = Instruction(overwrite || !File.Exists(path) ? url : null, noCache);
        return new FileManagerTransaction(instruction, path, callback);
    }

    private static IOInstruction Instruction(string url, bool noCache)
    {
        IOInstruction instruction = new IOInstruction();
        instruction.absoluteUri = url;
        if (noCache)
        {
            instruction.wwwHeaders = new Dictionary<string, string> { { "Cache-Control", "no-cache" } };
        }
        return instruction;
    }

    /// <summary>
    /// Where ProfilePicture keeps the signed-in user's picture.
    /// </summary>
    public static string FacebookProfilePictureCacheFolder
    {
        get { return Path.Combine(Application.persistentDataPath, "FacebookProfilePicture"); }
    }

    /// <summary>
    /// Forgets the cached pictures, so the next UpdateUI fetches the current user's.
    /// </summary>
    public static void DeleteFacebookProfilePictureCache()
    {
        foreach (string file in FileIOHelper.GetFiles(FacebookProfilePictureCacheFolder, null))
        {
            FileIOHelper.Delete(file);
        }
    }
}

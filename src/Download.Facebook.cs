using System.IO;
using UnityEngine;

public static partial class Download
{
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

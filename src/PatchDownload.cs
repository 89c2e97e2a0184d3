using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Steps of a patch download. CheckPatchFromServer covers the hash and the file list, so file
/// sizes are counted while in it.
/// </summary>
public enum PatchDownloadState
{
    Idle,
    CheckPatchFromServer,
    DownloadPatchFiles,
    WriteManifest,
    Complete,
}

/// <summary>
/// How the last step ended: None while it runs.
/// </summary>
public enum PatchDownloadResult
{
    None,
    Success,
    AlreadyUpToDate,
    Failed,
}

/// <summary>
/// One file of a patch: its path below the space and its size in bytes.
/// </summary>
public class PatchFileInfo
{
    public string path;
    public int size;
}

/// <summary>
/// The JSON the patch server answers.
/// </summary>
public static class PatchJSON
{
    /// <summary>
    /// The space's hash file: the current patch version and the hash naming its file list.
    /// </summary>
    public class HashData
    {
        public int patchVersion;
        public string hash;
    }

    /// <summary>
    /// The reply itself, or the value under key, as T; null when the reply is no ok JSON of that
    /// shape.
    /// </summary>
    public static T Parse<T>(string text, string key) where T : class
    {
        try
        {
            JObject reply = JObject.Parse(text);
            if (reply.Value<bool?>("ok") != true)
                return null;
            JToken value = key == null ? reply : reply[key];
            return value == null ? null : value.ToObject<T>();
        }
        catch (JsonException)
        {
            return null;
        }
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// What UnityIO.Load does: with absoluteUri it fetches that URI (POSTing wwwBody as JSON when set)
/// and, with relativeCachePath too, writes the result into the cache; without absoluteUri it reads
/// the cached file. A positive expectedCacheSize must match the fetched size.
/// </summary>
public class IOInstruction
{
    public string absoluteUri;
    public string relativeCachePath;
    public long expectedCacheSize;
    public Dictionary<string, string> wwwHeaders;
    public Dictionary<string, string> wwwBody;
    public Action<IOJob> callback;
}

/*
 * Registers a fixed table of file servers in a dictionary that the static constructor fills once.
 * Each entry names the S3 buckets for audio, graphic, sequence and level content. Lookups by
 * FileServerId go through GetFileServerInfo, which returns null for ids that were never
 * registered.
 */
using Meldania.Engine;
using System.Collections.Generic;

public class FileServerInfo
{
    public FileServerId id;
    public string name;
    public string s3bucket_audio;
    public string s3bucket_graphic;
    public string s3bucket_sequence;
    public string s3bucket_level;
}

public static class FileServers
{
    private static Dictionary<FileServerId, FileServerInfo> fileServers;

    static FileServers()
    {
        fileServers = new Dictionary<FileServerId, FileServerInfo>();

        // The TH entries use separate buckets per content type and no level bucket, so
        // s3bucket_level is null for all three.
        Add(FileServerId.TH_PRODUCTION, "TH Production FS", "brivotra-production-audio", "brivotra-production-graphic", "brivotra-production-sequence", null);
        Add(FileServerId.TH_SANDBOX, "TH Sandbox FS", "brivotra-sandbox-audio", "brivotra-sandbox-graphic", "brivotra-sandbox-sequence", null);
        Add(FileServerId.TH_EDITOR, "TH Editor FS", "brivotra-editor-audio", "brivotra-editor-graphic", "brivotra-editor-sequence", null);

        // Every other region stores all four content types in one bucket, using the single-bucket
        // Add overload.
        Add(FileServerId.TV_PRODUCTION, "TV Production FS", "levelcontents-tvproduction");
        Add(FileServerId.TV_SANDBOX, "TV Sandbox FS", "levelcontents-tvsandbox");
        Add(FileServerId.TV_DEV, "TV Development FS", "levelcontents-tvdev");
        Add(FileServerId.TV_EDITOR, "TV Editor FS", "levelcontents-tveditor");

        Add(FileServerId.CS_PRODUCTION, "CS Production FS", "levelcontents-csproduction");
        Add(FileServerId.CS_SANDBOX, "CS Sandbox FS", "levelcontents-cssandbox");
        Add(FileServerId.CS_DEV, "CS Development FS", "levelcontents-csdev");
        Add(FileServerId.CS_EDITOR, "CS Editor FS", "levelcontents-cseditor");

        Add(FileServerId.G_PRODUCTION, "G Production FS", "levelcontents-gproduction");
        Add(FileServerId.G_SANDBOX, "G Sandbox FS", "levelcontents-gsandbox");
        Add(FileServerId.G_DEV, "G Development FS", "levelcontents-gdev");
        Add(FileServerId.G_EDITOR, "G Editor FS", "levelcontents-geditor");
    }

    /// <summary>
    /// Copies one bucket name into all four fields; for example, levelcontents-tvdev becomes the
    /// audio, graphic, sequence and level bucket of TV_DEV.
    /// </summary>
    private static void Add(FileServerId id, string name, string s3bucket)
    {
        Add(id, name, s3bucket, s3bucket, s3bucket, s3bucket);
    }

    private static void Add(FileServerId id, string name, string s3bucket_audio, string s3bucket_graphic, string s3bucket_sequence, string s3bucket_level)
    {
        FileServerInfo fileServerInfo = new FileServerInfo()
        {
            id = id,
            name = name,
            s3bucket_audio = s3bucket_audio,
            s3bucket_graphic = s3bucket_graphic,
            s3bucket_sequence = s3bucket_sequence,
            s3bucket_level = s3bucket_level
        };
        // Dictionary.Add throws on a duplicate key, so registering the same FileServerId twice
        // makes the static constructor fail.
        fileServers.Add(id, fileServerInfo);
    }

    public static FileServerInfo GetFileServerInfo(FileServerId fileServerId)
    {
        // The ContainsKey check keeps the indexer from throwing KeyNotFoundException for an
        // unregistered id.
        if (fileServers.ContainsKey(fileServerId))
            return fileServers[fileServerId];

        return null;
    }
}

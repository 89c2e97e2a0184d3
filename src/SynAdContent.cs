/*
 * Holds one downloadable file of an ad creative: its id, source URL, expected byte size, version
 * and string metadata, parsed from a JSON object whose keys are listed in SynAdContentKey. The
 * cache path is the parent creative's folder plus contentId, "_", the version and the URL's
 * extension, and a cached file counts as present only when its size equals fileSize. Cache starts
 * a download job into that path and Load reads the cached file back as a WWW; neither starts a job
 * when the creative id or file name could leave its folder. parentCreative must be set
 * (SynAdCreative.AddContent does this) before any cache member is read, and after Dispose, Cache
 * and Load return without acting.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Meldania;
using Meldania.Engine;

public class SynAdContent
{
    /// <summary>
    /// Owning creative; its RelativeCacheFolder is the base of every cache path here.
    /// </summary>
    public SynAdCreative parentCreative;

    public string contentId;
    public string fileURL;
    /// <summary>
    /// Expected byte count; CacheExist compares the file on disk against it, and Cache passes it as
    /// the expected download size.
    /// </summary>
    public long fileSize;
    public Dictionary<string, string> metaData;

    /// <summary>
    /// Part of FileName, so a new version gets a new cache file and DeleteInvalidCaches removes the
    /// older ones.
    /// </summary>
    public int fileVersion;

    public SynAdContent ()
    {

    }

    public string SerializeToJson ()
    {
        return null;
    }

    public void DeserializeFromJson (string jsonString)
    {
        Dictionary<string, object> decodedResult;
        // Text that fails to parse falls back to an empty dictionary, so every field below takes
        // its default.
        try {
            decodedResult = MiniJSON.Deserialize (jsonString) as Dictionary<string, object>;
        } catch (Exception) {
            decodedResult = new Dictionary<string, object> ();
        }

        contentId = SynAdHelper.TryGetDictionary (decodedResult, SynAdContentKey.contentId, (string)null);
        fileURL = SynAdHelper.TryGetDictionary (decodedResult, SynAdContentKey.fileURL, (string)null);
        fileSize = SynAdHelper.TryGetDictionary (decodedResult, SynAdContentKey.fileSize, (long)0);
		// Fetched as long to match the default's type, then narrowed to int.
		fileVersion = (int)SynAdHelper.TryGetDictionary (decodedResult, SynAdContentKey.fileVersion, (long)0);

        var metains = SynAdHelper.TryGetDictionary (decodedResult, SynAdContentKey.metaData, (Dictionary<string, object>)null);
        // metaData stays null when the lookup returns null.
        if (metains != null) {
            this.metaData = new Dictionary<string, string> ();
            foreach (var entry in metains) {
                // Meta values of any JSON type become strings through ToString, so numbers arrive
                // as text such as "3"; a null stays null.
                this.metaData.Add (entry.Key, entry.Value != null ? entry.Value.ToString () : null);
            }
        }
    }


    #region Cache management
    public bool ShouldCache {
        get{ 
            return true;
        }
    }

    public string FileName {
        get {
            // Example: contentId "55555515", version 3 and a URL ending ".mp4" give
            // "55555515_3.mp4".
            return contentId + "_" + fileVersion + FileExtension;
        }
    }

    public string FileExtension {
        get { 
            // Path.GetExtension keeps everything after the last dot, so a query string is cut at
            // the first '?': ".jpg?w=2" becomes ".jpg".
            return Path.GetExtension (fileURL).Split (new char[]{ '?' }) [0];
        }
    }

    public string RelativeCacheFolder {
        get
        { 
            return parentCreative.RelativeCacheFolder;
        }
    }

    public string RelativeCachePath {
        get
        { 
            // The folder ends with "/", so plain concatenation yields
            // "SynAdCache/Contents/<creative id>/<FileName>".
            return RelativeCacheFolder + FileName;
        }
    }

    public string AbsoluteCacheUri {
        get { 
            return MeldaniaCache.GetAbsoluteCacheUri (RelativeCachePath);
        }
    }

    public string AbsoluteCacheFolder {
        get {
            return MeldaniaCache.GetFullCachePath (RelativeCacheFolder);
        }
    }

    public string AbsoluteCachePath {
        get {
            return MeldaniaCache.GetFullCachePath (RelativeCachePath);
        }
    }

    /// <summary>
    /// A partial or outdated file whose size differs from fileSize counts as missing, so Cache
    /// downloads it again.
    /// </summary>
    public bool CacheExist {
        get { 
            if (!FileIOHelper.FileExists (AbsoluteCachePath)) {
                return false;
            }

            if (FileIOHelper.GetFileSize (AbsoluteCachePath) != fileSize) {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Null or empty passes; ".", "..", and any name with an invalid file-name character, slash or
    /// backslash fail, so joining the name to a folder cannot leave that folder.
    /// </summary>
    private static bool IsSinglePathSegment (string name)
    {
        if (string.IsNullOrEmpty (name))
            return true;
        if (name == "." || name == "..")
            return false;
        return name.IndexOfAny (Path.GetInvalidFileNameChars ()) < 0
        && name.IndexOf ('/') < 0 && name.IndexOf ('\\') < 0;
    }

    /// <summary>
    /// Checks both the creative id that names the folder and this file's name; without a parent it
    /// fails, which also keeps the cache members from being read with a null parent.
    /// </summary>
    private bool CachePathStaysInFolder ()
    {
        return parentCreative != null
        && IsSinglePathSegment (parentCreative.CreativeId)
        && IsSinglePathSegment (FileName);
    }

    public void DeleteInvalidCaches ()
    {
        if (!CachePathStaysInFolder ())
            return;

        // Every file named this contentId, "_" and a version except the current version's name is
        // deleted, which removes old versions.
        var files = FileIOHelper.GetFiles (AbsoluteCacheFolder, contentId + "_*");
        foreach (var file in files) {
            if (Path.GetFileName (file) != FileName)
                FileIOHelper.Delete (file);
        }
    }
    #endregion


    #region Processing

    /// <summary>
    /// Returns at once when disposed, when the path check fails, when a file of the right size is
    /// present, or while a download runs; otherwise starts one job that writes to
    /// RelativeCachePath.
    /// </summary>
    public void Cache ()
    {
        if (_isDisposed)
            return;

        if (!CachePathStaysInFolder ())
            return;

        if (CacheExist) {
            return;
        }

        if (IsCaching) {
            return;
        }

        IOInstruction instruction = new IOInstruction ();
        instruction.absoluteUri = fileURL;
        instruction.relativeCachePath = RelativeCachePath;
        instruction.expectedCacheSize = fileSize;
        instruction.callback = (IOJob j) =>
        {
            if (j.IsDoneSuccess) {
                // Cache success
            } else if (j.IsDoneFailure){
                // Cache fail
            }
            // Clearing cacheJob on either outcome is what ends IsCaching, which the creative and
            // the cacher poll; a failed download is retried by calling Cache again.
            this.cacheJob = null;
        };
        cacheJob = UnityIO.Load (instruction);

    }

    /// <summary>
    /// Reads the cached file, not fileURL, since the instruction gets only the relative cache path;
    /// the callback receives the WWW or null, and is never called after Dispose.
    /// </summary>
    public void Load (Action<WWW> callback)
    {
        if (_isDisposed)
            return;

        if (!CachePathStaysInFolder ()) {
            callback (null);
            return;
        }

        // A finished successful job is reused, so repeat calls get the same WWW without reading
        // the file again.
        if (IsLoaded) {
            callback (loadJob.Asset as WWW);
            return;
        }

        // A second Load while the first is still running gets null at once instead of joining the
        // job; one after a failed job starts a new one.
        if (!IsLoading) {
            IOInstruction instruction = new IOInstruction ();
            instruction.relativeCachePath = RelativeCachePath;
            instruction.callback = (j) =>
            {
                if (j.IsDoneSuccess) {
                    callback (loadJob.Asset as WWW);
                }else{
                    callback(null);
                }
            };
            loadJob = UnityIO.Load (instruction);
        } else {
            callback (null);
        }

    }

    IOJob cacheJob;
    IOJob loadJob;

    public bool IsCaching{ 
        get{ 
            return cacheJob != null;
        }
    }

    public bool IsLoading{
        get{
            // A finished job, successful or not, doesn't count, which lets Load start again after
            // a failure.
            return loadJob != null && !loadJob.IsDone;
        }
    }

    public bool IsLoaded{
        get{
            return loadJob != null && loadJob.IsDoneSuccess;
        }
    }

    public void AbortCache ()
    {
        // Nulling the job makes IsCaching false, so the next Cache may start a fresh download.
        if (IsCaching) {
            cacheJob.Abort ();
            cacheJob = null;
        }

    }

    public void AbortLoad ()
    {
        // Only an unfinished load is aborted; a finished loadJob stays, so IsLoaded keeps its
        // value.
        if (IsLoading) {
            loadJob.Abort ();
            loadJob = null;
        }
    }

    #endregion
    bool _isDisposed;

    /// <summary>
    /// A second call returns at once; contentId and fileVersion are kept while the parent link, URL
    /// and size are cleared.
    /// </summary>
    public void Dispose ()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        AbortCache ();
        AbortLoad ();

        parentCreative = null;
        fileURL = null;
        fileSize = 0;

        if (metaData != null) {
            metaData.Clear ();
            metaData = null;
        }
    }
}

/// <summary>
/// JSON keys read by DeserializeFromJson.
/// </summary>
public class SynAdContentKey
{
    public const string contentId = "conid";
    public const string fileURL = "url";
    public const string fileSize = "size";
    public const string fileVersion = "v";
    public const string metaData = "meta";
}

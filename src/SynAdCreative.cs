/*
 * One ad creative parsed from a server JSON object: its id, server targeting, string metadata and
 * the SynAdContent files it owns. Each content is attached through AddContent so its cache path
 * falls under this creative's folder, which CreativeId names. Cache starts downloads for all
 * contents, IsCaching and IsReady report their combined state, and CacheExecutionCount with
 * ShouldRetryCache and IsFailToCache lets SynAdCreativeCacher retry a creative a bounded number of
 * times. Dispose tears down targeting, metadata and every content, after which ShouldRetryCache is
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Meldania.Engine;

public class SynAdCreative
{
    /// <summary>
    /// Names the cache folder, so DeleteInvalidCaches and the contents' path checks require it to
    /// be a single path segment.
    /// </summary>
    public string CreativeId{ get; private set; }

    public SynAdTargeting ServerTargeting{ get; private set; }

    public Dictionary<string, string> MetaData{ get; private set; }

    /// <summary>
    /// Null until parsed or set; IsReady treats null as not ready but an empty list as ready.
    /// </summary>
    public List<SynAdContent> Contents{ get; private set; }

    public int scanOrder;

    #region Serialization

    public string SerializeToJson ()
    {
        return null;
    }

    public void DeserializeFromJson (string jsonString)
    {       
        Dictionary<string, object> decodedResult;
        // Unparseable text falls back to an empty dictionary, leaving defaults below.
        try {
            decodedResult = MiniJSON.Deserialize (jsonString) as Dictionary<string, object>;
        } catch (Exception) {
            decodedResult = new Dictionary<string, object> ();
        }

        // A missing id becomes an empty string rather than null.
        CreativeId = SynAdHelper.TryGetDictionary (decodedResult, SynAdCreativeKey.CreativeId, string.Empty);

        // New ad from server has no client target
        ServerTargeting = new SynAdTargeting ();
        // The nested targeting object is serialized back to text because
        // SynAdTargeting.DeserializeFromJson takes JSON; without the key the targeting keeps its
        // defaults, and AssertServer runs either way.
        var st = SynAdHelper.TryGetDictionary (decodedResult, SynAdCreativeKey.ServerTargeting, (Dictionary<string, object>)null);
        if (st != null) {
            ServerTargeting.DeserializeFromJson (MiniJSON.Serialize (st));
        }
        ServerTargeting.AssertServer ();

        var metains = SynAdHelper.TryGetDictionary (decodedResult, SynAdCreativeKey.MetaData, (Dictionary<string, object>)null);
        if (metains != null) {
            this.MetaData = new Dictionary<string, string> ();
            foreach (var entry in metains) {
                // Values of any JSON type are stored through ToString; a null stays null.
                this.MetaData.Add (entry.Key, entry.Value != null ? entry.Value.ToString () : null);
            }
        }

        // Each array entry is re-serialized, parsed by SynAdContent and attached with AddContent;
        // Contents stays null when the lookup returns null.
        var contents = SynAdHelper.TryGetDictionary (decodedResult, SynAdCreativeKey.Contents, (List<object>)null);
        if (contents != null) {
            this.Contents = new List<SynAdContent> ();
            foreach (object contentEntry in contents) {
                var newContent = new SynAdContent ();
                newContent.DeserializeFromJson (MiniJSON.Serialize (contentEntry));
                AddContent (newContent);
            }
        }
    }
    #endregion

    #region File mockup
    /// <summary>
    /// Builds a fixed interstitial image creative in code with one content, going through
    /// AddContent so the parent link is set.
    /// </summary>
    private void TestImageAd ()
    {        
        CreativeId = "XXYYZZ";

        ServerTargeting = new SynAdTargeting ();
        ServerTargeting.CreativeFormat = SynAdCreativeFormat.InterstitialImage;
        ServerTargeting.AssertServer ();

        Contents = new List<SynAdContent> ();

        {             
            var newContent = new SynAdContent ();

            newContent.contentId = "112233";
            newContent.fileURL = "http://cartoon.mthai.com/board/uploads/2010/11/24/45117-attachment.jpg";
            newContent.fileSize = 197295;
            newContent.metaData = new Dictionary<string, string> ();
            newContent.metaData.Add ("vidskip", "3"); // Skip count down

            AddContent (newContent);
        }
    }

    /// <summary>
    /// Builds a fixed skippable video creative with a click URL in its metadata and two contents of
    /// different versions.
    /// </summary>
    private void TestVideoAd ()
    {
        CreativeId = "AABBCC";

        // Demonstrate click action url
        MetaData = new Dictionary<string, string> ();
        MetaData.Add ("url", "googlechrome://www.google.com");

        ServerTargeting = new SynAdTargeting ();
        ServerTargeting.CreativeFormat = SynAdCreativeFormat.InterstitialVideo;
        ServerTargeting.VideoBehaviour = SynAdVideoBehaviour.Skippable;
        ServerTargeting.PlacementIds.Add ("yolo");
        ServerTargeting.AssertServer ();

        Contents = new List<SynAdContent> ();

        {             
            var newContent = new SynAdContent ();

            newContent.contentId = "55555515";
            newContent.fileURL = "https://media.example/ad-test/Sample+30-Second+Commercial.mp4";
            newContent.fileSize = 1583874;
            newContent.fileVersion = 3;
            newContent.metaData = new Dictionary<string, string> ();
            newContent.metaData.Add ("vidskip", "3"); // Skip count down

            var newContent2 = new SynAdContent ();

            newContent2.contentId = "112233";
            newContent2.fileURL = "http://cartoon.mthai.com/board/uploads/2010/11/24/45117-attachment.jpg";
            newContent2.fileSize = 197295;
            newContent2.fileVersion = 0;
            newContent2.metaData = new Dictionary<string, string> ();
            newContent2.metaData.Add ("vidskip", "3"); // Skip count down

            AddContent (newContent);
            AddContent (newContent2);
        }
    }

    /// <summary>
    /// Builds a fixed native image creative with one content and no metadata.
    /// </summary>
    private void TestNativeImageAd ()
    {        
        CreativeId = "XXYYZZ";

        ServerTargeting = new SynAdTargeting ();
        ServerTargeting.CreativeFormat = SynAdCreativeFormat.NativeImage;
        ServerTargeting.AssertServer ();

        Contents = new List<SynAdContent> ();

        {             
            var newContent = new SynAdContent ();

            newContent.contentId = "112233";
            newContent.fileURL = "http://cartoon.mthai.com/board/uploads/2010/11/24/45117-attachment.jpg";
            newContent.fileSize = 197295;
            newContent.fileVersion = 0;

            AddContent (newContent);
        }
    }
    #endregion

    #region Cache management
    /// <summary>
    /// Absolute folder path of its contents
    /// </summary>
    public string AbsoluteCacheFolder {
        get { 
            return MeldaniaCache.GetFullCachePath (RelativeCacheFolder);
        }
    }

    public string RelativeCacheFolder {
        get {
            // Example: CreativeId "AABBCC" gives "SynAdCache/Contents/AABBCC/"; the trailing slash
            // lets each content append its FileName.
            return "SynAdCache/Contents/" + CreativeId + "/";
        }
    }

    public bool IsNativeAd {
        get {
            // Reads ServerTargeting, so it must not be read after Dispose has set it to null.
            return ServerTargeting.CreativeFormat == SynAdCreativeFormat.NativeImage
            || ServerTargeting.CreativeFormat == SynAdCreativeFormat.NativeVideo;
        }
    }

    private void AddContent (SynAdContent newContent)
    {
        // Make sure that target is not swapped
        newContent.parentCreative = this;
        // Contents must already exist; every caller creates the list first.
        this.Contents.Add (newContent);
    }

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
    /// Deletes each file in the creative folder whose name doesn't begin with a current content id,
    /// then lets every content remove its other versions; returns first when the id could leave the
    /// cache root.
    /// </summary>
    private void DeleteInvalidCaches ()
    {
        if (!IsSinglePathSegment (CreativeId))
            return;

        var files = FileIOHelper.GetFiles (AbsoluteCacheFolder, null);
        foreach (var file in files) {
            string name = Path.GetFileName (file);
            bool isExist = false;
            if (Contents != null) {
                foreach (var con in Contents) {
                    if (name.StartsWith (con.contentId)) {
                        isExist = true;
                        break;
                    }
                }
            }

            if (!isExist)
                FileIOHelper.Delete (file);
        }

        if (Contents != null) {
            foreach (var con in Contents) {
                con.DeleteInvalidCaches ();
            }
        }
    }
    #endregion

    #region Processing

    /// <summary>
    /// True only when each content has a file of its expected size; an empty list is ready because
    /// nothing needs downloading.
    /// </summary>
    public bool IsReady{
        get{
            if (Contents == null)
                return false;

            if (Contents.Count == 0)
                return true;
            
            for (int i = 0; i < Contents.Count; i++) {
                if (!Contents [i].CacheExist)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// True while any content has a download job running.
    /// </summary>
    public bool IsCaching{ 
        get{
            if (Contents == null)
                return false;
            
            if (Contents.Count == 0)
                return false;
            
            for (int i = 0; i < Contents.Count; i++) {
                if (Contents [i].IsCaching)
                    return true;
            }

            return false;
        }
    }

    public bool IsFailToCache {
        get{ 
            // Example: after the third run ShouldRetryCache is false, so a creative still not
            // ready reports failure; after one or two runs it does not.
            return CacheExecutionCount >= 1 && !ShouldRetryCache && !IsReady;
        }
    }

    public bool ShouldRetryCache {
        get{
            // Counts 1 and 2 allow a retry, so through the cacher's requeue path Cache runs at
            // most three times.
            return !IsDisposed && CacheExecutionCount >= 1 && CacheExecutionCount <= 2;
        }
    }

    public int CacheExecutionCount{ get; private set; }

    /// <summary>
    /// Skips while any download runs, when everything is present, or with no contents; otherwise
    /// calls Cache on each content, which itself skips files already present or downloading.
    /// </summary>
    public void Cache ()
    {
        if (IsCaching)
            return;

        if (IsReady)
            return;

        if (Contents == null || Contents.Count == 0)
            return;

        for (int i = 0; i < Contents.Count; i++) {
            Contents [i].Cache ();
        }

        // Counted even when every content returned early, so retries still run out.
        CacheExecutionCount++;
    }

    /// <summary>
    /// Aborts only contents still downloading; CacheExecutionCount is unchanged, so an aborted run
    /// still counts toward the retry limit.
    /// </summary>
    public void Abort ()
    {
        if (!IsCaching)
            return;
        
        if (Contents == null || Contents.Count == 0)
            return;
        
        for (int i = 0; i < Contents.Count; i++) {
            if (Contents [i].IsCaching) {                
                Contents [i].AbortCache ();
            }
        }
    }
    #endregion

    #region Disposal

    bool _isDisposed;

    public bool IsDisposed {
        get { 
            return _isDisposed;
        }
    }

    /// <summary>
    /// Contents are disposed before the list is cleared; IsDisposed then makes the cacher discard
    /// this creative.
    /// </summary>
    public void Dispose ()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        CreativeId = null;

        if (ServerTargeting != null) {
            ServerTargeting.Dispose ();
            ServerTargeting = null;
        }

        if (MetaData != null) {
            MetaData.Clear ();
            MetaData = null;
        }

        if (Contents != null) {
            foreach (var c in Contents) {
                c.Dispose ();
            }
            Contents.Clear ();
        }
        Contents = null;
    }
    #endregion
}

/// <summary>
/// JSON keys read by DeserializeFromJson.
/// </summary>
public class SynAdCreativeKey
{
    public const string CreativeId = "cid";
    public const string ServerTargeting = "st";
    public const string MetaData = "meta";
    public const string Contents = "con";
}

/// <summary>
/// Keys looked up in creative and content metadata; the mockups use the video skip and click URL
/// keys.
/// </summary>
public class SynAdCreativeMetaKey
{
    public const string VideoSkipCountDown = "vidskip";
    public const string ImageSkipCountDown = "imgskip";
    public const string ImageAutoCloseCountDown = "autoclose";
    public const string ExternalAdUrl = "url";
    public const string AdLabel = "label";
    public const string AdFacebookOpenGraphId = "fbogid";
    public const string HideVideoURL = "vid_hideurl";

    public const string SeeMoreText = "seemore_text";
    public const string SkipInText = "skipin_text";
    public const string EndInText = "endin_text";
    public const string SkipNowText = "skip_text";
    public const string SecondsText = "second_text";
}

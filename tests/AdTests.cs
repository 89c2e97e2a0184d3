/*
 * Checks the ad pipeline end to end against the test server. Booting creates AdHub, whose splash
 * buffer asks the server for a suggested ad, downloads its bundle into the ad cache and becomes
 * ready, and whose loading pool fetches several ads and reports the ones consumed. Boot records
 * how many asks and reports the server already logged, so each test counts only its own requests
 * from those baselines. Screen size, dpi and the file server address are saved and restored on
 * Dispose, because tests change them to pick a phone or tablet bundle or to make asks or downloads
 * fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class AdTests : EngineTest
{
    /// <summary>
    /// Upper bound, in simulated seconds, for RunUntil waits that depend on the server or a
    /// download. A test fails only if the condition never holds within it.
    /// </summary>
    const float Network = 600f;
    /// <summary>
    /// Captured once when the class is loaded, so it holds the address in force before any test
    /// changed it.
    /// </summary>
    static readonly string fileServer = AdScripts.FileServer;
    readonly float dpi = Screen.dpi;
    readonly int width = Screen.width, height = Screen.height;

    public override void Dispose()
    {
        AdScripts.FileServer = fileServer;
        Screen.dpi = dpi;
        Screen.width = width;
        Screen.height = height;
        base.Dispose();
    }

    /// <summary>
    /// Server log counts taken at the end of Boot. The logs are static and shared across tests, so
    /// assertions add to these numbers instead of assuming the logs are empty.
    /// </summary>
    static int asks, reports;

    // Boots the game (GlobalManager adds AdHub) and waits for the synced account and AdHub.Instance.
    static void Boot()
    {
        TestServer.Start();
        // Clearing the resolved endpoint and account id makes the wait below see a fresh resolve
        // and sync rather than values left by an earlier test.
        ServerSettings.ResolvedServerEndPoint[0] = AccountPortal.CurrentAccountID = null;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => AccountPortal.CurrentAccountID != null && !AccountSync.IsTransactioning && AdHub.Instance != null, Network));
        asks = AdScripts.Asks.Count;
        reports = AdScripts.Reports.Count;
    }

    static void Wait(float seconds)
    {
        // A condition that is never true simply runs the loop for the given time, which lets late
        // replies or retries arrive before the test counts them.
        Host.RunUntil(() => false, seconds);
    }

    static AdSource ReadySplash()
    {
        // Request, then wait for readiness, then Consume, which hands the ready source out of the
        // buffer. Callers get an AdSource whose file is already cached.
        AdHub.SplashBuffer.Request();
        Assert.True(Host.RunUntil(() => AdHub.SplashBuffer.IsReady, Network));
        return AdHub.SplashBuffer.Consume();
    }

    [Fact]
    public void SplashBufferDownloadsTheSuggestedAdIntoTheCacheAndAbortDropsLateReplies()
    {
        Boot();
        var buffer = AdHub.SplashBuffer;
        buffer.Request();
        // IsRequesting is set synchronously by Request and is cleared once the buffer is ready.
        Assert.True(buffer.IsRequesting);
        Assert.True(Host.RunUntil(() => buffer.IsReady, Network));
        Assert.False(buffer.IsRequesting);
        // The default screen (1280x720 at 160 dpi) is a tablet: the Pepsi ad, file version 2.
        Assert.Equal(new[] { "Splash", "Tablet", AccountPortal.CurrentAccountID }, new[] { AdScripts.Asks.Last()["loc"], AdScripts.Asks.Last()["dty"], AdScripts.Asks.Last()["aid"] });
        // The cached name joins the ad file's base name with its version, following the FileName
        // rule checked in a later test.
        var cached = Path.Combine(ClientSettings.CacheAdAssetsLocation, "pepsiad_2.unity3d");
        Assert.Equal(File.ReadAllBytes(Path.Combine(Data.Folder("files"), "ads", "pepsiad.unity3d")), File.ReadAllBytes(cached));

        // Abort on a ready buffer drops its ad. The second Request is aborted before its reply
        // arrives. Three seconds later the server has seen both asks, yet the buffer is neither
        // ready nor requesting, so the late reply was dropped.
        buffer.Abort();
        Assert.False(buffer.IsReady);
        buffer.Request();
        buffer.Abort();
        Wait(3f);
        Assert.Equal(asks + 2, AdScripts.Asks.Count);
        Assert.False(buffer.IsReady || buffer.IsRequesting);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AFailedAskOrDownloadIsTriedThreeTimesInAllThenTheRequestFails(bool downloadFails)
    {
        Boot();
        // A file server path with no files breaks the download, while dpi 0 breaks the ask itself.
        // Either way three asks reach the server, so a retry after a failed download starts again
        // from the ask, and nothing more is asked in the two seconds after WasRequestFail.
        if (downloadFails) AdScripts.FileServer = "http://gameserver.local/files/gone/";
        else Screen.dpi = 0f;
        AdHub.SplashBuffer.Request();
        Assert.True(Host.RunUntil(() => AdHub.SplashBuffer.WasRequestFail, Network));
        Wait(2f);
        Assert.Equal(asks + 3, AdScripts.Asks.Count);
        Assert.False(AdHub.SplashBuffer.IsReady || AdHub.SplashBuffer.IsRequesting);
    }

    [Fact]
    public void TheFileSizeAloneDecidesWhetherTheCachedAdIsReady()
    {
        Boot();
        // FileName takes the path's file name without its extension and appends an underscore and
        // the version: ads/banner.png with version 3 gives banner_3.unity3d.
        Assert.Equal("banner_3.unity3d", new AdSource("a", "", "1", AdLocation.Splash, DeviceType.Phone, "ads/banner.png", "3", "", 1).FileName);
        // A cached file of the told size counts as the ad, whatever it holds: no download.
        Directory.CreateDirectory(ClientSettings.CacheAdAssetsLocation);
        var cached = Path.Combine(ClientSettings.CacheAdAssetsLocation, "pepsiad_2.unity3d");
        var size = new FileInfo(Path.Combine(Data.Folder("files"), "ads", "pepsiad.unity3d")).Length;
        // A zero-filled file of exactly the bundle's length is written in place. The bytes are
        // unchanged afterwards, which proves the buffer accepted it without downloading.
        File.WriteAllBytes(cached, new byte[size]);
        Assert.True(ReadySplash().IsReady);
        Assert.Equal(new byte[size], File.ReadAllBytes(cached));
        // A download of another size leaves the ad not ready, and it is not asked for again.
        File.Delete(cached);
        // Downloads from this path yield a file of a different length. The file is written, yet
        // the buffer ends neither ready nor failed. Only one new ask is sent: asks + 2 also counts
        // the ask from ReadySplash.
        AdScripts.FileServer = "http://gameserver.local/nofiles/";
        AdHub.SplashBuffer.Request();
        Assert.True(Host.RunUntil(() => File.Exists(cached) && !AdHub.SplashBuffer.IsRequesting, Network));
        Wait(2f);
        Assert.NotEqual(size, new FileInfo(cached).Length);
        Assert.False(AdHub.SplashBuffer.IsReady || AdHub.SplashBuffer.WasRequestFail);
        Assert.Equal(asks + 2, AdScripts.Asks.Count);
    }

    [Fact]
    public void LoadingPoolFetchesOneBufferAtATimeAndReportsWhatIsConsumed()
    {
        Boot();
        var pool = AdHub.LoadingBuffers;
        pool.StartAutoFetch();
        // StartAutoFetch waits about ten seconds before its first ask: none arrives within 9.8 s,
        // and one arrives within the next second.
        Assert.False(Host.RunUntil(() => AdScripts.Asks.Count > asks, 9.8f));
        Assert.True(Host.RunUntil(() => AdScripts.Asks.Count > asks, 1f));
        float first = Time.time;
        // The pool asks three times and then stops, and two more seconds bring no fourth ask.
        Assert.True(Host.RunUntil(() => AdScripts.Asks.Count == asks + 3, Network));
        // Asks 5 s apart (arrival at the server lags the frame that sent them a little).
        Assert.InRange(Time.time - first, 9f, 11f);
        Wait(2f);
        Assert.Equal(asks + 3, AdScripts.Asks.Count);

        // TryConsume(true) hands over a cached loading ad, and a report follows carrying its id,
        // version, location and device type.
        var ad = pool.TryConsume(true);
        Assert.Equal("pepsi-2026", ad.adId);
        Assert.True(Host.RunUntil(() => AdScripts.Reports.Count == reports + 1, Network));
        Assert.Equal(new[] { "pepsi-2026", "1", "Loading", "Tablet" }, new[] { "adid", "advs", "loc", "dty" }.Select(k => AdScripts.Reports.Last()[k]));
        Assert.NotNull(pool.TryConsume(true));
        // The last one's cached file no longer has the told size: handed over, not reported.
        File.WriteAllBytes(ad.FilePath, new byte[1]);
        // The third consume still returns an ad but sends no report, so reports rise by two in
        // all. The fourth consume returns null because the pool held three.
        Assert.NotNull(pool.TryConsume(true));
        Assert.Null(pool.TryConsume(true));
        Wait(2f);
        Assert.Equal(reports + 2, AdScripts.Reports.Count);
    }

    [Fact]
    public void AdDisplayShowsTheBundlesSceneWithItsArtTillTheShowEnds()
    {
        Boot();
        var ad = ReadySplash();
        int success = 0, fail = 0, done = 0;
        // Show takes the source, the success, fail and done callbacks, and the show length.
        // Success fires once the bundle is loaded, and done fires three seconds later.
        AdDisplay.Show(ad, () => success++, () => fail++, () => done++, 3f);
        Assert.True(Host.RunUntil(() => success == 1, Network));
        float shown = Time.time;
        Host.Frames(2);
        // The tablet's Pepsi bundle: its scene is a PepsiAd drawing the bundle's art.
        Assert.Equal("pepsiad", UnityEngine.Object.FindObjectOfType<PepsiAd>().texture.name);
        // The art is drawn into a rectangle inset 10% from each edge of the 1280x720 screen: x
        // 128, y 72, 1024 wide and 576 high.
        Assert.Equal(new[] { "Texture pepsiad (x:128, y:72, width:1024, height:576)" }, GUI.drawnLines);
        Assert.True(Host.RunUntil(() => done == 1, 5f));
        Assert.InRange(Time.time - shown, 2.9f, 3.1f);
        // One more second shows that done is not called twice and that the drawing is gone.
        Wait(1f);
        Assert.Equal(1, done);
        Assert.Empty(GUI.drawnLines);

        // A null source and a source whose file was never cached both fail synchronously, without
        // calling success or done.
        AdDisplay.Show(null, () => success++, () => fail++, () => done++, 1f);
        AdDisplay.Show(new AdSource("a", "", "1", AdLocation.Splash, DeviceType.Tablet, "x.png", "1", "", 1), () => success++, () => fail++, () => done++, 1f);
        Assert.Equal(2, fail);
        // A phone's Coke bundle: a CokeAd drawing the Coke art. ClearCache ends the show without calling done.
        Screen.dpi = 400f;
        AdDisplay.Show(ReadySplash(), () => success++, () => fail++, () => done++, 1f);
        Assert.True(Host.RunUntil(() => success == 2, Network));
        Host.Frames(1);
        Assert.Equal("cokead", UnityEngine.Object.FindObjectOfType<CokeAd>().texture.name);
        Assert.Equal(new[] { "Texture cokead (x:128, y:72, width:1024, height:576)" }, GUI.drawnLines);
        // ClearCache tears the show down: the drawing stops and done stays at 1.
        AdDisplay.ClearCache();
        Wait(2f);
        Assert.Equal(1, done);
        Assert.Empty(GUI.drawnLines);
    }

    [Fact]
    public void CokePepsiAndTestAdDrawTheirArt()
    {
        // On a 1000x800 screen the 10% inset gives x 100, y 80, 800 wide and 640 high.
        Screen.width = 1000;
        Screen.height = 800;
        new GameObject("Coke").AddComponent<CokeAd>().texture = new Texture2D(4, 4) { name = "coke" };
        new GameObject("Pepsi").AddComponent<PepsiAd>().texture = new Texture2D(4, 4) { name = "pepsi" };
        // Maps the host that TestAd downloads from onto the local test server's files folder
        // through an environment variable.
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST_MAP", "ads.example=http://127.0.0.1:" + TestServer.Port + "/files");
        var test = new GameObject("TestAd");
        test.AddComponent<AudioSource>();
        // TestAd uses the AudioSource on its own object. It first draws the download progress,
        // then plays the bundle's jingle.
        test.AddComponent<TestAd>();
        Host.Frames(1);
        Assert.Equal(new[] { "Downloading : 0%", "Texture coke (x:100, y:80, width:800, height:640)", "Texture pepsi (x:100, y:80, width:800, height:640)" }, GUI.drawnLines.OrderBy(l => l));
        Assert.True(Host.RunUntil(() => test.GetComponent<AudioSource>().isPlaying, Network));
        Assert.Equal("pepsiad_jingle", test.GetComponent<AudioSource>().clip.name);
        // Over twelve frames the drawn textures whose names start with the bundle's prefix add up
        // to four distinct images.
        var drawn = new HashSet<string>();
        for (int i = 0; i < 12; i++)
        {
            Host.Frames(1);
            drawn.UnionWith(GUI.drawnLines.Where(l => l.StartsWith("Texture pepsiad_")));
        }
        Assert.Equal(4, drawn.Count);
        // The Done line reports the downloaded byte count, which equals the length of the android
        // bundle file.
        var size = new FileInfo(Path.Combine(Data.Folder("files"), "sandbox-ad", "android", "pepsiad_android.unity3d")).Length;
        Assert.Contains("Done : " + size, GUI.drawnLines);
    }
}

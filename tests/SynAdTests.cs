/*
 * Drives the ad demo and its parts against the test server. Host.RunUntil steps frames until a
 * condition holds or the game-time budget runs out. Scenario tests start the demo, press its
 * buttons through the GUI stub and watch the lines it draws. They then check what reached the
 * server through SynAdScripts and what the event logger wrote to its ready-to-send file. The
 * remaining tests build creatives from JSON with Creative and exercise caching order, cache file
 * names, path refusal, stale-version cleanup, reloading after a failed load and null metadata.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class SynAdTests : EngineTest
{
    // Game seconds to wait for the network: frames run far faster than real time.
    const float Network = 600f;

    static void Demo()
    {
        // The server is started before the demo object exists, and each demo scenario calls this
        // once before pressing any button.
        TestServer.Start();
        new GameObject("SynAdDemo").AddComponent<SynAdDemo>();
    }

    static bool Drawn(string line)
    {
        // Matches whole lines only, so Drawn("Status : ") is true just while a line of exactly
        // that text is drawn.
        return GUI.drawnLines.Contains(line);
    }

    static string[][] LoggedEvents()
    {
        // Each record becomes its event array, for example impression, placement, creative id.
        // Call this only after something has been logged.
        return SynAdEngine.Instance.EventLogger.SearchLogFile_IsReadyToSend().ReadRecords().Select(r => r.Events).ToArray();
    }

    static SynAdCreative Creative(string id, string contentId, string url, long size, int version = 0)
    {
        var creative = new SynAdCreative();
        // Values are pasted into the JSON unescaped, so an id holding a backslash is read with
        // JSON escaping. The single content item carries the content id, url, size and version v.
        creative.DeserializeFromJson("{\"cid\":\"" + id + "\",\"con\":[{\"conid\":\"" + contentId + "\",\"url\":\"" + url + "\",\"size\":" + size + ",\"v\":" + version + "}]}");
        return creative;
    }

    /// <summary>
    /// The image row expects no SongId tag in the targeting, while the video row expects one. The
    /// creative id checked in the log comes from the creative line.
    /// </summary>
    [Theory]
    [InlineData("Request Ad Img", "[img001][InterstitialImage]", "placement_001", "Texture img001", null)]
    [InlineData("Request Ad Vid", "[vid001][InterstitialVideo]", "placement_002", "Video vid001", "b1022cd4-00fe-4ce8-8758-6490901b9052")]
    public void DemoSessionCachesDisplaysAndLeavesTheList(string button, string creativeLine, string placement, string shown, string songTag)
    {
        Demo();
        GUI.PressButton(button);
        // By the time caching is reported, the creative line has been drawn and the server has
        // recorded the targeting request.
        Assert.True(Host.RunUntil(() => Drawn("Caching Ad..."), Network));
        Assert.Contains(creativeLine, GUI.drawnLines);
        var target = SynAdScripts.Targetings.Last();
        // pid arrives as an array and its first entry is the placement of the pressed button.
        Assert.Equal(placement, (string)target["pid"][0]);
        Assert.Equal(22, (int)target["amin"]);
        Assert.Equal(songTag, (string)target["tags"]["SongId"]);

        Assert.True(Host.RunUntil(() => Drawn("Displaying Ad"), Network));
        // One more frame, then a texture or video line starting with the expected text must be on
        // screen.
        Host.Frames(1);
        Assert.Contains(GUI.drawnLines, l => l.StartsWith(shown));
        // The session has ended once no status line is drawn.
        Assert.True(Host.RunUntil(() => !Drawn("Status : "), Network));
        // For "[img001][InterstitialImage]", Substring(1, 6) gives "img001".
        string cid = creativeLine.Substring(1, 6);
        // A full session logs exactly two records in order, impression then end, both for the same
        // placement and creative.
        Assert.Equal(new[] { new[] { "impression", placement, cid }, new[] { "end", placement, cid } }, LoggedEvents());
    }

    [Fact]
    public void ForceEndEndsTheSessionAtOnce()
    {
        Demo();
        GUI.PressButton("Request Ad Img");
        Assert.True(Host.RunUntil(() => Drawn("Caching Ad..."), Network));
        // ForceEnd is pressed while the creative is still caching.
        GUI.PressButton("ForceEnd");
        Host.Frames(2);
        // Within two frames the status line is gone and no SynAdSession object remains.
        Assert.DoesNotContain("Status : ", GUI.drawnLines);
        Assert.Empty(Object.FindObjectsOfType<SynAdSession>());
        // The session was cut before display, so only an end record is logged, with no impression.
        Assert.Equal(new[] { new[] { "end", "placement_001", "img001" } }, LoggedEvents());
    }

    [Fact]
    public void TestButtonsLogReadAndSendTheRecords()
    {
        Demo();
        // The server's event list may already hold events, so the count is checked against this
        // baseline.
        int sent = SynAdScripts.Events.Count;
        GUI.PressButton("Test Log");
        Host.Frames(1);
        GUI.PressButton("Test Log");
        Host.Frames(1);
        GUI.PressButton("Test Read");
        Host.Frames(1);
        SynAdEventLogFile file = SynAdEngine.Instance.EventLogger.SearchLogFile_IsReadyToSend();
        // Each Test Log press wrote one record of event1 and event2, and Test Read left both
        // records in the file.
        Assert.Equal(new[] { new[] { "event1", "event2" }, new[] { "event1", "event2" } }, file.ReadRecords().Select(r => r.Events));

        GUI.PressButton("Test Send");
        // The wait ends when the sent file has been deleted from disk.
        Assert.True(Host.RunUntil(() => !File.Exists(file.FilePath), Network));
        // One server event per record, so two records add two events; the last one's ev array has
        // event2 at index 1.
        Assert.Equal(sent + 2, SynAdScripts.Events.Count);
        Assert.Equal("event2", (string)SynAdScripts.Events.Last()["ev"][1]);
        // After the send, no file is left waiting to be sent.
        Assert.Null(SynAdEngine.Instance.EventLogger.SearchLogFile_IsReadyToSend());
    }

    [Fact]
    public void CacherRunsHighPriorityFirstOneAtATimeAndDropsAFailingCreative()
    {
        TestServer.Start();
        var cacher = new GameObject("Cacher").AddComponent<SynAdCreativeCacher>();
        // low and high point at an existing file, bad at a missing one, so only bad fails to
        // download.
        var low = Creative("low", "c", "http://gameserver.local/files/synad/blank.png", 69);
        var bad = Creative("bad", "c", "http://gameserver.local/files/synad/missing.png", 69);
        var high = Creative("high", "c", "http://gameserver.local/files/synad/blank.png", 69);
        cacher.Cache(low);
        cacher.CacheNow(bad);
        // high is queued with CacheNow after bad. The check below flags any run of bad or low
        // before high's first run, so the latest high-priority creative must start first.
        cacher.CacheNow(high);

        // High priority starts first; the two high-priority creatives never download together,
        // while the low-priority one may run beside them.
        bool outOfTurn = false;
        Assert.True(Host.RunUntil(() =>
        {
            outOfTurn |= (high.IsCaching && bad.IsCaching) || (high.CacheExecutionCount == 0 && (bad.CacheExecutionCount > 0 || low.CacheExecutionCount > 0));
            // The wait ends when both good creatives are ready and bad has been given up and is no
            // longer caching.
            return low.IsReady && high.IsReady && bad.IsFailToCache && !bad.IsCaching;
        }, Network));
        // Five extra frames give the cacher a chance to retry bad once more, which the count below
        // would catch.
        Host.Frames(5);
        Assert.False(outOfTurn);
        // bad is tried three times before being dropped, while low downloads once.
        Assert.Equal(3, bad.CacheExecutionCount);
        Assert.Equal(1, low.CacheExecutionCount);
    }

    [Theory]
    [InlineData("http://h/a/b.mp4?x=1", 3, "55_3.mp4")]
    [InlineData("http://h/a/b.png", 0, "55_0.png")]
    public void ContentFileNameIsIdVersionAndExtensionWithoutQuery(string url, int version, string fileName)
    {
        var content = Creative("c1", "55", url, 1, version).Contents[0];
        Assert.Equal(fileName, content.FileName);
        // Path.GetExtension keeps the dot, so FileExtension is expected as ".mp4" or ".png".
        Assert.Equal(Path.GetExtension(fileName), content.FileExtension);
    }

    [Theory]
    [InlineData("..")]
    [InlineData("a/b")]
    [InlineData("a\\\\b")]
    public void CachePathLeavingTheFolderIsRefused(string creativeId)
    {
        var content = Creative(creativeId, "55", "http://gameserver.local/files/synad/blank.png", 69).Contents[0];
        content.Cache();
        // A refused path starts no download.
        Assert.False(content.IsCaching);
        bool called = false;
        WWW loaded = null;
        content.Load(w => { called = true; loaded = w; });
        // Load answers at once, inside the call, with a null WWW instead of loading anything.
        Assert.True(called);
        Assert.Null(loaded);
    }

    [Fact]
    public void DeleteInvalidCachesKeepsOnlyTheCurrentVersion()
    {
        var content = Creative("c1", "112233", "http://h/a.png", 1, 1).Contents[0];
        Directory.CreateDirectory(content.AbsoluteCacheFolder);
        foreach (string name in new[] { "112233_0.png", "112233_1.png", "1122334_0.png", "999_0.png" })
        {
            File.WriteAllText(Path.Combine(content.AbsoluteCacheFolder, name), "x");
        }
        // For content 112233 at version 1, only 112233_0.png is removed. 1122334_0.png merely
        // shares the prefix, and 999_0.png belongs to another id.
        content.DeleteInvalidCaches();
        // Sorted because Directory.GetFiles gives no set order.
        Assert.Equal(new[] { "112233_1.png", "1122334_0.png", "999_0.png" }, Directory.GetFiles(content.AbsoluteCacheFolder).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void ContentLoadAfterAFailedLoadTriesAgain()
    {
        var content = Creative("c1", "55", "http://h/a.png", 1).Contents[0];
        var loaded = new List<WWW>();
        content.Load(loaded.Add);
        // With no cached file the first Load still calls back, so the count reaches 1.
        Assert.True(Host.RunUntil(() => loaded.Count == 1));
        Directory.CreateDirectory(content.AbsoluteCacheFolder);
        File.WriteAllText(content.AbsoluteCachePath, "x");
        content.Load(loaded.Add);
        // After the file is written, a second Load reads it instead of reusing the failed result.
        Assert.True(Host.RunUntil(() => loaded.Count == 2));
        Assert.Equal("x", loaded[1].text);
    }

    [Fact]
    public void NullMetaAndTagValuesAreKept()
    {
        var creative = new SynAdCreative();
        creative.DeserializeFromJson("{\"cid\":\"c1\",\"st\":{\"tags\":{\"a\":null}},\"meta\":{\"a\":null,\"b\":3},\"con\":[{\"conid\":\"55\",\"meta\":{\"a\":null,\"vidskip\":\"3\"}}]}");
        // Null values are kept as null, and the number 3 comes back as the string "3", in JSON
        // order.
        Assert.Equal(new[] { null, "3" }, creative.MetaData.Values);
        Assert.Equal(new[] { null, "3" }, creative.Contents[0].metaData.Values);
    }

    [Fact]
    public void CreativeFailsToCacheFromTheThirdRunOrOnceDisposed()
    {
        // The id ".." is refused by the path check, so Cache runs without downloading anything.
        var creative = Creative("..", "55", "http://h/a.png", 1);
        // Before any run the creative has not failed.
        Assert.False(creative.IsFailToCache);
        creative.Cache();
        creative.Cache();
        Assert.False(creative.IsFailToCache);
        creative.Cache();
        // Only the third Cache call marks it as failed; two runs are not enough.
        Assert.True(creative.IsFailToCache);

        var disposed = Creative("..", "55", "http://h/a.png", 1);
        disposed.Cache();
        disposed.Dispose();
        // Dispose after a single run also counts as failed.
        Assert.True(disposed.IsFailToCache);
    }
}

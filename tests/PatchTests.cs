/*
 * Drives the patch sample scene's buttons by message and checks the patch sessions they create: a
 * first download of a space, the cache handed over at initialization, failures and retries, the
 * fallback server, and the session's own bookkeeping. The constructor starts the test server,
 * points the first resolved endpoint at the configured server, loads the sample and puts counters
 * in place of its private finish and fail callbacks. Each test then reads finished and failed to
 * see which callback ran and how often. Sessions are awaited through Session, which polls until
 * the result leaves None, and downloaded files are counted on disk through Cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PatchTests : EngineTest
{
    /// <summary>
    /// The limit passed to every Host.RunUntil that waits on a download.
    /// </summary>
    const float Network = 600f;
    /// <summary>
    /// The space the sample patches by default; both the session lookup and the cache folder are
    /// keyed on it.
    /// </summary>
    const string Space = "meldania-testing";
    readonly PatchSample2 sample;
    /// <summary>
    /// These are raised only by the lambdas installed in the constructor. xUnit makes a new
    /// instance for each test, so both counters start at zero.
    /// </summary>
    int finished;
    int failed;

    public PatchTests()
    {
        TestServer.Start();
        // Aims the first resolved endpoint at the configured test server before the sample loads.
        ServerSettings.ResolvedServerEndPoint[0] = BrivotraConfig.Instance.server1;
        sample = Scenes.PatchSample();
        // The sample's callbacks are private and empty: count their calls instead.
        Set("finishCallback", (IOJob j) => finished++);
        Set("failCallback", (IOJob j) => failed++);
    }

    public override void Dispose()
    {
        // ResetAll removes the sessions, as the last test shows, so no session from one test
        // answers in the next.
        sample.SendMessage("ResetAll");
        base.Dispose();
    }

    /// <summary>
    /// Writes a private instance field of the sample by reflection. GetField returns null for a
    /// name the class lacks, and SetValue on that null throws, so the names passed in must match
    /// the sample's fields.
    /// </summary>
    void Set(string field, Action<IOJob> callback)
    {
        typeof(PatchSample2).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sample, callback);
    }

    /// <summary>
    /// Reads the space's session once from the given server and polls until its Result leaves None,
    /// failing the test if Network runs out. The session must already exist, so a button has to be
    /// sent first.
    /// </summary>
    static PatchSession Session(PatchServer server, string space)
    {
        PatchSession session = server.GetSession(space);
        Assert.True(Host.RunUntil(() => session.Result != PatchDownloadResult.None, Network));
        return session;
    }

    static string[] Cached(string space)
    {
        // Lists the .txt files under the space's patch folder in the cache, searching recursively.
        // A space never downloaded has no folder, and it counts as empty rather than throwing.
        string folder = MeldaniaCache.GetFullCachePath("patch/" + space);
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.txt", SearchOption.AllDirectories) : new string[0];
    }

    [Fact]
    public void StartWithCallbackDownloadsThePatchOnceAndASecondStartFinishesWithoutDownloading()
    {
        sample.SendMessage("StartWithCallback");
        PatchSession session = Session(PatchServer.Instance, Space);
        Assert.Equal(PatchDownloadResult.Success, session.Result);
        Assert.Equal(PatchDownloadState.Complete, session.State);
        Assert.Equal(1, finished);
        Assert.Equal(3, Cached(Space).Length);
        Assert.Equal(3, session.relativeFilePaths.Count);
        // The three files are 18, 35 and 39 bytes, so FileSize must be 92.
        Assert.Equal(18 + 35 + 39, session.FileSize);
        Assert.Equal(1, session.patchVersion);

        // A second start on the same space finds nothing new. The result is AlreadyUpToDate and no
        // job batch is made, yet the finish callback still runs, which brings finished to 2.
        sample.SendMessage("StartWithCallback");
        session = Session(PatchServer.Instance, Space);
        Assert.Equal(PatchDownloadResult.AlreadyUpToDate, session.Result);
        Assert.Null(session.downloadJobBatch);
        Assert.Equal(2, finished);
        Assert.Equal(0, failed);
    }

    [Fact]
    public void InitializingDataHandsOverEachPatchedFileFromTheCache()
    {
        // The patch has to be in the cache before InitializingData can hand its files over.
        sample.SendMessage("StartWithCallback");
        Session(PatchServer.Instance, Space);
        var logged = new List<string>();
        // InitializingData reports each file through the Unity log. The handler collects messages
        // until three have come, one per cached file.
        Application.LogCallback log = (condition, stack, type) => logged.Add(condition);
        Application.logMessageReceived += log;
        try
        {
            sample.SendMessage("InitializingData");
            Assert.True(Host.RunUntil(() => logged.Count == 3, Network));
        }
        finally
        {
            // Unhooked in finally so that a timed-out wait does not leave the handler adding to
            // this test's list.
            Application.logMessageReceived -= log;
        }
        foreach (string file in Cached(Space))
        {
            // Each cached path must appear as the file URL that ClientSettings.CreateFileUrl
            // builds from it.
            Assert.Contains("Data list in local : " + ClientSettings.CreateFileUrl(file), logged);
        }
    }

    [Fact]
    public void AFailedDownloadCallsFailAndARetryCompletesIt()
    {
        sample.SendMessage("StartWithCallback");
        PatchSession session = PatchServer.Instance.GetSession(Space);
        // patchFiles is private, and reading it by reflection lets the handler change a listed
        // size while the session runs.
        FieldInfo files = typeof(PatchSession).GetField("patchFiles", BindingFlags.NonPublic | BindingFlags.Instance);
        int changes = 0;
        session.StateChangedEvent += (from, to) =>
        {
            // The start asks for the file list with a stale hash, as when the space changed after the
            // hash was read. The first retry's download is told a byte more for the first file; the
            // second one gets the size back and finds the server stopped.
            if (++changes == 1)
            {
                session.serverHashData.hash = "stale";
            }
            // Traced with the numbers: the first file is 39 bytes. On the fourth change it is
            // listed as 40, which the download reports as a mismatch. The fifth change sets it
            // back to 39.
            if (changes == 4 || changes == 5)
            {
                ((List<PatchFileInfo>)files.GetValue(session))[0].size += changes == 4 ? 1 : -1;
            }
            if (changes == 5)
            {
                TestServer.Stop();
            }
        };
        // With the stale hash the file list request fails. The session stops in
        // CheckPatchFromServer and the fail callback runs for the first time.
        session = Session(PatchServer.Instance, Space);
        Assert.Equal(PatchDownloadResult.Failed, session.Result);
        Assert.Equal(PatchDownloadState.CheckPatchFromServer, session.State);
        Assert.StartsWith("Cannot get the file list ", session.errorMessage);
        Assert.Equal(1, failed);

        // The retry reads the hash again and gets to the download.
        sample.SendMessage("RetrySessionWithCallback");
        session = Session(PatchServer.Instance, Space);
        Assert.Equal(PatchDownloadState.DownloadPatchFiles, session.State);
        // 39 bytes arrived for a file listed at 40, so the session fails in DownloadPatchFiles.
        Assert.Equal("Cannot download Android/bundle.txt of " + Space + ": got 39 bytes, expected 40", session.errorMessage);
        Assert.Equal(2, failed);

        sample.SendMessage("RetrySessionWithCallback");
        session = Session(PatchServer.Instance, Space);
        // The server is started again only after this result is in, so that the next retry can
        // complete.
        TestServer.Start();
        Assert.Equal(PatchDownloadResult.Failed, session.Result);
        Assert.Equal(PatchDownloadState.DownloadPatchFiles, session.State);
        Assert.StartsWith("Cannot download ", session.errorMessage);
        Assert.Equal(3, failed);
        // No version is saved while every download attempt so far has failed.
        Assert.Equal(0, session.patchVersion);

        sample.SendMessage("RetrySessionWithCallback");
        session = Session(PatchServer.Instance, Space);
        Assert.Equal(PatchDownloadResult.Success, session.Result);
        // finished is 1 because only this last retry succeeded; all three failures went to the
        // fail callback.
        Assert.Equal(1, finished);
        Assert.Equal(3, Cached(Space).Length);
    }

    [Fact]
    public void FallbackServerTurnsToTheResolvedServerAndNullButtonsStartNothing()
    {
        // The null buttons and ResetAll must start nothing, so no UnityIO object exists
        // afterwards.
        foreach (string button in new[] { "StartAllNull", "InitializingDataNullBoth", "RetrySessionWithNull", "ResetAll" })
        {
            sample.SendMessage(button);
        }
        Assert.Null(UnityEngine.Object.FindObjectOfType<UnityIO>());

        // The alternative server does not answer: the step runs again on the resolved one.
        ServerSettings.AlternativeServerEndPoint[0] = "http://127.0.0.1:9";
        sample.SendMessage("StartWithFallback");
        // The fallback space is meldania-testing.test, and it downloads a single file.
        PatchSession fallback = Session(PatchFallbackServer.Instance, "meldania-testing.test");
        Assert.Equal(PatchDownloadResult.Success, fallback.Result);
        // After the fallback the state is back to ServerNormal, but isAlreadyUsedFallbackUrl stays
        // set.
        Assert.Equal(PatchSession.ServerUrlFallbackState.ServerNormal, fallback.UrlFallbackState);
        Assert.True(fallback.isAlreadyUsedFallbackUrl);
        Assert.Single(Cached("meldania-testing.test"));

        // The running session removed is aborted: its fail callback gets null.
        sample.SendMessage("StartWithCallback");
        sample.SendMessage("ResetAll");
        Assert.Null(PatchFallbackServer.Instance.GetSession("meldania-testing.test"));
        Assert.Null(PatchServer.Instance.GetSession(Space));
        Assert.Equal(1, failed);
        // A second ResetAll finds no session to abort, so failed stays at 1.
        sample.SendMessage("ResetAll");
        Assert.Equal(1, failed);
    }

    [Fact]
    public void PatchSessionCountsSizesOnlyWhileCheckingResetsQuietlyAndKeepsAVersionPerSpace()
    {
        // Built directly, with no server and no sample, so only the session's own rules are
        // exercised.
        var session = new PatchSession("shop");
        int changes = 0;
        session.StateChangedEvent += (from, to) => changes++;
        // This 5 is added while the session is still Idle and is dropped. Only the 7 added in
        // CheckPatchFromServer counts.
        session.AddFileSize(5);
        session.State = PatchDownloadState.CheckPatchFromServer;
        session.AddFileSize(7);
        Assert.Equal(7, session.FileSize);

        // Reset restores the space name given to the constructor, clears the fallback flag and
        // returns to Idle without raising StateChangedEvent. changes therefore stays at the 1
        // raised by the State assignment above.
        session.spaceName = "songs";
        session.Reset();
        Assert.False(session.isAlreadyUsedFallbackUrl);
        Assert.Equal("shop", session.spaceName);
        Assert.Equal(PatchDownloadState.Idle, session.State);
        Assert.Equal(1, changes);

        // patchVersion is read from player prefs under the space name followed by _PatchVersion,
        // so a space with no saved key reads 0.
        PlayerPrefSettings.WrapSetPositiveInt("shop_PatchVersion", 4);
        Assert.Equal(4, session.patchVersion);
        Assert.Equal(0, new PatchSession("songs").patchVersion);
    }
}

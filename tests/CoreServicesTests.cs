using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CoreServicesTests : EngineTest
{
    // Game seconds to wait for a reply: frames run far faster than real time.
    const float Network = 600f;

    static string Server(string path)
    {
        TestServer.Start();
        return BrivotraConfig.Instance.server1 + "/" + path;
    }

    [Fact]
    public void BrivotraConfigLoadsTheShippedFileAndParsesItsEnvironment()
    {
        Assert.Equal("http://gameserver.local", BrivotraConfig.Instance.server1);
        Assert.Equal(BrivotraServerId.TH_Sandbox_SDK_v1, BrivotraConfig.Instance.serverId);
        Assert.Equal(BrivotraServerId.Unknown, EnumParser.Parse("XX_Nowhere", BrivotraServerId.Unknown));
        Assert.Equal(BrivotraServerId.Unknown, EnumParser.Parse("1", BrivotraServerId.Unknown));
        Assert.Equal(BrivotraServerId.Unknown, EnumParser.Parse<BrivotraServerId>(null, BrivotraServerId.Unknown));
    }

    [Fact]
    public void FileServersGiveTheBucketsOfRegisteredIdsOnly()
    {
        FileServerInfo th = FileServers.GetFileServerInfo(FileServerId.TH_PRODUCTION);
        Assert.Equal("brivotra-production-audio", th.s3bucket_audio);
        Assert.Null(th.s3bucket_level);
        var editor = new EditorServerInfo { fileServerId = FileServerId.G_EDITOR };
        Assert.Equal("levelcontents-geditor", editor.FileServer.s3bucket_level);
        Assert.Null(FileServers.GetFileServerInfo((FileServerId)99));
        Assert.Null(new EditorServerInfo { fileServerId = (FileServerId)99 }.FileServer);
    }

    // The response once the callback ran (parsed: what ParseTransaction said), else null.
    static ResponseBase Send(string url, out bool parsed, bool abort = false)
    {
        var response = new ResponseBase();
        bool? result = null;
        var transaction = new DatabaseHubTransaction(url, true);
        transaction.callback = t => result = response.ParseTransaction(t);
        DatabaseHubWorker.Enqueue(transaction);
        Assert.Null(result);
        if (abort)
        {
            transaction.Abort();
            Assert.True(Host.RunUntil(() => transaction.www.isDone, Network));
            Host.Frames(2);
        }
        else
        {
            Assert.True(Host.RunUntil(() => result.HasValue, Network));
        }
        parsed = result == true;
        return result.HasValue ? response : null;
    }

    [Fact]
    public void TransactionsCallBackWithTheParsedReplyOrAFailureAndNotAfterAbort()
    {
        bool parsed;
        ResponseBase status = Send(Server("v1.3/core/status.obj?token=abc"), out parsed);
        Assert.True(parsed && status.ok);
        Assert.Equal("abc", status.json["token"]);
        Assert.True(status.json["unixtime"] is long);

        ResponseBase unknown = Send(Server("v1.3/core/nothing.obj"), out parsed);
        Assert.True(parsed && unknown.error);
        Assert.Equal(404, unknown.errorcode);

        ResponseBase closed = Send("http://127.0.0.1:1/v1.3/core/status.obj", out parsed);
        Assert.False(parsed || closed.ok);
        Assert.True(closed.error);
        Assert.Equal(0, closed.errorcode);

        Assert.Null(Send(Server("v1.3/core/status.obj"), out parsed, abort: true));
    }

    static IOJob Load(string uri, string relativePath, long expectedSize)
    {
        var instruction = new IOInstruction { absoluteUri = uri, relativeCachePath = relativePath, expectedCacheSize = expectedSize };
        IOJob job = UnityIO.Load(instruction);
        Assert.False(job.IsDone);
        Assert.True(Host.RunUntil(() => job.IsDone, Network));
        return job;
    }

    [Fact]
    public void UnityIODownloadsIntoTheCacheAndLoadsFromItAgain()
    {
        string served = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "files/core/sample.txt"));
        string url = Server("files/core/sample.txt");

        Assert.True(Load(url, "core/sample.txt", served.Length).IsDoneSuccess);
        Assert.Equal(served, File.ReadAllText(MeldaniaCache.GetFullCachePath("core/sample.txt")));
        Assert.Equal(served, (Load(null, "core/sample.txt", 0).Asset as WWW).text);

        Assert.True(Load(url, "core/wrong.txt", served.Length + 1).IsDoneFailure);
        Assert.False(File.Exists(MeldaniaCache.GetFullCachePath("core/wrong.txt")));
        Assert.True(Load(null, "core/missing.txt", 0).IsDoneFailure);
    }

    [Fact]
    public void RecentWeekdayIsTheDayItselfOrTheLastOneBefore()
    {
        Assert.Equal("2024-05-13", DateTimeLib.RecentDayOfWeekStringOf("2024-05-13", DayOfWeek.Monday));
        Assert.Equal("2024-05-13", DateTimeLib.RecentDayOfWeekStringOf("2024-05-19 23:59:59", DayOfWeek.Monday));
        Assert.Null(DateTimeLib.RecentDayOfWeekStringOf("13/05/2024", DayOfWeek.Monday));

        DateTimeLib.ServerUnixTime = new DateTimeOffset(2024, 5, 15, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
        Assert.Equal("2024-05-15", DateTimeLib.RecentDayOfWeekString(DayOfWeek.Wednesday));
        Assert.Equal("2024-05-09", DateTimeLib.RecentDayOfWeekString(DayOfWeek.Thursday));
        DateTimeLib.ServerUnixTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    [Fact]
    public void TimeSpanStringIsEmptyWhenOverOrBeyondTheLimit()
    {
        Assert.Equal("15 days", DateTimeLib.GetTimeSpanString(TimeSpan.FromDays(15), 15));
        Assert.Equal(string.Empty, DateTimeLib.GetTimeSpanString(TimeSpan.FromDays(15.5), 15));
        Assert.Equal(string.Empty, DateTimeLib.GetTimeSpanString(TimeSpan.FromMinutes(-1), 15));
        Assert.Equal("3 hours", DateTimeLib.GetTimeSpanString(TimeSpan.FromHours(3.9), 15));
    }
}

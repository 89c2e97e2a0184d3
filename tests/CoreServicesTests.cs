/*
 * Checks static configuration: the shipped config gives the first server address and a parsed
 * server id. FileServers maps registered ids to bucket names, and both a direct lookup and
 * EditorServerInfo.FileServer give null for unknown ids or for buckets a server lacks.
 */
using Xunit;

public class CoreServicesTests : EngineTest
{
    [Fact]
    public void BrivotraConfigLoadsTheShippedFileAndParsesItsEnvironment()
    {
        Assert.Equal("http://gameserver.local", BrivotraConfig.Instance.server1);
        Assert.Equal(BrivotraServerId.TH_Sandbox_SDK_v1, BrivotraConfig.Instance.serverId);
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
}

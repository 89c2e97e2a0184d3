using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world, time zero and its own persistentDataPath.</summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>Boots the game against the server stand-in until the account is synced.</summary>
    protected static void BootToSyncedAccount()
    {
        TestServer.Start();
        ServerSettings.ResolvedServerEndPoint[0] = ServerSettings.ResolvedServerEndPoint[1] = null;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => ServerSettings.ResolvedServerEndPoint[0] != null && !AccountSync.IsTransactioning && !TableBase.IsAnyTableTransactioning));
    }

    public virtual void Dispose()
    {
        // A sync, scan or play still in flight ends before the world does, so no busy flag outlives the test.
        Host.RunUntil(() => !AccountSync.IsTransactioning && !TableBase.IsAnyTableTransactioning && !PlayRequest.IsTransactioning);
        PlayerLoop.Reset();
    }
}

/// <summary>The server stand-in, started in this process on a free loopback port.</summary>
public static class TestServer
{
    static GameServer.Server server;
    static int port;

    public static int Port
    {
        get
        {
            Start();
            return port;
        }
    }

    public static void Start()
    {
        if (server == null)
        {
            if (port == 0) port = FreePort();
            server = GameServer.Server.Start(port);
        }
        Host.UseServer(port);
    }

    public static void Stop()
    {
        server?.Dispose();
        server = null;
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int free = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return free;
    }
}

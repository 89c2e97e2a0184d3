// The host's part of the engine stand-in: what Unity's player would do. It points the game's
// server host at the server stand-in on this machine and runs frames.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Host
{
    /// <summary>The server hosts named in Resources/BrivotraConfig.json: default and fallback.</summary>
    public const string ServerHost = "gameserver.local";
    public const string FallbackServerHost = "gameserver-fallback.local";

    public const float FrameSeconds = 1f / 30f;

    public static void UseServer(int port)
    {
        UseServers(port, port);
    }

    /// <summary>Points the default and the fallback server host at these loopback ports.</summary>
    public static void UseServers(int port, int fallbackPort)
    {
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST_MAP", ServerHost + "=http://127.0.0.1:" + port + ";" + FallbackServerHost + "=http://127.0.0.1:" + fallbackPort);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Step(FrameSeconds);
        }
    }

    /// <summary>
    /// Runs frames until done is true; false when maxSeconds of game time or 30 s of real time pass
    /// first. Frames run faster than real time, but not while a transfer is running.
    /// </summary>
    public static bool RunUntil(Func<bool> done, float maxSeconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        float end = Time.time + maxSeconds;
        while (!done())
        {
            if (Time.time >= end || clock.Elapsed.TotalSeconds > 30) return false;
            PlayerLoop.Step(FrameSeconds);
            Thread.Sleep(PlayerLoop.transferring ? (int)(FrameSeconds * 1000) : 1);
        }
        return true;
    }
}

// The host's part of the engine stand-in: what Unity's player would do. It points the game's
// server host at the server stand-in on this machine and runs frames.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Host
{
    /// <summary>The server host named in Resources/BrivotraConfig.json.</summary>
    public const string ServerHost = "gameserver.local";

    public const float FrameSeconds = 1f / 30f;

    public static void UseServer(int port)
    {
        Environment.SetEnvironmentVariable("UNITY_WWW_HOST_MAP", ServerHost + "=http://127.0.0.1:" + port);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Step(FrameSeconds);
        }
    }

    /// <summary>Runs frames until done is true; false when maxSeconds of game time or 30 s of real time pass first.</summary>
    public static bool RunUntil(Func<bool> done, float maxSeconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        float end = Time.time + maxSeconds;
        while (!done())
        {
            if (Time.time >= end || clock.Elapsed.TotalSeconds > 30) return false;
            PlayerLoop.Step(FrameSeconds);
            Thread.Sleep(1);
        }
        return true;
    }
}

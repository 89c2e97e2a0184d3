using System;
using UnityEngine;

public static class ServerSettings
{
    /// <summary>
    /// Keep equal to the server side upload limit.
    /// </summary>
    public const int UploadLimit = 11242880; // if there is a server side upload limit by lambda, change this variable to match this max size

    /// <summary>
    /// Index 0 and 1 are the two server sets; ResolvedServerEndPoint is filled by ServerResolve and
    /// read by every request.
    /// </summary>
    public static string[] ResolvedServerEndPoint = new string[2];
    public static string[] DefaultServerEndPoint = new string[2];
    public static string[] AlternativeServerEndPoint = new string[2];
    [Obsolete]
    public static string[] ServerStatusFile = new string[2];

    /// <summary>
    /// Must run before ServerResolve.Start, which reads the default and alternative endpoints.
    /// </summary>
    static internal void Initialize()
    {
        DefaultServerEndPoint[0] = BrivotraConfig.Instance.server1;
        DefaultServerEndPoint[1] = BrivotraConfig.Instance.server2;
        AlternativeServerEndPoint[0] = BrivotraConfig.Instance.server1fallback;
        AlternativeServerEndPoint[1] = BrivotraConfig.Instance.server2fallback;

        SynAdConfig.UsingSandbox = BrivotraConfig.Instance.isSynAdSandbox;
    }
}

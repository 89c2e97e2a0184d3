/*
 * Finds a reachable host for each of the two server sets and stores it in
 * ServerSettings.ResolvedServerEndPoint. Start queues the default, then the alternative host for
 * sets 0 and 1, and searches both sets at once; each set tries its hosts in turn through a status
 * check until one answers and is not in maintenance. Only set 0 reports to the caller, at most
 * once; set 1 just records its host or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServerResolve
{
    Action onHostFound;
    Action<string> onHostNotFound;
    Dictionary<int, Queue<string>> hostCandidates = new Dictionary<int, Queue<string>>();
    bool started;

    /// <summary>
    /// Shared by all resolvers and both sets: the last maintenance message from any check, cleared
    /// by any check that finds a live host, and shown instead of the generic unreachable text.
    /// </summary>
    static string maintenanceMessage;

    public ServerResolve(Action onHostFound, Action<string> onHostNotFound)
    {
        this.onHostFound = onHostFound;
        this.onHostNotFound = onHostNotFound;
    }

    public static void Start(Action onHostFound, Action<string> onHostNotFound)
    {
        ServerResolve resolver = new ServerResolve(onHostFound, onHostNotFound);
        resolver.Enqueue(0, ServerSettings.DefaultServerEndPoint[0]);
        resolver.Enqueue(0, ServerSettings.AlternativeServerEndPoint[0]);
        resolver.Enqueue(1, ServerSettings.DefaultServerEndPoint[1]);
        resolver.Enqueue(1, ServerSettings.AlternativeServerEndPoint[1]);
        resolver.SearchNextHost(0);
        resolver.SearchNextHost(1);
    }

    /// <summary>
    /// Ignored once searching has started; empty hosts and a host already queued for the same set
    /// are skipped, so identical default and alternative entries are tried once.
    /// </summary>
    void Enqueue(int serverSetIndex, string hostLocation)
    {
        if (started)
        {
            return;
        }
        if (string.IsNullOrEmpty(hostLocation))
        {
            return;
        }
        Queue<string> candidates;
        if (!hostCandidates.TryGetValue(serverSetIndex, out candidates))
        {
            candidates = new Queue<string>();
            hostCandidates.Add(serverSetIndex, candidates);
        }
        if (candidates.Contains(hostLocation))
        {
            return;
        }
        candidates.Enqueue(hostLocation);
    }

    /// <summary>
    /// A set with no queue, because both its hosts were empty, or with an exhausted queue is
    /// reported not found with the maintenance message or else the localized or built-in
    /// unreachable text.
    /// </summary>
    void SearchNextHost(int serverSetIndex)
    {
        started = true;
        Queue<string> candidates;
        if (!hostCandidates.TryGetValue(serverSetIndex, out candidates))
        {
            OnHostNotFound(serverSetIndex, maintenanceMessage ?? (Locale.Strings == null ? "Unable to connect to server" : Locale.Strings.serverUnreachable));
            return;
        }
        if (candidates.Count > 0)
        {
            string candidate = candidates.Dequeue();
            CheckHost(candidate, () =>
            {
                OnHostFound(serverSetIndex, candidate);
            }, () =>
            {
                SearchNextHost(serverSetIndex);
            });
        }
        else
        {
            OnHostNotFound(serverSetIndex, maintenanceMessage ?? (Locale.Strings == null ? "Unable to connect to server" : Locale.Strings.serverUnreachable));
        }
    }

    void OnHostFound(int serverSetIndex, string hostLocation)
    {
        ServerSettings.ResolvedServerEndPoint[serverSetIndex] = hostLocation;
        // Both callbacks are cleared after the first report, so set 0 answers the caller only
        // once.
        if (serverSetIndex == 0 && onHostFound != null)
        {
            onHostFound();
            onHostFound = null;
            onHostNotFound = null;
        }
    }

    void OnHostNotFound(int serverSetIndex, string errorMessage)
    {
        ServerSettings.ResolvedServerEndPoint[serverSetIndex] = null;
        if (serverSetIndex == 0 && onHostNotFound != null)
        {
            onHostNotFound(errorMessage);
            onHostFound = null;
            onHostNotFound = null;
        }
    }

    /// <summary>
    /// A host passes when the status call is ok and reports no maintenance; any ok reply also
    /// updates the server time, even when maintenance then rejects the host.
    /// </summary>
    static void CheckHost(string hostLocation, Action onHostFound, Action onHostNotFound)
    {
        AccountSync.CheckStatus(hostLocation, (r) =>
        {
            if (r.ok)
            {
                DateTimeLib.ServerUnixTime = r.unixtime;

                // in maintenance
                if (r.isMaintenance != null && r.isMaintenance.Value)
                {
                    maintenanceMessage = r.maintenanceMessage;
                    onHostNotFound();
                }
                else
                {
                    maintenanceMessage = null;
                    onHostFound();
                }
            }
            else
            {
                onHostNotFound();
            }
        });
    }

    /// <summary>
    /// Splits the status file on CRLF, dropping blank lines. "host\r\n1" calls online with "host",
    /// "host\r\n0\r\nmsg" calls offline with "msg", and "host\r\n0" or a failed download calls
    /// offline with the unreachable text.
    /// </summary>
    static void DownloadServerStatusFile(int serverSetIndex, Action<int, string> online, Action<int, string> offline)
    {
        Download.GenericDownload(ServerSettings.ServerStatusFile[serverSetIndex], false, (f) =>
        {
            string result = null;
            if (!f.HasError && f.www_downloadFile != null && !String.IsNullOrEmpty(f.www_downloadFile.text))
            {
                result = f.www_downloadFile.text;
            }
            f.Dispose();
            if (!String.IsNullOrEmpty(result))
            {
                string[] parts = result.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                // format:
                // [first line]: ip / domain, second(status): 0 = closed / maintinance, 1 = active . other optionals messages
                if (parts.Length >= 2 && parts[1] == "1")
                {
                    if (online != null)
                    {
                        online(serverSetIndex, parts[0]);
                    }
                    return;
                }
                else if (parts.Length >= 3 && parts[1] == "0")
                {
                    if (offline != null)
                    {
                        offline(serverSetIndex, parts[2]);
                    }
                    return;
                }
            }
            // default fail
            if (offline != null)
            {
                offline(serverSetIndex, Locale.Strings == null ? "Unable to connect to server" : Locale.Strings.serverUnreachable);
            }
        });
    }
}

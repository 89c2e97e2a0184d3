using System;
using UnityEngine;

/// <summary>
/// The account's requests to the game server.
/// </summary>
public static class AccountSync
{
    private const string StatusScript = "v1.3/core/status.obj";

    /// <summary>
    /// Asks one host for its status: whether it answers, its clock and its maintenance state.
    /// </summary>
    public static void CheckStatus(string host, Action<ServerStatusResponse> callback)
    {
        DatabaseHubTransaction transaction = new DatabaseHubTransaction(host + "/" + StatusScript);
        transaction.callback = (t) =>
        {
            ServerStatusResponse response = new ServerStatusResponse();
            response.ParseTransaction(t);
            t.Dispose();
            callback(response);
        };
        DatabaseHubWorker.Enqueue(transaction);
    }
}

public class ServerStatusResponse : ResponseBase
{
    public long unixtime;
    public bool? isMaintenance;
    public string maintenanceMessage;

    protected override void CustomParse()
    {
        unixtime = ParseLongResult("unixtime") ?? 0;
        string maintenance = ParseStringResult("isMaintenance");
        isMaintenance = maintenance == null ? (bool?)null : bool.Parse(maintenance);
        maintenanceMessage = ParseStringResult("maintenanceMessage");
    }
}

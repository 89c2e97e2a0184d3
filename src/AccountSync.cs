/*
 * These are the account's HTTP requests to the game server. Each request URL carries a new GUID
 * token, is handed to DatabaseHubWorker, and its reply is parsed into a ResponseBase subclass
 * inside the transaction callback. Sync fetches the account by device id, copies it into
 * AccountPortal, Promotions and the VIP manager, then scans the tables, and calls back only after
 * every scan has reported. currentSync marks a Sync in flight for IsTransactioning. The Facebook
 * link and unlink requests go through SendAccountScript, which adds the escaped account id.
 */
using System;
using System.Collections.Generic;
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
        // The status request goes to the host it is given, not to the resolved endpoint, and
        // carries no token.
        DatabaseHubTransaction transaction = new DatabaseHubTransaction(host + "/" + StatusScript);
        transaction.callback = (t) =>
        {
            ServerStatusResponse response = new ServerStatusResponse();
            response.ParseTransaction(t);
            // The transaction is disposed before the callback runs, so the callback gets only the
            // parsed response.
            t.Dispose();
            callback(response);
        };
        DatabaseHubWorker.Enqueue(transaction);
    }

    private const string AccountScript = "v1.3/core/account.obj";

    /// <summary>
    /// The latest Sync, until it calls back.
    /// </summary>
    private static AccountSyncResponse currentSync;

    public static bool IsTransactioning
    {
        get
        {
            // This is true from the moment a Sync is enqueued until Finish runs for that same
            // response.
            return currentSync != null;
        }
    }

    /// <summary>
    /// Fetches this device's account (the server makes one the first time), sets AccountPortal, the
    /// free song of the day and the VIP time left,
    /// scans the account's tables (every server table when includeGameTables is set), then calls
    /// back; a failed fetch or scan gives a response that is not ok.
    /// </summary>
    public static void Sync(Action<AccountSyncResponse> callback, bool includeGameTables)
    {
        AccountSyncResponse response = new AccountSyncResponse();
        response.requestToken = Guid.NewGuid().ToString();
        response.script = AccountScript;
        string url = ServerSettings.ResolvedServerEndPoint[0] + "/" + AccountScript + "?token=" + response.requestToken + "&did=" + ApplicationHelper.DeviceUniqueID;
        DatabaseHubTransaction transaction = new DatabaseHubTransaction(url);
        response.transaction = transaction;
        transaction.callback = (t) =>
        {
            // The account is applied only if parsing succeeds and the server reports ok; any other
            // reply goes straight to Finish, unchanged.
            if (response.ParseTransaction(t) && response.ok)
            {
                AccountPortal.CurrentAccountID = response.accountId;
                AccountPortal.CurrentAccountConnectedFacebookID = response.facebookId;
                AccountPortal.CurrentAccountLevel = response.level;
                AccountPortal.CurrentAccountExp = response.exp;
                AccountPortal.CurrentAccountThapPoint = response.thapPoint;
                AccountPortal.CurrentAccountThapCoin = response.thapCoin;
                AccountPortal.CurrentAccountTmTicket = response.tmTicket;
                AccountPortal.CurrentAccountPasses = response.passes;
                Promotions.FSDId = response.fsdId;
                Promotions.FSDLimit = response.fsdLimit;
                VIPManagerInstance.Instance.UpdateExpireTime(response.vipTimeRemain);
                // ScanTables calls Finish, and so the callback, once its last scan reports.
                ScanTables(response, includeGameTables, callback);
            }
            else
            {
                Finish(response, callback);
            }
            t.Dispose();
        };
        // A newer Sync replaces any earlier one here.
        currentSync = response;
        DatabaseHubWorker.Enqueue(transaction);
    }

    private static void Finish(AccountSyncResponse response, Action<AccountSyncResponse> callback)
    {
        // If Sync A and then Sync B are started, A finishing leaves currentSync on B, and
        // IsTransactioning stays true until B finishes.
        if (currentSync == response)
        {
            currentSync = null;
        }
        callback(response);
    }

    private const string FacebookLoginScript = "v1.3/core/fblogin.obj";
    private const string LogoutScript = "v1.3/core/fblogout.obj";

    /// <summary>
    /// Links the Facebook user to this account; once linked, AccountPortal holds the Facebook id
    /// and the profile fields of the log-in.
    /// </summary>
    public static void FacebookLogin(string fbId, FacebookConnectResult result, Action<ResponseBase> callback)
    {
        // Both ids are URL-escaped, and a null becomes an empty string.
        SendAccountScript(FacebookLoginScript, "&fid=" + Uri.EscapeDataString(fbId ?? string.Empty) + "&fbtoken=" + Uri.EscapeDataString(FacebookConnect.AccessToken ?? string.Empty), (response) =>
        {
            if (response.ok)
            {
                // The profile fields are copied only when the server reports ok.
                AccountPortal.CurrentAccountConnectedFacebookID = fbId;
                AccountPortal.CurrentAccountFacebookGender = result.gender;
                AccountPortal.CurrentAccountFacebookBirthday = result.birthday;
                AccountPortal.CurrentAccountFacebookMinAge = result.agerange_min;
                AccountPortal.CurrentAccountFacebookMaxAge = result.agerange_max;
            }
            // The callback runs whether or not the request succeeded.
            callback(response);
        });
    }

    /// <summary>
    /// Unlinks the account's Facebook user; once unlinked, AccountPortal forgets the Facebook fields.
    /// </summary>
    public static void Logout(Action<ResponseBase> callback)
    {
        SendAccountScript(LogoutScript, string.Empty, (response) =>
        {
            if (response.ok)
            {
                AccountPortal.CurrentAccountConnectedFacebookID = null;
                AccountPortal.CurrentAccountFacebookGender = null;
                AccountPortal.CurrentAccountFacebookBirthday = null;
                AccountPortal.CurrentAccountFacebookMinAge = null;
                AccountPortal.CurrentAccountFacebookMaxAge = null;
            }
            callback(response);
        });
    }

    private static void SendAccountScript(string script, string fields, Action<ResponseBase> callback)
    {
        ResponseBase response = new ResponseBase();
        response.requestToken = Guid.NewGuid().ToString();
        response.script = script;
        // The URL has the form endpoint/script?token=…&aid=…, followed by fields, which must
        // therefore begin with "&" or be empty.
        string url = ServerSettings.ResolvedServerEndPoint[0] + "/" + script + "?token=" + response.requestToken + "&aid=" + Uri.EscapeDataString(AccountPortal.CurrentAccountID ?? string.Empty) + fields;
        DatabaseHubTransaction transaction = new DatabaseHubTransaction(url);
        response.transaction = transaction;
        transaction.callback = (t) =>
        {
            // The result of ParseTransaction is not checked here; callers look at response.ok.
            response.ParseTransaction(t);
            t.Dispose();
            callback(response);
        };
        DatabaseHubWorker.Enqueue(transaction);
    }

    private static void ScanTables(AccountSyncResponse response, bool includeGameTables, Action<AccountSyncResponse> callback)
    {
        List<TableBase> tables = new List<TableBase>();
        // Of these ten tables, only the account tables are scanned unless includeGameTables is
        // set.
        foreach (TableBase table in new TableBase[] { ProductsTable.Instance, InventoryTable.Instance, AccountPlaysTable.Instance, AccountScoresTable.Instance, AccountPlaylistTable.Instance, AchievementsTable.Instance, AccountAchievementsTable.Instance, IAPTable.Instance, AdsTable.Instance, AdAllocationsTable.Instance })
        {
            if (includeGameTables || table.IsAccountTable)
            {
                tables.Add(table);
            }
        }
        int left = tables.Count;
        foreach (TableBase table in tables)
        {
            table.Scan((scanned) =>
            {
                if (!scanned)
                {
                    // A failed scan marks the whole response as failed, but the other scans are
                    // still waited for.
                    response.ok = false;
                    response.error = true;
                }
                left--;
                // The last scan to report, in whatever order the scans finish, calls Finish.
                if (left == 0)
                {
                    Finish(response, callback);
                }
            });
        }
    }
}

public class ServerStatusResponse : ResponseBase
{
    public long unixtime;
    public bool? isMaintenance;
    public string maintenanceMessage;

    protected override void CustomParse()
    {
        // A missing unixtime becomes 0.
        unixtime = ParseLongResult("unixtime") ?? 0;
        string maintenance = ParseStringResult("isMaintenance");
        // bool.Parse accepts "true" or "false" in any case and throws FormatException on other
        // text; if the field is absent, the value is null.
        isMaintenance = maintenance == null ? (bool?)null : bool.Parse(maintenance);
        maintenanceMessage = ParseStringResult("maintenanceMessage");
    }
}

/// <summary>
/// The account as the server keeps it.
/// </summary>
public class AccountSyncResponse : ResponseBase
{
    public string accountId;
    public string facebookId;
    public int level;
    public int exp;
    public int thapPoint;
    public int thapCoin;
    public int tmTicket;
    public List<string> passes = new List<string>();
    public string fsdId;
    public int fsdLimit;
    public long vipTimeRemain;

    protected override void CustomParse()
    {
        accountId = ParseStringResult("accountId");
        facebookId = ParseStringResult("facebookId");
        // Missing numbers become 0.
        level = ParseIntResult("level") ?? 0;
        exp = ParseIntResult("exp") ?? 0;
        thapPoint = ParseIntResult("thapPoint") ?? 0;
        thapCoin = ParseIntResult("thapCoin") ?? 0;
        tmTicket = ParseIntResult("tmTicket") ?? 0;
        fsdId = ParseStringResult("fsdId");
        fsdLimit = ParseIntResult("fsdLimit") ?? 0;
        vipTimeRemain = ParseLongResult("vipTimeRemain") ?? 0;
        // The list is reused, so it is emptied on every parse.
        passes.Clear();
        if (json.ContainsKey("passes"))
        {
            // passes must be a list whose entries are strings, or the casts throw.
            foreach (object pass in (List<object>)json["passes"])
            {
                passes.Add((string)pass);
            }
        }
    }
}

/*
 * Builds requests to the notification table server script for the stored OneSignal id and queues
 * them on DatabaseHubWorker. The public methods differ only in the extra query string they pass.
 * Call builds the URL from the first resolved server endpoint, the account id, the escaped OS name
 * and the detected regions. On completion the result is parsed into a oneSigSyncResponse and
 * handed to the caller's callback. currentTransaction holds the most recently queued request.
 */
using System;
using UnityEngine;
using Type = System.Type;
public static class NotiTableTransaction {
    private static DatabaseHubTransaction currentTransaction = null;

    /// <summary>
    /// True from enqueueing a request until a completion callback clears the field.
    /// </summary>
    public static bool IsTransactioning { get { return currentTransaction != null; } }

    public static DatabaseHubTransaction Subscribe(Action<oneSigSyncResponse> callback) {
        return Call(null, ServerScripts.Core_NotiTable, "&onesigid=" + PushNotiSettings.OneSignalId + "&subscribe=1", false, HandleSyncResult, callback);
    }

    [Obsolete]
    public static DatabaseHubTransaction Unsubscribe(Action<oneSigSyncResponse> callback) {
        return Call(null, ServerScripts.Core_NotiTable, "&onesigid=" + PushNotiSettings.OneSignalId, false, HandleSyncResult, callback);
    }

    public static DatabaseHubTransaction CheckStatus(Action<oneSigSyncResponse> callback) {
        return Call(null, ServerScripts.Core_NotiTable, "&onesigid=" + PushNotiSettings.OneSignalId + "&filter=status", false, HandleSyncResult, callback);
    }

    private static DatabaseHubTransaction Call(string customEndpoint, string script, string addUrlParams, bool syncAfter, Action<oneSigSyncResponse> resultHandler, Action<oneSigSyncResponse> callback = null, bool forceBypass = false) {
        // A new GUID per request is stored on the response only; it is not added to the URL.
        string requestToken = Guid.NewGuid().ToString();

        //Determine URL
        string endpoint = string.IsNullOrEmpty(customEndpoint) ? ServerSettings.ResolvedServerEndPoint[0] : customEndpoint;
        string url = endpoint + "/" + script;
        // The OS name is escaped because it can contain spaces and other characters that are not
        // allowed in a URL. The extra parameters are added after this fixed part.
        url += "?aid=" + AccountPortal.CurrentAccountID + "&os=" + Uri.EscapeDataString(SystemInfo.operatingSystem) + "&appregionid=" + AppRegionMeta.DetectedAppRegionId + "&userregionid=" + AppRegionMeta.DetectedUserRegionId;
        url += addUrlParams;

        //Prep Transaction
        DatabaseHubTransaction onesigTransaction = new DatabaseHubTransaction(url, true, null);

        oneSigSyncResponse response = new oneSigSyncResponse();
        response.transaction = onesigTransaction;
        response.requestToken = requestToken;
        response.script = script;

        // The field is cleared before parsing and before the caller's callback runs. A callback
        // that queues a new request therefore leaves currentTransaction pointing at that new
        // request.
        onesigTransaction.callback = (DatabaseHubTransaction t) => {
            onesigTransaction = null;
            currentTransaction = null;

            response.ParseTransaction(t);

            if (callback != null) {
                callback(response);
            }
        };

        DatabaseHubWorker.Enqueue(onesigTransaction);
        currentTransaction = onesigTransaction;

        return onesigTransaction;
    }

    static void HandleSyncResult(oneSigSyncResponse response) { }
}

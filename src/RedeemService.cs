/*
 * Sends store purchase receipts to the server so it can credit the account, then applies the TP
 * balance or VIP time it reports. Both Purchase overloads call Redeem with method "Purchase" and
 * amount 0; the shorter one sends no store-billing signature, original JSON or payload. Only one
 * request may be pending: currentTransaction is set before queueing and cleared when the reply
 * arrives.
 */
using System;
using System.Collections.Generic;

public static class RedeemService
{
    static DatabaseHubTransaction currentTransaction;

    public static bool IsTransactioning
    {
        get
        {
            return currentTransaction != null;
        }
    }

    public static DatabaseHubTransaction Purchase(string transactionId, string iapid, string receipt, bool tryRestore, Action<RedeemResponse> callback)
    {
        return Redeem(AccountPortal.CurrentAccountID, AccountPortal.CurrentAccountConnectedFacebookID, transactionId, "Purchase", 0, iapid, receipt, null, null, null, tryRestore, callback);
    }

    public static DatabaseHubTransaction Purchase(string transactionId, string iapid, string receipt, string iab_signature, string iab_originalJson, string iab_developerPayload, bool tryRestore, Action<RedeemResponse> callback)
    {
        return Redeem(AccountPortal.CurrentAccountID, AccountPortal.CurrentAccountConnectedFacebookID, transactionId, "Purchase", 0, iapid, receipt, iab_signature, iab_originalJson, iab_developerPayload, tryRestore, callback);
    }

    /// <summary>
    /// While a request is pending, callback gets an error response at once and null is returned
    /// without contacting the server.
    /// </summary>
    static DatabaseHubTransaction Redeem(string accountId, string facebookId, string redeemId, string method, int amount, string iapid, string receipt, string iab_signature, string iab_originalJson, string iab_developerPayload, bool tryRestore, Action<RedeemResponse> callback)
    {
        if (IsTransactioning)
        {
            if (callback != null)
            {
                RedeemResponse invalidResponse = new RedeemResponse();
                invalidResponse.error = true;
                callback(invalidResponse);
            }
            return null;
        }

        string signature;
        // The signature is escaped with Uri.EscapeDataString before going into the form; a null or
        // empty one is left out.
        if (!String.IsNullOrEmpty(iab_signature))
        {
            signature = Uri.EscapeDataString(iab_signature);
        }
        else
        {
            signature = String.Empty;
        }
        string token = Guid.NewGuid().ToString();
        string script = String.Empty;

        // ThapPoint items use the redeem script and VIP items the VIP redeem script; for any other
        // id the script stays empty.
        if (IAPTable.Instance.IsThapPoint(iapid))
        {
            script = ServerScripts.Core_Redeem;
        }
        else if (IAPTable.Instance.IsVIP(iapid))
        {
            script = ServerScripts.Core_VIPRedeem;
        }

        // tryRestore is appended through bool.ToString, so it arrives as "True" or "False".
        string finalurl = ServerSettings.ResolvedServerEndPoint[1] + "/" + script + "?token=" + token + "&aid=" + accountId + "&fid=" + facebookId + "&rid=" + redeemId + "&method=" + method + "&amount=" + amount + "&tryrestore=" + tryRestore;
        if (!String.IsNullOrEmpty(iapid))
        {
            finalurl += "&iapid=" + iapid;
        }

        // Receipt and store-billing fields go in the form body under rcpt, sn, oj and dp, each
        // only when non-empty.
        Dictionary<string, string> form = new Dictionary<string, string>();
        if (!String.IsNullOrEmpty(receipt))
        {
            form.Add("rcpt", receipt);
        }
        if (!String.IsNullOrEmpty(signature))
        {
            form.Add("sn", signature);
        }
        if (!String.IsNullOrEmpty(iab_originalJson))
        {
            form.Add("oj", iab_originalJson);
        }
        if (!String.IsNullOrEmpty(iab_developerPayload))
        {
            form.Add("dp", iab_developerPayload);
        }
        DatabaseHubTransaction readTransaction =
            new DatabaseHubTransaction(finalurl, true, form);
        RedeemResponse response = new RedeemResponse();
        response.transaction = readTransaction;
        response.requestToken = token;
        response.script = script;
        // Pending state is cleared before parsing so callback may start another redeem; Handle
        // runs only for a parsed reply, and callback runs either way before the transaction is
        // disposed.
        readTransaction.callback = (t) =>
        {
            readTransaction = null;
            currentTransaction = null;
            if (response.ParseTransaction(t))
            {
                // handle redeem changes
                Handle(response);
            }
            else
            {
                // interrput
            }
            if (callback != null)
            {
                callback(response);
            }
            t.Dispose();
        };
        currentTransaction = readTransaction;
        DatabaseHubWorker.Enqueue(readTransaction);
        return readTransaction;
    }

    /// <summary>
    /// newThapPoint replaces the TP balance and timeRemain updates the VIP expiry, each only when
    /// present.
    /// </summary>
    static void Handle(RedeemResponse response)
    {
        if (response.newThapPoint.HasValue)
        {
            AccountPortal.CurrentAccountThapPoint = response.newThapPoint.Value;
        }

        if (response.timeRemain.HasValue)
        {
            VIPManagerInstance.Instance.UpdateExpireTime(response.timeRemain.Value);
        }
    }
}

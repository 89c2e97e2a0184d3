/*
 * Redeems a serial code on the server and reports the outcome through message boxes and the
 * callback. Submission is refused while this class, AccountSync or any table has a request
 * pending. Every reply, whether ok, rejected or unparsed, first triggers AccountSync.Sync; when it
 * finishes, the server's success or error message is shown if present, and the callback runs after
 * that box is dismissed, or directly when there is no message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SerialSubmit {
    public SerialSubmit() {
    }
    static DatabaseHubTransaction currentTransaction;

    public static bool IsTransactioning {
        get {
            // Wider than the other services' checks: a pending account sync or table request also
            // blocks a serial submission.
            return currentTransaction != null || AccountSync.IsTransactioning || TableBase.IsAnyTableTransactioning;
        }
    }

    /// <summary>
    /// When blocked, calls back with an error response at once and returns null.
    /// </summary>
    public static DatabaseHubTransaction Submit(string serial, Action<SerialSubmitResponse> callback) {
        if (IsTransactioning) {
            if (callback != null) {
                SerialSubmitResponse invalidResponse = new SerialSubmitResponse();
                invalidResponse.error = true;
                callback(invalidResponse);
            }
            return null;
        }

        string token = Guid.NewGuid().ToString();
        string script = ServerScripts.Core_SerialSubmit;
        string finalurl = ServerSettings.ResolvedServerEndPoint[1] + "/" + script
            + "?token=" + token
            + "&aid=" + AccountPortal.CurrentAccountID
            + "&fid=" + AccountPortal.CurrentAccountConnectedFacebookID
            + "&srl=" + serial;
        DatabaseHubTransaction serialTransaction =
            new DatabaseHubTransaction(finalurl, true);
        SerialSubmitResponse response = new SerialSubmitResponse();
        response.transaction = serialTransaction;
        response.requestToken = token;
        response.script = script;

        serialTransaction.callback = (t) => {
            ActivityView.Hide();

            // Cleared first, so IsTransactioning no longer counts this submission while the
            // follow-up sync runs.
            serialTransaction = null;
            currentTransaction = null;
            // A parsed ok reply goes to Handle; a parsed reply that is not ok and an unparsed
            // reply both sync the account and then show serialErrorMessage when present.
            if (response.ParseTransaction(t)) {
                if (response.ok) {
                    Handle(response, callback);
                }
                else {
                    AccountSync.Sync((s) => {
                        if (!String.IsNullOrEmpty(response.serialErrorMessage)) {
                            MsgBox.OK(Locale.Strings.error, response.serialErrorMessage, () => {
                                if (callback != null) {
                                    callback(response);
                                }
                            });
                        }
                        else {
                            if (callback != null) {
                                callback(response);
                            }
                        }
                    }, false);
                }
            }
            else {
                // interrput
                AccountSync.Sync((s) => {
                    if (!String.IsNullOrEmpty(response.serialErrorMessage)) {
                        MsgBox.OK(Locale.Strings.error, response.serialErrorMessage, () => {
                            if (callback != null) {
                                callback(response);
                            }
                        });
                    }
                    else {
                        if (callback != null) {
                            callback(response);
                        }
                    }
                }, false);
            }
            t.Dispose();
        };
        currentTransaction = serialTransaction;
        DatabaseHubWorker.Enqueue(serialTransaction);
        return serialTransaction;
    }

    /// <summary>
    /// On success the account is resynced before anything is shown, and the reward is tracked only
    /// when a success message is present.
    /// </summary>
    static void Handle(SerialSubmitResponse response, Action<SerialSubmitResponse> callback) {
        if (response.ok) {
            AccountSync.Sync((s) => {
                if (!String.IsNullOrEmpty(response.serialSuccessMessage)) {
                    Dictionary<string, object> json = response.json;
                    long value = 0;
                    // The reward type picks the analytic: "Coins" as a TC amount, "Gems" as a TP
                    // amount and "TmTicket" as a ticket count, each through Convert.ToInt64, and
                    // "Level" as the song id string; any other type is not tracked.
                    if (json["type"].ToString() == "Coins") {
                        value = Convert.ToInt64(json["value"]);
                        MeldaniaAnalyticsTagManager.TrackEventSerialTC(value);
                    }
                    else if (json["type"].ToString() == "Gems") {
                        value = Convert.ToInt64(json["value"]);
                        MeldaniaAnalyticsTagManager.TrackEventSerialTP(value);
                    }
                    else if (json["type"].ToString() == "Level") {
                        MeldaniaAnalyticsTagManager.TrackEventSerialSong(json["value"].ToString());
                    }
                    else if (json["type"].ToString() == "TmTicket") {
                        value = Convert.ToInt64(json["value"]);
                        MeldaniaAnalyticsTagManager.TrackEventTicketEarnedSerial(value);
                    }
                    
                    MsgBox.OK(Locale.Strings.success, response.serialSuccessMessage, () => {
                        if (callback != null) {
                            callback(response);
                        }
                    });
                }
                else {
                    if (callback != null) {
                        callback(response);
                    }
                }
            }, false);
        }
        else {
            if (callback != null) {
                callback(response);
            }
        }
    }
}

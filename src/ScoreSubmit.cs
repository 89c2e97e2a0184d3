/*
 * Submits the result of a finished play to the server and applies the records it sends back. Only
 * one submission may be pending; a second call gets an error response at once. A parsed reply
 * triggers the accuracy analytic and Handle, which stores score records, new experience and TC
 * totals, and playlist slot changes.
 */
using System;

public static class ScoreSubmit
{
    static DatabaseHubTransaction currentTransaction;

    public static bool IsTransactioning
    {
        get
        {
            return currentTransaction != null;
        }
    }

    static void SendAnalytic(float accuracy)
    {
        MeldaniaAnalyticsTagManager.TrackEventScreenSongSessionSummary(accuracy);
    }

    public static DatabaseHubTransaction Submit(bool isBrivotraMode, string accountId, string facebookId, string productId, string playRequestId, Lane mode, Difficulty difficulty, int score, int combo, int perfect, float accuracy, bool isdead, Action<ScoreSubmitResponse> callback)
    {
        if (IsTransactioning)
        {
            if (callback != null)
            {
                ScoreSubmitResponse invalidResponse = new ScoreSubmitResponse();
                invalidResponse.error = true;
                callback(invalidResponse);
            }
            return null;
        }

        string token = Guid.NewGuid().ToString();
        string script = ServerScripts.Core_ScoreSubmit;
        // accuracy uses the invariant culture so the separator is always a dot: 0.95 is sent as
        // "0.95" even where the locale writes "0,95". difficulty is appended through its ToString.
        string finalurl = ServerSettings.ResolvedServerEndPoint[1] + "/" + script
            + "?token=" + token
            + "&aid=" + accountId
            + "&fid=" + facebookId
            + "&pid=" + productId
            + "&prid=" + playRequestId
            + "&ss=" + score
            + "&sc=" + combo
            + "&sp=" + perfect
            + "&acy=" + accuracy.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + "&m=" + GameModeKeys.GetModeString(mode)
            + "&d=" + difficulty;
        // Both flags are left out of the query entirely when false.
        if (isBrivotraMode)
        {
            finalurl += "&istm=1";
        }
        if (isdead)
        {
            finalurl += "&isde=1";
        }
        DatabaseHubTransaction submitTransaction =
            new DatabaseHubTransaction(finalurl, true);
        ScoreSubmitResponse response = new ScoreSubmitResponse();
        response.transaction = submitTransaction;
        response.requestToken = token;
        response.script = script;
        // Shown before queueing and hidden first in the reply handler, before any callback runs.
        ActivityView.Show(String.Empty);
        submitTransaction.callback = (t) =>
        {
            ActivityView.Hide();

            submitTransaction = null;
            currentTransaction = null;
            // Analytics and Handle run only when the reply parses; callback gets the response
            // either way.
            if (response.ParseTransaction(t))
            {
                SendAnalytic(accuracy);

                // handle score changes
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
        currentTransaction = submitTransaction;
        DatabaseHubWorker.Enqueue(submitTransaction);
        return submitTransaction;
    }

    static void Handle(ScoreSubmitResponse response)
    {
        // Score records are replaced with scoresVersion; experience and TC change only when
        // present.
        AccountScoresTable.Instance.SetRecordLocal(response.scoresVersion, response.json);

        if (response.expTotal.HasValue)
        {
            AccountPortal.CurrentAccountExp = response.expTotal.Value;
        }
        if (response.tcTotal.HasValue)
        {
            AccountPortal.CurrentAccountThapCoin = response.tcTotal.Value;
        }
        foreach (var bumpedPlaylist in response.playlistMaxSlot)
        {
            // A playlist missing from playlistNextLevel or playlistVIP gets an empty string for
            // that value; its slot value and playlistVersion go to AddPlaylist when the client
            // lacks the playlist and to UpdateSlot otherwise.
            string nextLevel = response.playlistNextLevel.ContainsKey(bumpedPlaylist.Key) ? response.playlistNextLevel[bumpedPlaylist.Key] : String.Empty;
            if (!AccountPlaylistTable.Instance.HasPlaylist(bumpedPlaylist.Key))
            {
                // 「正常」情況下，client沒有playlist記錄
                // 將update時傳下來的VIP字串裝入playlist中
                string vipstr = String.Empty;

                if (response.playlistVIP.ContainsKey(bumpedPlaylist.Key))
                {
                    vipstr = response.playlistVIP[bumpedPlaylist.Key];
                }

                AccountPlaylistTable.Instance.AddPlaylist(bumpedPlaylist.Key, bumpedPlaylist.Value, vipstr, nextLevel, response.playlistVersion);
            }
            else
            {
                // 寫入下一個等級
                AccountPlaylistTable.Instance.UpdateSlot(bumpedPlaylist.Key, bumpedPlaylist.Value, nextLevel, response.playlistVersion);
            }
            
        }
    }
}

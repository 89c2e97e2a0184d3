using System;
using System.Collections.Generic;

/// <summary>
/// Completes an achievement of the account on the server, which pays its rewards, then shows the
/// message with the rewards and calls back whether this call completed it. One already completed
/// calls back false at once. For a one-off achievement the account's achievement id is the
/// achievement's own (accountAchievementId null); a per-song one names both.
/// </summary>
public static class AchievementCompleteDialog
{
    public const string Script = "v1.3/core/achievement.obj";

    public static void TryComplete(string achievementId, string accountAchievementId, string message)
    {
        TryComplete(achievementId, accountAchievementId, message, null, null);
    }

    public static void TryComplete(string achievementId, string accountAchievementId, string message, string title, Action<bool> callback)
    {
        string accountAchievementKey = accountAchievementId ?? achievementId;
        if (AccountAchievementsTable.Instance.IsCompleted(accountAchievementKey))
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        string token = Guid.NewGuid().ToString();
        string url = ServerSettings.ResolvedServerEndPoint[0] + "/" + Script + "?token=" + token + "&aid=" + AccountPortal.CurrentAccountID + "&achid=" + achievementId + "&acid=" + accountAchievementKey;
        DatabaseHubTransaction transaction = new DatabaseHubTransaction(url, true, new Dictionary<string, string>());
        AchievementCompleteResponse response = new AchievementCompleteResponse();
        response.requestToken = token;
        response.script = Script;
        transaction.callback = (t) =>
        {
            bool parsed = response.ParseTransaction(t);
            t.Dispose();
            if (!parsed || !response.ok)
            {
                MsgBox.OK(Locale.Strings.error, Locale.Strings.connectionFailed_msg, () => Done(callback, false));
                return;
            }
            AccountPortal.CurrentAccountThapPoint = response.thapPoint;
            AccountPortal.CurrentAccountThapCoin = response.thapCoin;
            AccountPortal.CurrentAccountTmTicket = response.tmTicket;
            // The account's achievements are read again, so IsCompleted sees the server's state.
            AccountAchievementsTable.Instance.Scan((scanned) =>
            {
                MsgBox.OK(title ?? Locale.Strings.success, message + response.rewards, () => Done(callback, response.isJustCompleted));
            });
        };
        DatabaseHubWorker.Enqueue(transaction);
    }

    static void Done(Action<bool> callback, bool isJustCompleted)
    {
        if (callback != null)
        {
            callback(isJustCompleted);
        }
    }
}

public class AchievementCompleteResponse : ResponseBase
{
    public bool isJustCompleted;
    /// <summary>The rewards paid, one "+amount name" line each.</summary>
    public string rewards;
    public int thapPoint;
    public int thapCoin;
    public int tmTicket;

    protected override void CustomParse()
    {
        isJustCompleted = ParseStringResult("isJustCompleted") == bool.TrueString;
        thapPoint = ParseIntResult("thapPoint") ?? 0;
        thapCoin = ParseIntResult("thapCoin") ?? 0;
        tmTicket = ParseIntResult("tmTicket") ?? 0;
        rewards = string.Empty;
        Dictionary<string, object> paid = json.ContainsKey("rewards") ? json["rewards"] as Dictionary<string, object> : null;
        if (paid != null)
        {
            foreach (KeyValuePair<string, object> reward in paid)
            {
                rewards += "\n+" + reward.Value + " " + reward.Key;
            }
        }
    }
}

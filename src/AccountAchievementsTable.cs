/*
 * Exposes one shared instance of a table of account achievement records and answers lookups by
 * achievement id, including whether an achievement is completed.
 */
using UnityEngine;

public class AccountAchievementsTable : TableBase
{
    public AccountAchievementsTable()
    {
    }
    static AccountAchievementsTable()
    {
        Instance = new AccountAchievementsTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("accountachievements.cache"), "AccountAchievements", "AccountId", "AccountAchievementId");
    }
    public static AccountAchievementsTable Instance { get; private set; }

    /// <summary>
    /// Scans every loaded item in order and returns the first whose range key matches, or null when
    /// none does.
    /// </summary>
    public DdbItem GetAccountAchievement(string accountAchievementId)
    {
        foreach (DdbItem item in ddbTable.Items)
        {
            if (item.GetRangeKey() == accountAchievementId)
            {
                return item;
            }
        }
        return null;
    }

    public bool IsCompleted(string accountAchievementId)
    {
        DdbItem item = GetAccountAchievement(accountAchievementId);
        if (item == null)
        {
            return false;
        }
        // Completed only when the attribute is exactly "Yes"; an unknown id counts as not
        // completed.
        return item.GetAttribute("IsCompleted") == "Yes";
    }
}

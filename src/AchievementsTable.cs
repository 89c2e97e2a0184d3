/// <summary>
/// The game's achievements; "Rewards" holds the rewards as JSON, e.g. {"ThapCoin":50}.
/// </summary>
public class AchievementsTable : TableBase
{
    static AchievementsTable()
    {
        Instance = new AchievementsTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("achievements.cache"), "Achievements", "AchievementId", null);
    }
    public static AchievementsTable Instance { get; private set; }

    /// <summary>
    /// Null for an unknown achievement.
    /// </summary>
    public string GetRewardsJSON(string achievementId)
    {
        DdbItem achievement = ddbTable.GetItem(achievementId, null);
        return achievement == null ? null : achievement.GetAttribute("Rewards");
    }
}

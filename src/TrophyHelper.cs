using System;

/// <summary>
/// The all-trophy achievement of a song: its rewards are the achievement "trophies_" + product id
/// ("trophies_brivotra_" + product id in Brivotra mode); each chart is completed on its own, as
/// that id + "_" + lane count + "_" + difficulty, e.g. "trophies_song_tp_4_Normal".
/// </summary>
public static class TrophyHelper
{
    public static string GetAllTrophyAchievementIdBase(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        return (isBrivotraMode ? "trophies_brivotra_" : "trophies_") + productId;
    }

    public static string GetAllTrophyAchievementIdAccount(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        return GetAllTrophyAchievementIdBase(isBrivotraMode, productId, lane, difficulty) + "_" + (int)lane + "_" + difficulty;
    }

    /// <summary>
    /// A trophy is held once its count in the scores table is above zero.
    /// </summary>
    public static bool HasTrophy(TrophyType type, bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        switch (type)
        {
            case TrophyType.Clear:
                return AccountScoresTable.Instance.GetClearCount(isBrivotraMode, productId, lane, difficulty) > 0;
            case TrophyType.AllCombo:
                return AccountScoresTable.Instance.GetAllComboCount(isBrivotraMode, productId, lane, difficulty) > 0;
            default:
                return AccountScoresTable.Instance.GetAllPerfectOrBrivotraCount(isBrivotraMode, productId, lane, difficulty) > 0;
        }
    }

    public static bool IsAllTrophy(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        foreach (TrophyType type in Enum.GetValues(typeof(TrophyType)))
        {
            if (!HasTrophy(type, isBrivotraMode, productId, lane, difficulty))
            {
                return false;
            }
        }
        return true;
    }
}

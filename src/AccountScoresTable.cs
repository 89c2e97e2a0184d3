using System;
using System.Collections.Generic;

/// <summary>
/// The current account's trophy counts per product, mode, lanes and difficulty; the range key
/// "ScoreId" is productId_Mode_Lanes_Difficulty as the score submit sends them, e.g.
/// "song_tp_Standard_4K_Normal" (Mode is "Standard" or "Brivotra").
/// </summary>
public class AccountScoresTable : TableBase
{
    static AccountScoresTable()
    {
        Instance = new AccountScoresTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("accountscores.cache"), "AccountScores", "AccountId", "ScoreId");
    }
    public static AccountScoresTable Instance { get; private set; }

    public int GetClearCount(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        return GetCount(isBrivotraMode, productId, lane, difficulty, "ClearCount");
    }

    public int GetAllComboCount(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        return GetCount(isBrivotraMode, productId, lane, difficulty, "AllComboCount");
    }

    public int GetAllPerfectOrBrivotraCount(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty)
    {
        return GetCount(isBrivotraMode, productId, lane, difficulty, "AllPerfectOrBrivotraCount");
    }

    /// <summary>
    /// Takes the score records a server reply holds under "scores".
    /// </summary>
    public void SetRecordLocal(long? version, Dictionary<string, object> json)
    {
        TakeRecords(json, "scores", version);
    }

    private int GetCount(bool isBrivotraMode, string productId, Lane lane, Difficulty difficulty, string name)
    {
        string scoreId = productId + "_" + (isBrivotraMode ? "Brivotra" : "Standard") + "_" + GameModeKeys.GetModeString(lane) + "_" + difficulty;
        DdbItem score = ddbTable.GetItem(AccountPortal.CurrentAccountID, scoreId);
        int count;
        return score != null && int.TryParse(score.GetAttribute(name), out count) ? count : 0;
    }
}

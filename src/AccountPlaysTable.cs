using System;
using System.Collections.Generic;

/// <summary>
/// The current account's plays of each product on its last played day: one count attribute per
/// kind of play ("FreePlay", "PassPlay", ...) and the "PlayedDate" they were counted on.
/// </summary>
public class AccountPlaysTable : TableBase
{
    static AccountPlaysTable()
    {
        Instance = new AccountPlaysTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("accountplays.cache"), "AccountPlays", "AccountId", "ProductId");
    }
    public static AccountPlaysTable Instance { get; private set; }

    /// <summary>
    /// Today's plays of that kind; 0 when the product was last played on another day.
    /// </summary>
    public int GetPlayCount(string productId, string kind)
    {
        DdbItem plays = ddbTable.GetItem(AccountPortal.CurrentAccountID, productId);
        DateTime playedDate;
        int count;
        if (plays == null || !DateTimeLib.TryParseDateString(plays.GetAttribute("PlayedDate"), out playedDate) || playedDate.Date != DateTimeLib.BrivotraTime.Date)
        {
            return 0;
        }
        return int.TryParse(plays.GetAttribute(kind), out count) ? count : 0;
    }

    /// <summary>
    /// Today's free plays have reached the product's free daily limit.
    /// </summary>
    public bool ReachedFreeLimit(string productId)
    {
        return GetPlayCount(productId, "FreePlay") >= ProductsTable.Instance.GetFreeDailyLimit(productId);
    }

    /// <summary>
    /// Today's pass plays have reached the product's "PassDailyLimit".
    /// </summary>
    public bool ReachedPassLimit(string productId)
    {
        DdbItem product = ProductsTable.Instance.GetProduct(productId);
        int limit;
        int.TryParse(product == null ? null : product.GetAttribute("PassDailyLimit"), out limit);
        return GetPlayCount(productId, "PassPlay") >= limit;
    }

    /// <summary>
    /// Takes the play records a server reply holds under "plays", counted on playedDate.
    /// </summary>
    public void SetRecordLocal(Dictionary<string, object> json, long? version, string playedDate)
    {
        TakeRecords(json, "plays", version, "PlayedDate", playedDate);
    }
}

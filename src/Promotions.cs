/*
 * Decides whether a product is the free song of the day, the free song of the week or on weekly
 * sale. The day song is the single id in FSDId, limited by its "FreePlay" count in the plays
 * table; the week song and the sale come from product dates matched to the current week, anchored
 * on Monday and Wednesday. Owned products never count as free or on sale, and the ignore flags
 * skip single checks.
 */
using System;
using UnityEngine;

public static class Promotions
{
    public const DayOfWeek FSWDayOfWeek = DayOfWeek.Monday;
    public const DayOfWeek WLSDayOfWeek = DayOfWeek.Wednesday;

    public static string FSDId { get; set; }
    static int _fsdLimit = 1;
    /// <summary>
    /// Zero or negative values are stored as 1, e.g. setting 0 or -3 leaves the limit at 1.
    /// </summary>
    public static int FSDLimit { get { return _fsdLimit; } set { _fsdLimit = value; if (_fsdLimit <= 0) { _fsdLimit = 1; } } }

    public static bool IsFSD(string productId, bool ignoreLimit = false, bool ignoreInventory = false)
    {
        if (FSDId != productId)
        {
            return false;
        }

        if (!ignoreInventory)
        {
            // songs already bought cannot be free
            if (InventoryTable.Instance.HasProduct(productId))
            {
                return false;
            }
        }
        if (!ignoreLimit)
        {
            // check if user has reached free play day limits?
            if (ReachedFSDLimit)
            {
                return false;
            }
        }

        return true;
    }
    public static int FSDPlayCount
    {
        get
        {
            return AccountPlaysTable.Instance.GetPlayCount(FSDId, "FreePlay");
        }
    }
    public static bool ReachedFSDLimit
    {
        get
        {
            // With the default limit of 1, the first recorded free play of FSDId reaches the
            // limit.
            return FSDPlayCount >= FSDLimit;
        }
    }

    public static bool IsFSW(string productId, bool ignoreWeek = false, bool ignoreLimit = false, bool ignoreInventory = false)
    {
        string date = ProductsTable.Instance.FreeSongOfTheWeekDate(productId);
        if (String.IsNullOrEmpty(date))
        {
            return false;
        }
        // True when DateTimeLib yields the same Monday-anchored string for the product's date and
        // for now.
        bool isCurrentWeek = DateTimeLib.RecentDayOfWeekStringOf(date, FSWDayOfWeek) == DateTimeLib.RecentDayOfWeekString(FSWDayOfWeek);

        // date not current week date or week not ignored
        if (!ignoreWeek && !isCurrentWeek)
        {
            return false;
        }

        if (!ignoreInventory)
        {
            // songs already bought cannot be free
            if (InventoryTable.Instance.HasProduct(productId))
            {
                return false;
            }
        }

        if (!ignoreLimit)
        {
            // check if user has reached free play day limit?
            if (ReachedFSWLimit(productId))
            {
                return false;
            }
        }

        return true;
    }

    public static string GetFSWWeek(string productId)
    {
        string date = ProductsTable.Instance.FreeSongOfTheWeekDate(productId);
        if (String.IsNullOrEmpty(date))
        {
            return null;
        }
        return DateTimeLib.RecentDayOfWeekStringOf(date, FSWDayOfWeek);
    }

    /// <summary>
    /// Reads the product's own free quota from the products table, not the day-song play count; a
    /// quota of 0 or less counts as reached.
    /// </summary>
    public static bool ReachedFSWLimit(string productId)
    {
        return ProductsTable.Instance.GetFreeQuotaLeft(productId) <= 0;
    }

    public static bool IsWLS(string productId, bool ignoreWeek = false, bool ignoreInventory = false)
    {
        string date = ProductsTable.Instance.WeeklySaleWeekDate(productId);
        if (String.IsNullOrEmpty(date))
        {
            return false;
        }
        bool isCurrentWeek = DateTimeLib.RecentDayOfWeekStringOf(date, WLSDayOfWeek) == DateTimeLib.RecentDayOfWeekString(WLSDayOfWeek);

        // date not current week date or week not ignored
        if (!ignoreWeek && !isCurrentWeek)
        {
            return false;
        }
        if (!ignoreInventory)
        {
            // songs already bought cannot be on sale
            if (InventoryTable.Instance.HasProduct(productId))
            {
                return false;
            }
        }

        // Unlike IsFSW, no play limit is checked.
        return true;
    }
}

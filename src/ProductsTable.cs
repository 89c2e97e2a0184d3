using System;

/// <summary>
/// Songs ("Level") and skins ("Skin") with their dates, prices and free-play rules. Dates are
/// compared with the server-adjusted DateTimeLib.BrivotraTime; a Brivotra-mode date is the
/// attribute of the same name with the "Brivotra" prefix.
/// </summary>
public class ProductsTable : TableBase
{
    static ProductsTable()
    {
        Instance = new ProductsTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("products.cache"), "Products", "ProductId", null);
    }
    public static ProductsTable Instance { get; private set; }

    public DdbItem GetProduct(string productId)
    {
        return ddbTable.GetItem(productId, null);
    }

    public bool ProductExist(string productId)
    {
        return GetProduct(productId) != null;
    }

    public bool HasAttribute(string productId, string name)
    {
        return !string.IsNullOrEmpty(Get(productId, name));
    }

    public string GetName(string productId)
    {
        return Get(productId, "Name");
    }

    public string GetDisplayName(string productId)
    {
        return Get(productId, "DisplayName");
    }

    public string GetLabelId(string productId)
    {
        return Get(productId, "LabelId");
    }

    public bool IsLevelProduct(string productId)
    {
        return Get(productId, "ProductType") == "Level";
    }

    public bool IsSkinProduct(string productId)
    {
        return Get(productId, "ProductType") == "Skin";
    }

    public bool IsBrivotraModeExclusive(string productId)
    {
        return Get(productId, "BrivotraExclusive") == "Yes";
    }

    /// <summary>
    /// Shown in the mode from its visible date on (a product without one is not shown in that
    /// mode, a Brivotra-exclusive one never in the standard mode) until it expires; the flags
    /// also show it before that date or after expiry.
    /// </summary>
    public bool IsVisible(bool isBrivotraMode, string productId, bool includeUpcoming, bool includeExpired)
    {
        string visibleDate = Get(productId, ModeKey(isBrivotraMode, "VisibleDate"));
        if (string.IsNullOrEmpty(visibleDate) || (!isBrivotraMode && IsBrivotraModeExclusive(productId)))
        {
            return false;
        }
        if (!includeUpcoming && !HasPassed(visibleDate))
        {
            return false;
        }
        return includeExpired || !IsExpired(isBrivotraMode, productId, true);
    }

    /// <summary>
    /// Released from its release date on; a product without one is released.
    /// </summary>
    public bool IsReleased(bool isBrivotraMode, string productId)
    {
        string releaseDate = Get(productId, ModeKey(isBrivotraMode, "ReleaseDate"));
        return string.IsNullOrEmpty(releaseDate) || HasPassed(releaseDate);
    }

    public string GetExpireDate(bool isBrivotraMode, string productId)
    {
        return Get(productId, ModeKey(isBrivotraMode, "ExpireDate"));
    }

    /// <summary>
    /// Expired once its expire date's whole day is over. A product in the inventory never expires
    /// for its owner unless ignoreInventory is set.
    /// </summary>
    public bool IsExpired(bool isBrivotraMode, string productId, bool ignoreInventory)
    {
        DateTime expireDate;
        if (!DateTimeLib.TryParseDateString(GetExpireDate(isBrivotraMode, productId), out expireDate))
        {
            return false;
        }
        if (!ignoreInventory && InventoryTable.Instance.HasProduct(productId))
        {
            return false;
        }
        return DateTimeLib.BrivotraTime >= expireDate.AddDays(1);
    }

    public bool IsFreeForever(string productId)
    {
        return Get(productId, "FreeForever") == "Yes";
    }

    /// <summary>
    /// Free to play: forever, or a number of free plays a day.
    /// </summary>
    public bool IsFreeActive(string productId)
    {
        return IsFreeForever(productId) || GetFreeDailyLimit(productId) > 0;
    }

    public int GetFreeDailyLimit(string productId)
    {
        return GetInt(productId, "FreeDailyLimit");
    }

    /// <summary>
    /// Free plays left today: the daily limit less today's FreePlay count, never below 0.
    /// </summary>
    public int GetFreeQuotaLeft(string productId)
    {
        return Math.Max(0, GetFreeDailyLimit(productId) - AccountPlaysTable.Instance.GetPlayCount(productId, "FreePlay"));
    }

    public bool IsFreeForeverOrHasFreeQuotaLeft(string productId)
    {
        return IsFreeForever(productId) || GetFreeQuotaLeft(productId) > 0;
    }

    /// <summary>
    /// Plays can be paid with coins when the product has a coin price.
    /// </summary>
    public bool IsAllowThapCoin(string productId)
    {
        return GetArcadeThapCoin(productId) > 0;
    }

    public int GetArcadeThapCoin(string productId)
    {
        return GetInt(productId, "ArcadeThapCoin");
    }

    public int GetDiscountedArcadeThapPoint(string productId)
    {
        return Discounted(productId, GetInt(productId, "ArcadeThapPoint"));
    }

    public int GetBrivotraModeTicket(string productId)
    {
        return GetInt(productId, "BrivotraModeTicket");
    }

    public int GetBasePurchaseThapPoint(string productId)
    {
        return GetInt(productId, "PurchaseThapPoint");
    }

    public int GetDiscountedPurchaseThapPoint(string productId)
    {
        return Discounted(productId, GetBasePurchaseThapPoint(productId));
    }

    public bool IsDiscounting(string productId)
    {
        return GetDiscountPercentInt(productId) > 0;
    }

    public int GetDiscountPercentInt(string productId)
    {
        return GetInt(productId, "DiscountPercent");
    }

    public bool IsTCPurchasableSkin(string productId)
    {
        return IsSkinProduct(productId) && GetSkinPurchaseTCPrice(productId) > 0;
    }

    public bool IsTPPurchasableSkin(string productId)
    {
        return IsSkinProduct(productId) && GetSkinPurchaseTPPrice(productId) > 0;
    }

    public int GetSkinPurchaseTCPrice(string productId)
    {
        return GetInt(productId, "PurchaseThapCoin");
    }

    public int GetSkinPurchaseTPPrice(string productId)
    {
        return GetInt(productId, "PurchaseThapPoint");
    }

    public string FreeSongOfTheWeekDate(string productId)
    {
        return Get(productId, "FreeSongOfTheWeekDate");
    }

    public string WeeklySaleWeekDate(string productId)
    {
        return Get(productId, "WeeklySaleWeekDate");
    }

    /// <summary>
    /// The price less the discount percent, e.g. 25% off 100 gives 75.
    /// </summary>
    private int Discounted(string productId, int price)
    {
        return price * (100 - GetDiscountPercentInt(productId)) / 100;
    }

    private string Get(string productId, string name)
    {
        DdbItem product = GetProduct(productId);
        return product == null ? null : product.GetAttribute(name);
    }

    private int GetInt(string productId, string name)
    {
        int value;
        return int.TryParse(Get(productId, name), out value) ? value : 0;
    }

    private static string ModeKey(bool isBrivotraMode, string name)
    {
        return isBrivotraMode ? "Brivotra" + name : name;
    }

    private static bool HasPassed(string date)
    {
        DateTime time;
        return DateTimeLib.TryParseDateString(date, out time) && DateTimeLib.BrivotraTime >= time;
    }
}

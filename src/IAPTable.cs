/// <summary>
/// The store's in-app products; "Type" tells what one buys: "ThapPoint" or "VIP".
/// </summary>
public class IAPTable : TableBase
{
    static IAPTable()
    {
        Instance = new IAPTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("iap.cache"), "IAP", "IAPId", null);
    }
    public static IAPTable Instance { get; private set; }

    public bool IsThapPoint(string iapId)
    {
        return GetIAPType(iapId) == "ThapPoint";
    }

    public bool IsVIP(string iapId)
    {
        return GetIAPType(iapId) == "VIP";
    }

    private string GetIAPType(string iapId)
    {
        DdbItem iap = ddbTable.GetItem(iapId, null);
        return iap == null ? null : iap.GetAttribute("Type");
    }
}

/// <summary>
/// Reply to a Core_NotiTable call: the server's push record for the sent push id ("Yes" or "No"
/// in subscribe).
/// </summary>
public class oneSigSyncResponse : ResponseBase
{
    public string subscribe;
    public string accountId;
    public string appRegionId;
    public string userRegionId;

    protected override void CustomParse()
    {
        subscribe = ParseStringResult("subscribe");
        accountId = ParseStringResult("accountId");
        appRegionId = ParseStringResult("appRegionId");
        userRegionId = ParseStringResult("userRegionId");
    }
}

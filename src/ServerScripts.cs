/// <summary>
/// Script paths on the game server, appended to a resolved endpoint after "/".
/// </summary>
public static class ServerScripts
{
    /// <summary>
    /// All these paths share the v1.3/core prefix and the .obj ending. The patch scripts, built the
    /// same way, are kept in PatchServer instead.
    /// </summary>
    public const string Core_GenericQuery = "v1.3/core/query.obj";
    public const string Core_NotiTable = "v1.3/core/noti.obj";
    public const string Core_ProductPlayRequest = "v1.3/core/playrq.obj";
    public const string Core_ProductPurchase = "v1.3/core/purchase.obj";
    public const string Core_Redeem = "v1.3/core/redeem.obj";
    public const string Core_VIPRedeem = "v1.3/core/vipredeem.obj";
    public const string Core_ScoreSubmit = "v1.3/core/score.obj";
    public const string Core_SerialSubmit = "v1.3/core/serial.obj";
    public const string Core_VIPExtend = "v1.3/core/vipextend.obj";
    public const string Core_VIPForceExpire = "v1.3/core/vipexpire.obj";
}

/// <summary>
/// Reply to a play request: the play's id and code, the balances after the charge and the plays
/// record version and date (the record itself is read from json by AccountPlaysTable).
/// </summary>
public class PlayRequestResponse : ResponseBase
{
    public string productId;
    public string playRequestId;
    public string playCode;
    public int? currentThapPoint;
    public int? currentThapCoin;
    public int? currentTmTicket;
    public long? playsVersion;
    public string playedDate;

    protected override void CustomParse()
    {
        productId = ParseStringResult("productId");
        playRequestId = ParseStringResult("playRequestId");
        playCode = ParseStringResult("playCode");
        currentThapPoint = ParseIntResult("currentThapPoint");
        currentThapCoin = ParseIntResult("currentThapCoin");
        currentTmTicket = ParseIntResult("currentTmTicket");
        playsVersion = ParseLongResult("playsVersion");
        playedDate = ParseStringResult("playedDate");
    }
}

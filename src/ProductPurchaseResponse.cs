/// <summary>
/// Reply to a purchase: the balance after the charge and its currency ("ThapPoint" or "ThapCoin"),
/// and the inventory and plays versions (the records are read from json by the tables).
/// </summary>
public class ProductPurchaseResponse : ResponseBase
{
    public int? currentBalance;
    public string typeBalance;
    public long? inventoryVersion;
    public long? playsVersion;
    public string playedDate;

    protected override void CustomParse()
    {
        currentBalance = ParseIntResult("currentBalance");
        typeBalance = ParseStringResult("typeBalance");
        inventoryVersion = ParseLongResult("inventoryVersion");
        playsVersion = ParseLongResult("playsVersion");
        playedDate = ParseStringResult("playedDate");
    }
}

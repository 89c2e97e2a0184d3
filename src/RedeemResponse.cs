/// <summary>
/// Reply to a store-receipt redeem: the new point balance, or the VIP time left in seconds.
/// </summary>
public class RedeemResponse : ResponseBase
{
    public int? newThapPoint;
    public long? timeRemain;

    protected override void CustomParse()
    {
        newThapPoint = ParseIntResult("newThapPoint");
        timeRemain = ParseLongResult("timeRemain");
    }
}

/// <summary>
/// A currency of a price or reward, named as the rewards JSON names it; None for no currency.
/// </summary>
public enum ConversionKey
{
    None,
    ThapPoint,
    ThapCoin,
    TmTicket
}

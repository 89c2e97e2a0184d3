public static class CurrencyHelper
{
    /// <summary>
    /// Tickets pay only for Brivotra-mode plays.
    /// </summary>
    public static bool IsBrivotraModeOnly(ConversionKey currency)
    {
        return currency == ConversionKey.TmTicket;
    }
}

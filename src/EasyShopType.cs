/// <summary>
/// The page the easy shop opens on: in-app purchases of TP, VIP, or TP exchanged for coins or
/// tickets.
/// </summary>
public enum EasyShopType
{
    IAP,
    VIP,
    ThapPoint_ThapCoin,
    ThapPoint_TmTicket
}

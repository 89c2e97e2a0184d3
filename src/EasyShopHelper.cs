/// <summary>
/// Currency icons of the shop and price widgets: "ic_tp", "ic_tc", "ic_ticket"; a suffix picks a
/// variant of the icon (e.g. "_small"), null the plain one.
/// </summary>
public static class EasyShopHelper
{
    public static void SetupCurrencySprite(UISprite sprite, ConversionKey currency, string spriteSuffix)
    {
        switch (currency)
        {
            case ConversionKey.ThapPoint:
                sprite.spriteName = "ic_tp";
                break;
            case ConversionKey.ThapCoin:
                sprite.spriteName = "ic_tc";
                break;
            case ConversionKey.TmTicket:
                sprite.spriteName = "ic_ticket";
                break;
            default:
                sprite.spriteName = string.Empty;
                return;
        }
        sprite.spriteName += spriteSuffix;
        sprite.MakePixelPerfect();
    }
}

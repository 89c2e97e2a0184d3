// The host's part: the objects of a song-select scene that play and purchase reach (the shop and
// pre-game windows, the balance widgets).
using UnityEngine;

public static partial class Scenes
{
    /// <summary>A song-select scene: shop window, pre-game window, balance bar and a TP amount.</summary>
    public static GameObject PlayScreen()
    {
        var root = new GameObject("SongSelectScreen");
        root.SetActive(false);
        var shop = Child(root, "EasyShopDialog").AddComponent<EasyShopDialog>();
        shop.window = Child(shop.gameObject, "Window");
        shop.tabs = Child(shop.window, "Tabs");
        var pregame = Child(root, "PreGameDialog").AddComponent<PreGameDialog>();
        pregame.window = Child(pregame.gameObject, "Window");
        pregame.title = Child(pregame.window, "Title").AddComponent<UILabel>();
        pregame.trophyWindow = TrophyWindow(pregame.window);
        var widget = Child(root, "CurrencyWidget").AddComponent<CurrencyWidget>();
        widget.thapPoint = Child(widget.gameObject, "TP").AddComponent<UILabel>();
        widget.thapCoin = Child(widget.gameObject, "TC").AddComponent<UILabel>();
        widget.tmTicket = Child(widget.gameObject, "Ticket").AddComponent<UILabel>();
        var amount = Child(root, "TPAmount").AddComponent<CurrencyAmount>();
        amount.currency = "tp";
        amount.label = amount.gameObject.AddComponent<UILabel>();
        root.SetActive(true);
        return root;
    }
}

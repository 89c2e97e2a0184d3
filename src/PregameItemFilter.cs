/// <summary>
/// What the pre-game item list shows: everything, the items, or the themes (skin products).
/// </summary>
public enum PregameItemFilter
{
    All,
    Items,
    Themes
}

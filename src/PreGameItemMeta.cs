/// <summary>
/// An item the player takes into a song from the pre-game dialog; TheGame.Load keeps them for the
/// play.
/// </summary>
public class PreGameItemMeta
{
    public string productId;
}

/// <summary>
/// Where a song purchase dialog was opened, sent with the purchase analytics.
/// </summary>
public enum SongPurchaseLocation
{
    None
}

/// <summary>
/// Where in the game an ad is shown; sent to the ad server by name.
/// </summary>
public enum AdLocation
{
    Splash,
    Loading,
    Ending,
    Summary,
    Ended,
    SongSelect,
    PreGame,
    EndGame,
    EasyShop,
    UnknownLocation,
}

/// <summary>
/// The outside ad networks the game names.
/// </summary>
public enum AdNetworkType
{
    Chartboost,
    RevMob,
    SkyRocket,
    Pokkt,
    Vungle,
    Unity
}

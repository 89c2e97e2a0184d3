/// <summary>
/// The one VIPManager of the game; GlobalManager initialises it with its own object.
/// </summary>
public static class VIPManagerInstance
{
    public static readonly VIPManager Instance = new VIPManager();
}

/// <summary>
/// Exposes the Supersonic app key as a fixed string property.
/// </summary>
public static class SupersonicSettings
{
    public static string AppKey
    {
        get
        {
            return "YOUR_SUPERSONIC_APP_KEY";
        }         
    }
}

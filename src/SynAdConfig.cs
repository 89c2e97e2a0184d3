/// <summary>
/// SynAd settings; ServerSettings.Initialize sets UsingSandbox from BrivotraConfig.
/// </summary>
public static class SynAdConfig
{
    public static bool UsingSandbox;
}

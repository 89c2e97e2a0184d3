/// <summary>
/// The app's version as shipped in BrivotraConfig.
/// </summary>
public static class SoftwareVersion
{
    public static string CurrentVersionString
    {
        get { return BrivotraConfig.Instance.bundleVersion; }
    }

    public static int bundleVersionCode
    {
        get { return BrivotraConfig.Instance.bundleVersionCode; }
    }
}

/// <summary>
/// Maps each known ad location to a fixed ad unit id string, which the older SynAd placements use
/// when building requests. Any location not listed yields null. AppId is also a fixed string.
/// </summary>
public static class SynAdSettingsOld
{
    public static string AppId { get { return "00002"; } }


    public static string GetAdUnitId(AdLocation location)
    {
        switch (location)
        {
            case AdLocation.Splash:
                return "00005";
            case AdLocation.Loading:
                return "00006";
            case AdLocation.Ending:
                return "00007";
            case AdLocation.Summary:
                return "00008";
            case AdLocation.Ended:
                return "00009";
            case AdLocation.SongSelect:
                return "00011";
            case AdLocation.PreGame:
                return "00015";
            case AdLocation.EndGame:
                return "00016";
            case AdLocation.EasyShop:
                return "00017";
            default:
                return null;

        }

    }
}

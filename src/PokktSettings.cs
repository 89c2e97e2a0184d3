/*
 * Provides Pokkt ad credentials; both getters look up the application id and the security key in
 * the active region metadata.
 */
using System;

public static class PokktSettings
{
    public const string ApplicationId = "YOUR_POKKT_APPLICATION_ID";
    public const string SecurityKey = "YOUR_POKKT_SECURITY_KEY";

    public static string GetApplicationId()
    {
        return AppRegionMeta.Active.GetAdApplicationId(AdNetworkType.Pokkt);
    }

    public static string GetSecurityKey()
    {
        return AppRegionMeta.Active.GetAdSecurityKey(AdNetworkType.Pokkt);
    }
}

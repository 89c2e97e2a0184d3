/*
 * Holds build and environment settings as a config asset behind a lazily cached singleton, whose
 * first access looks the asset up and derives serverId from environmentId.
 */
using UnityEngine;
using Meldania.Engine;

public class BrivotraConfig : Config
{
    /// <summary>
    /// Set only by Init, so it holds the enum default until Instance is first read.
    /// </summary>
    public BrivotraServerId serverId { get; private set; }

    public string bundleId;
    public string bundleVersion;
    public int bundleVersionCode;
    public string productName;

    public string forceRegion;

    public string subAppId;
    public string facebookAppId;
    public string facebookAppLinkId;
    public string iosCustomScheme;
    public string appleId;
    public string skinId;

    public string environmentId;
    public string server1;
    public string server2;
    public string server1fallback;
    public string server2fallback;
    public string databaseId;
    public bool isLegacyDatabaseData;

    public bool isDebugMode;
    public bool isSynAdSandbox;

    private static BrivotraConfig _instance = null;

    /// <summary>
    /// The first read finds the asset and runs Init once; later reads return the cached object, so
    /// serverId is fixed after that first access.
    /// </summary>
    public static BrivotraConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Config.Find<BrivotraConfig>();
                _instance.Init();
            }
            return _instance;
        }
    }

    private void Init()
    {
        // environmentId must match a BrivotraServerId name; anything else leaves serverId as
        // Unknown.
        serverId = EnumParser.Parse<BrivotraServerId>(environmentId, BrivotraServerId.Unknown);
    }
}

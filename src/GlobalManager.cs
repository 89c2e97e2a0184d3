using UnityEngine;

/// <summary>
/// The boot component, on the first object of the first scene; it lives for the whole run. It
/// resolves the game server, then syncs the account, and makes the message boxes from the prefab
/// it holds.
/// </summary>
public class GlobalManager : MonoBehaviour
{
    public static GlobalManager instance;

    public GameObject messageBoxPrefab;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        ServerSettings.Initialize();
        VIPManagerInstance.Instance.Init(gameObject);
        gameObject.AddComponent<AdHub>();
        gameObject.AddComponent<ChartboostAd>();
        gameObject.AddComponent<RevMobAd>();
        gameObject.AddComponent<SkyRocket>();
        gameObject.AddComponent<FlurryAd>();
    }

    void Start()
    {
        Meldania.PushNotification.OneSignalService.InitOneSigService();
        Resolve();
    }

    void Resolve()
    {
        ServerResolve.Start(OnServerResolved, (message) =>
        {
            MsgBox.Retry(BrivotraConfig.Instance.productName, message, Resolve);
        });
    }

    void OnServerResolved()
    {
        Debug.Log("Server resolved: " + ServerSettings.ResolvedServerEndPoint[0] + " and " + ServerSettings.ResolvedServerEndPoint[1]);
        AccountSync.Sync((response) =>
        {
            if (!response.ok)
            {
                MsgBox.Retry(BrivotraConfig.Instance.productName, Locale.Strings.connectionFailed, OnServerResolved);
            }
        }, true);
    }

    public UIMsgBox CreateUIMessageBox()
    {
        GameObject box = Instantiate(messageBoxPrefab);
        return box.GetComponent<UIMsgBox>();
    }
}

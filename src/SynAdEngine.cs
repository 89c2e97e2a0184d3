using UnityEngine;

/// <summary>
/// The SDK's one object: holds the cacher, the displayer and the event logger, and the demography
/// that every request's targeting carries.
/// </summary>
public class SynAdEngine : MonoBehaviour
{
    public static SynAdEngine Instance{ get; private set; }

    // Demography can be set before Init (e.g. by the Facebook sign-in), so it is kept statically.
    private static SynAdGender gender = SynAdGender.Unknown;
    private static int minAge;
    private static int maxAge;

    public string AppId{ get; private set; }

    public string Tag{ get; private set; }

    public SynAdCreativeCacher Cacher{ get; private set; }

    public SynAdDisplayer Displayer{ get; private set; }

    public SynAdEventLogger EventLogger{ get; private set; }

    internal static void Create (string appId, string tag)
    {
        GameObject engineGo = new GameObject ("SynAdEngine");
        DontDestroyOnLoad (engineGo);

        SynAdEngine engine = engineGo.AddComponent<SynAdEngine> ();
        engine.AppId = appId;
        engine.Tag = tag;
        engine.Cacher = engineGo.AddComponent<SynAdCreativeCacher> ();
        engine.Displayer = engineGo.AddComponent<SynAdDisplayer> ();
        engine.EventLogger = new SynAdEventLogger ();
        Instance = engine;
    }

    public static void SetDemography (SynAdGender newGender)
    {
        gender = newGender;
    }

    public static void SetDemography (int newMinAge, int newMaxAge)
    {
        minAge = newMinAge;
        maxAge = newMaxAge;
    }

    internal void FillClientTargeting (SynAdTargeting targeting)
    {
        targeting.AppId = AppId;
        targeting.Tag = Tag;
        targeting.Gender = gender;
        targeting.MinAge = minAge;
        targeting.MaxAge = maxAge;
    }

    internal static void Log (string message)
    {
        if (SynAdConfig.LogEnabled) {
            Debug.Log ("[SynAd] " + message);
        }
    }
}

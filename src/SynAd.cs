using UnityEngine;

/// <summary>
/// Entry of the SynAd SDK: Init once at the start of the game, then Show for each ad.
/// </summary>
public static class SynAd
{
    public static void Init (string appId, SynAdGender gender, int minAge, int maxAge, string tag)
    {
        SynAdEngine.SetDemography (gender);
        SynAdEngine.SetDemography (minAge, maxAge);

        // A second Init only updates the demography; the engine object is made once.
        if (SynAdEngine.Instance == null) {
            SynAdEngine.Create (appId, tag);
        }
    }

    /// <summary>
    /// Starts a session that requests a creative for the placement, caches and displays it.
    /// </summary>
    public static SynAdSession Show (string placementId, SynAdShowOption option)
    {
        GameObject sessionGo = new GameObject ("SynAdSession");
        // Sessions live under the engine object, so they survive scene loads like it.
        sessionGo.transform.SetParent (SynAdEngine.Instance.transform);

        SynAdSession session = sessionGo.AddComponent<SynAdSession> ();
        session.Begin (placementId, option);
        return session;
    }
}

public class SynAdShowOption
{
    public SynAdTargeting ClientTargeting{ get; private set; }

    public SynAdShowOption ()
    {
        ClientTargeting = new SynAdTargeting ();
    }
}

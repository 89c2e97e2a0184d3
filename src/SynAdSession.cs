using UnityEngine;

/// <summary>
/// One ad shown at one placement: requests a creative, has it cached first, hands it to the
/// displayer once ready, and ends when its player ends, when caching fails, or when forced.
/// </summary>
public class SynAdSession : MonoBehaviour
{
    public string PlacementId{ get; private set; }

    public SynAdCreative AdCreative{ get; private set; }

    public SynAdPlayer AdPlayer{ get; set; }

    public bool IsSessionEnded{ get; private set; }

    private SynAdRequest request;
    private bool registered;

    internal void Begin (string placementId, SynAdShowOption option)
    {
        PlacementId = placementId;
        option.ClientTargeting.PlacementIds.Add (placementId);
        SynAdEngine.Instance.FillClientTargeting (option.ClientTargeting);

        request = new SynAdRequest ();
        request.Setup (option);
        request.MakeRequest (OnResponse);
    }

    private void OnResponse (SynAdResponse response)
    {
        request = null;
        if (IsSessionEnded)
            return;

        if (response == null || !response.ok || response.creative == null) {
            SynAdEngine.Log ("No ad for " + PlacementId);
            EndSession ();
            return;
        }

        AdCreative = response.creative;
        SynAdEngine.Instance.Cacher.CacheNow (AdCreative);
    }

    void Update ()
    {
        if (IsSessionEnded || AdCreative == null)
            return;

        if (!registered) {
            if (AdCreative.IsReady) {
                registered = true;
                SynAdEngine.Instance.Displayer.RegisterToDisplay (this);
                if (!IsSessionEnded) {
                    LogEvent ("impression");
                }
            } else if (!AdCreative.IsCaching && AdCreative.IsFailToCache) {
                SynAdEngine.Log ("Fail to cache " + AdCreative.CreativeId);
                EndSession ();
            }
        } else if (AdPlayer.IsPlayerEnded) {
            EndSession ();
        }
    }

    public void ForceEndSession ()
    {
        EndSession ();
    }

    private void EndSession ()
    {
        if (IsSessionEnded)
            return;

        IsSessionEnded = true;
        if (request != null) {
            request.Abort ();
            request = null;
        }
        if (AdCreative != null) {
            LogEvent ("end");
            // Disposing stops any download of the creative still queued or running in the cacher.
            AdCreative.Dispose ();
        }
        // The player object is a child of the session's, so it goes with it.
        Destroy (gameObject);
    }

    private void LogEvent (string eventName)
    {
        SynAdEventLogger.Log (new SynAdEventsRecord (new string[] { eventName, PlacementId, AdCreative.CreativeId }));
    }
}

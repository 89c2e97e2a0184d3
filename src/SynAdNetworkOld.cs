/*
 * Plugs an incentive-capable ad network into the AdNetworkBase framework, with placements that
 * fetch ads through MeldaniaAd. Each placement caches at most one ad content per network session:
 * Cache issues a cache-only request, and the result is kept only if the session it started in is
 * still current and not ended. Show displays the cached content when there is some; otherwise it
 * issues a fresh request that displays directly. Both paths report back through OnDisplayed and
 * OnDone. Session start and end discard any cached content and cancel a pending request.
 */
using UnityEngine;

public class SynAdNetworkOld : AdNetworkBase<SynAdPlacementOld>
{
    public SynAdNetworkOld() : base() { }

    public override AdNetworkType AdNetworkType { get { return AdNetworkType.SynAdOld; } }

    public override bool IsIncentSupport { get { return true; } }

    protected override void Init()
    {

    }

    protected override void Deinit()
    {

    }
}



public class SynAdPlacementOld : AdPlacementBase
{
    public SynAdPlacementOld() : base()
    {
    }

    /// <summary>
    /// State for the single pending or cached ad. TryDisposeAdContent resets all three fields
    /// together, and a null session marks the request as abandoned.
    /// </summary>
    MeldaniaAdRequest currentAdRequest = null;
    Meldania.Ad.AdContent currentAdRequestResult = null;
    AdNetworkSession currentAdRequestSession = null;

    internal override void Init()
    {
    }

    internal override void Deinit()
    {
    }

    protected override bool HasCache()
    {
        return currentAdRequestResult != null;
    }

    public override void SessionStart(AdNetworkSession session)
    {
        TryDisposeAdContent();
    }

    public override void SessionEnd(AdNetworkSession session)
    {
        TryDisposeAdContent();
    }

    private void TryDisposeAdContent()
    {
        if(currentAdRequestResult != null )
        {
            currentAdRequestResult.Dispose();
        }

        if(currentAdRequest != null)
        {
            currentAdRequest.CancelRequest();
        }

        currentAdRequest = null;
        currentAdRequestResult = null;
        currentAdRequestSession = null;
    }

    protected override void Cache()
    {
        // The session at request time is remembered so that a late callback from an earlier
        // session can be detected and discarded.
        currentAdRequestSession = Parent.Session;

        currentAdRequest = NewRequest();        
        currentAdRequest.CacheOnly = true;
        currentAdRequest.OnCached += c =>
        {
            if(c == null )
            {
                TryDisposeAdContent();
                OnCache(false);
            }
            else if(currentAdRequestSession == null)
            {
                // disposed request                
                c.Dispose();
                TryDisposeAdContent();
            }
            else if (c != null)
            {                
                // Content that arrives after its session ended or was replaced is disposed and
                // reported as a failed cache.
                if(currentAdRequestSession.IsEnded || currentAdRequestSession != Parent.Session)
                {
                    c.Dispose();
                    TryDisposeAdContent();

                    OnCache(false);
                }
                else
                {
                    currentAdRequestResult = c;
                    
                    OnCache(true);                            
                }                    
            }
            else
            {
                TryDisposeAdContent();
                
                OnCache(false);
            }            
        };         
        
        MeldaniaAd.Request(currentAdRequest);
    }

    protected override void Show()
    {
        if (currentAdRequestResult != null)
        {
            OnDisplayed();
            
            // The completion callback frees the shown content before reporting, so the next Cache
            // starts from an empty state.
            MeldaniaAd.Display(currentAdRequestResult, () =>
            {
                TryDisposeAdContent();
                                               
                OnDone(true, IsIncent);                    
            });
        }
        else
        {
            // With no cached ad, a single request both fetches and displays. OnDone reports
            // success only when the final state is DisplaySuccess.
            var request = NewRequest();            
            request.StateChanged += (arg1, arg2) =>
            {                
                if (arg2 == MeldaniaAdRequest.State.DisplayStart)
                {
                    OnDisplayed();
                }        
            };
            request.FinalEvent += obj =>
            {                
                OnDone(obj == MeldaniaAdRequest.State.DisplaySuccess, IsIncent);                    
            };
            
            MeldaniaAd.Request(request);
        }
    }


    private MeldaniaAdRequest NewRequest()
    {
        var request = new MeldaniaAdRequest();

        request.IsIncentivised = IsIncent;
        request.SetAdUnitId( SynAdSettingsOld.GetAdUnitId(Location));
        
        // Age and gender targeting are added only when the account provides them; any gender other
        // than male or female leaves it unset.
        int? age = AccountPortal.CurrentAccountFacebookAge;
        if (age != null)
        {
            request.SetAge(age.Value);
        }

        UserGender gender = AccountPortal.CurrentAccountFacebookGenderEnum;
        if (gender == UserGender.Male)
        {
            request.SetGender(MeldaniaAdRequest.Gender.male);
        }
        else if (gender == UserGender.Female)
        {
            request.SetGender(MeldaniaAdRequest.Gender.female);
        }

        return request;
    }
}

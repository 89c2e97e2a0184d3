/*
 * Request that asks the same endpoint for creatives as a list. The parameterless constructor sends
 * default targeting plus an "isScan" flag; the option constructor sends that option's client
 * targeting without the flag. Body and headers are built inside GenerateRequestURL, which
 * MakeRequest calls before reading them, so no separate Setup call is needed. SynAdScanResponse
 * turns every entry of "creatives" into a SynAdCreative, or gives an empty array when the key is
 * missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#region SynAdScanRequest

public class SynAdScanRequest : SynAdRequestBase<SynAdScanResponse>
{
    public string PlacementId{ get; private set; }

    private Dictionary<string, string> _postBody;
    private Dictionary<string, string> _postHeader;

    public SynAdTargeting defaultTargeting{ get; private set; }

    private string REQUEST_URL = SynAdConfig.ServerUrl + "requests";
    private string REQUEST_KEY = "target";
    private string REQUEST_SCAN = "isScan";

    /// <summary>
    /// True only with the option constructor, which leaves the scan flag out of the body.
    /// </summary>
    private bool WithoutFiler;

    public SynAdScanRequest ()
    {
        defaultTargeting = new SynAdTargeting ();
    }

    public SynAdScanRequest (SynAdShowOption option)
    {
        WithoutFiler = true;
        this.defaultTargeting = option.ClientTargeting;
    }

    protected override string GenerateRequestURL ()
    {
        // Runs here because the base reads PostHeaders and PostBody right after this call.
        Setup ();
        return REQUEST_URL;
    }

    protected override Dictionary<string, string> PostBody ()
    {
        return _postBody;
    }

    protected override Dictionary<string, string> PostHeaders ()
    {
        return _postHeader;
    }

    public void Setup ()
    {
        _postHeader = new Dictionary<string, string> ();
        _postHeader.Add ("Content-Type", "application/json");

        _postBody = new Dictionary<string, string> ();
        _postBody.Add (REQUEST_KEY, defaultTargeting.SerializeToJson ());


        if (!WithoutFiler) {
            // Sent as the text "true", since the body holds only strings.
            _postBody.Add (REQUEST_SCAN, "true");
        }
    }
}
#endregion
#region Protocol

public class SynAdScanResponse : SynAdResponseBase<SynAdScanRequest>
{
    public SynAdCreative[] creatives;

    public override void ParseResult (string result)
    {
        var decodedResult = MiniJSON.Deserialize (result) as IDictionary;
        if (decodedResult.Contains ("creatives")) {
            var creativesList = decodedResult ["creatives"] as IList;
            creatives = new SynAdCreative[creativesList.Count];
            // Creatives keep the server's order.
            for (int i = 0; i < creativesList.Count; i++) {
                creatives [i] = new SynAdCreative ();
                creatives [i].DeserializeFromJson (MiniJSON.Serialize (creativesList [i]));
            }
        } else {
            creatives = new SynAdCreative[0];
        }
    }
}
#endregion

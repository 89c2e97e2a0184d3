/*
 * Response types for the server's JSON reply: SynAdResponse keeps only the first entry of the
 * "creatives" array as a SynAdCreative, and the generic base casts the untyped request field back
 * to the request type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

#region Response

public class SynAdResponse : SynAdResponseBase<SynAdRequest>
{
    public const string RESPONSE_KEY = "creatives";

    public SynAdCreative creative{ get; private set; }

    public override void ParseResult (string result)
    {
        var decodedResult = MiniJSON.Deserialize (result) as IDictionary;
        if (decodedResult.Contains (RESPONSE_KEY)) {
            var creatives = decodedResult [RESPONSE_KEY] as IList;

            if (creatives.Count > 0) {
                creative = new SynAdCreative ();
                // Later entries are ignored; creative stays null when the array is empty or the
                // key is missing.
                creative.DeserializeFromJson (MiniJSON.Serialize (creatives [0]));
            }
        }
    }
}
#endregion
#region Protocol

public abstract class SynAdResponseBase
{
    public object request;

    public bool ok;
    public bool error;

    public abstract void ParseResult (string result);
}

public abstract class SynAdResponseBase<TRequest> : SynAdResponseBase where TRequest : SynAdRequestBase
{
    /// <summary>
    /// Hides the base field with a typed getter; the request fills the base field.
    /// </summary>
    new public TRequest request {
        get{ return (TRequest)base.request; }
    }
}
#endregion

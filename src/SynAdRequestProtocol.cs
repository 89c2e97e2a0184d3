/*
 * Request classes that POST to the ad server through UnityIO. SynAdRequestBase<TResponse> sends
 * one request per instance: MakeRequest takes the URL, headers and body from subclass overrides,
 * starts a job, and on completion builds a TResponse, flags it ok or error, parses the body text
 * on success and hands it to the callback. SynAdRequest sends a show option's client targeting as
 * JSON under the "target" key; Setup must run before MakeRequest, or the headers and body are null
 * and not attached.
 */
using System;
using System.Collections.Generic;

#region SynAdRequest

public class SynAdRequest : SynAdRequestBase<SynAdResponse>
{

    private Dictionary<string, string> _postBody;
    private Dictionary<string, string> _postHeader;

    /// <summary>
    /// Server URL from SynAdConfig with "requests" appended, built once per instance.
    /// </summary>
    private string REQUEST_URL = SynAdConfig.ServerUrl + "requests";
    private string REQUEST_KEY = "target";

    public SynAdRequest ()
    {

    }

    protected override string GenerateRequestURL ()
    {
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

    public void Setup (SynAdShowOption option)
    {
        _postHeader = new Dictionary<string, string> ();
        _postHeader.Add ("Content-Type", "application/json");

        _postBody = new Dictionary<string, string> ();
        _postBody.Add (REQUEST_KEY, option.ClientTargeting.SerializeToJson ());
    }
}
#endregion
#region Protocol

public abstract class SynAdRequestBase
{

    public string CachedRequestURL{ get; protected set; }

    protected SynAdRequestBase ()
    {

    }

    protected abstract string GenerateRequestURL ();

}

public abstract class SynAdRequestBase<TResponse> : SynAdRequestBase where TResponse : SynAdResponseBase, new()
{
    public float TotalRequestTime{ get; private set; }

    private bool requestMade;

    private System.Action<TResponse> callback;

    private IOJob job;

    public void MakeRequest (System.Action<TResponse> callback, float timeOut = 0)
    {
        // A second call on the same instance gets null at once; sending again needs a new request
        // object.
        if (requestMade) {
            callback (null);
            return;
        }

        requestMade = true;
        this.callback = callback;

        // The URL is generated before headers and body are read, so a subclass can build them
        // inside GenerateRequestURL.
        string absoluteUri = GenerateRequestURL ();
        IOInstruction instruction = new IOInstruction ();
        instruction.absoluteUri = absoluteUri;

        var headers = PostHeaders ();
        if (headers != null) {
            instruction.wwwHeaders = headers;
        }

        var body = PostBody ();
        if (body != null) {
            instruction.wwwBody = body;
        }

        instruction.callback = IOCallback;
        job = UnityIO.Load (instruction);

        CachedRequestURL = absoluteUri;
    }

    protected abstract Dictionary<string, string> PostBody ();

    protected abstract Dictionary<string, string> PostHeaders ();

    public void Abort ()
    {
        // Clearing the job makes repeated Abort calls do nothing.
        if (job != null) {
            job.Abort ();
            job = null;
        }
    }

    /// <summary>
    /// The response gets a back-reference to this request; a job neither succeeded nor failed
    /// leaves both flags false, and the callback runs in every case.
    /// </summary>
    private void IOCallback (IOJob job)
    {
        var response = new TResponse ();
        response.request = this;

        if (job.IsDoneSuccess) {
            response.ok = true;
            response.ParseResult ((job.Asset as UnityEngine.WWW).text);
        } else if (job.IsDoneFailure) {
            response.error = true;
        }

        callback (response);
        this.job = null;
    }
}
#endregion

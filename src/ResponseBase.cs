using System;
using System.Collections.Generic;

/// <summary>
/// A server reply: {"ok":true,...} or {"error":true,"errorcode":N,"errorMessage":"..."}. A
/// transaction that got no reply leaves error set with errorcode 0.
/// </summary>
public class ResponseBase
{
    public DatabaseHubTransaction transaction;
    public string requestToken;
    public string script;

    public bool ok;
    public bool error;
    public int errorcode;
    public string errorMessage;
    public bool isclienterror;

    public Dictionary<string, object> json;

    /// <summary>
    /// False when the transaction failed or its body is not a JSON object; otherwise fills the
    /// fields from the reply, runs CustomParse and gives true.
    /// </summary>
    public bool ParseTransaction(DatabaseHubTransaction t)
    {
        transaction = t;
        json = null;
        if (t == null || t.www == null || t.www.error != null)
        {
            ok = false;
            error = true;
            errorMessage = t != null && t.www != null ? t.www.error : null;
            return false;
        }
        json = MiniJSON.Deserialize(t.www.text) as Dictionary<string, object>;
        if (json == null)
        {
            ok = false;
            error = true;
            errorMessage = "reply is no JSON object";
            return false;
        }
        ok = json.ContainsKey("ok") && true.Equals(json["ok"]);
        error = json.ContainsKey("error") && true.Equals(json["error"]);
        errorcode = ParseIntResult("errorcode") ?? 0;
        errorMessage = ParseStringResult("errorMessage");
        CustomParse();
        return true;
    }

    /// <summary>
    /// Reads the reply's own fields; a reply type without fields of its own keeps this one.
    /// </summary>
    protected virtual void CustomParse()
    {
    }

    protected string ParseStringResult(string key)
    {
        object value;
        if (json == null || !json.TryGetValue(key, out value) || value == null)
        {
            return null;
        }
        return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    protected long? ParseLongResult(string key)
    {
        object value;
        if (json == null || !json.TryGetValue(key, out value) || value == null)
        {
            return null;
        }
        return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    protected int? ParseIntResult(string key)
    {
        long? value = ParseLongResult(key);
        return value.HasValue ? (int?)value.Value : null;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One request to the game server. DatabaseHubWorker.Enqueue sends it (POST with the form fields
/// when post is set, else GET) and calls callback on a later frame; after Abort it never does.
/// </summary>
public class DatabaseHubTransaction
{
    public string url;
    public bool post;
    public Dictionary<string, string> form;
    public Action<DatabaseHubTransaction> callback;

    public WWW www { get; private set; }
    public bool IsAborted { get; private set; }

    public DatabaseHubTransaction(string url) : this(url, false, null)
    {
    }

    public DatabaseHubTransaction(string url, bool post) : this(url, post, null)
    {
    }

    public DatabaseHubTransaction(string url, bool post, Dictionary<string, string> form)
    {
        this.url = url;
        this.post = post;
        this.form = form;
    }

    internal void Send()
    {
        if (!post)
        {
            www = new WWW(url);
            return;
        }
        WWWForm wwwForm = new WWWForm();
        if (form != null)
        {
            foreach (KeyValuePair<string, string> field in form)
            {
                wwwForm.AddField(field.Key, field.Value);
            }
        }
        www = new WWW(url, wwwForm);
    }

    public void Abort()
    {
        IsAborted = true;
        callback = null;
    }

    public void Dispose()
    {
        if (www != null)
        {
            www.Dispose();
        }
        callback = null;
    }
}

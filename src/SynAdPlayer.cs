using UnityEngine;

/// <summary>
/// Shows one session's creative: loads its first content from the cache, shows it, offers a skip
/// button after the skip count and ends itself after the end time.
/// </summary>
public abstract class SynAdPlayer : MonoBehaviour
{
    protected SynAdSession session;

    // Seconds after showing: the skip button appears at skipAfter (never when negative), and the
    // player ends by itself at endAfter (never when negative).
    protected float skipAfter = -1;
    protected float endAfter = -1;

    private float shownAt = -1;
    private bool ended;

    public bool IsPlayerEnded {
        get { 
            return ended || IsGameObjectDestroyed;
        }
    }

    public bool IsGameObjectDestroyed {
        get { 
            return this == null;
        }
    }

    public void Play (SynAdSession session)
    {
        this.session = session;
        var contents = session.AdCreative.Contents;
        if (contents.Count == 0) {
            ended = true;
            return;
        }

        contents [0].Load ((WWW www) =>
        {
            if (www != null && Show (www)) {
                shownAt = Time.time;
            } else {
                ended = true;
            }
        });
    }

    /// <summary>
    /// Takes the loaded content and sets skipAfter/endAfter; false when it cannot be shown.
    /// </summary>
    protected abstract bool Show (WWW www);

    protected abstract void Draw ();

    /// <summary>
    /// A whole-seconds count from the creative's meta, else from its first content's meta.
    /// </summary>
    protected float MetaSeconds (string key, float defaultValue)
    {
        string text = null;
        var creative = session.AdCreative;
        if (creative.MetaData != null && creative.MetaData.ContainsKey (key)) {
            text = creative.MetaData [key];
        } else if (creative.Contents [0].metaData != null && creative.Contents [0].metaData.ContainsKey (key)) {
            text = creative.Contents [0].metaData [key];
        }

        int seconds;
        return text != null && int.TryParse (text, out seconds) ? seconds : defaultValue;
    }

    void Update ()
    {
        if (shownAt >= 0 && !ended && endAfter >= 0 && Time.time - shownAt >= endAfter) {
            ended = true;
        }
    }

    void OnGUI ()
    {
        if (shownAt < 0 || ended)
            return;

        Draw ();

        float shownFor = Time.time - shownAt;
        if (endAfter >= 0) {
            GUILayout.Label ("Ends in " + Mathf.CeilToInt (endAfter - shownFor));
        }
        if (skipAfter < 0)
            return;
        
        if (shownFor < skipAfter) {
            GUILayout.Label ("Skip in " + Mathf.CeilToInt (skipAfter - shownFor));
        } else if (GUILayout.Button ("Skip")) {
            ended = true;
        }
    }
}

// Stand-in of the NGUI widget plug-in (not NGUI): the widgets keep the values the game sets, the
// grid lays its children out in cells, and the tweens really run over their duration. Nothing is
// rendered. Buttons are clicked the NGUI way, by SendMessage("OnClick") or the named method.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int lineWidth;
}

public class UISprite : UIWidget
{
    public string spriteName;

    /// <summary>Scales the sprite to its image size: the Resources texture of that name, when there is one.</summary>
    public void MakePixelPerfect()
    {
        var texture = Resources.Load<Texture2D>(spriteName ?? "");
        if (texture != null && texture.width > 0 && texture.height > 0)
        {
            transform.localScale = new Vector3(texture.width, texture.height, 1f);
        }
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
}

public class UIDragCamera : MonoBehaviour
{
}

public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    /// <summary>Places the active children in one row, a cell apart.</summary>
    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(index * cellWidth, 0f, child.localPosition.z);
            index++;
        }
    }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
    }

    public Method method = Method.Linear;
    public bool steeperCurves;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float factor;
    bool forward = true;

    public void Reset()
    {
        factor = forward ? 0f : 1f;
        Sample(factor);
    }

    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    void Update()
    {
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor = Mathf.Clamp01(factor + (forward ? step : -step));
        Sample(factor);
        if ((forward && factor >= 1f) || (!forward && factor <= 0f))
        {
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this);
            }
        }
    }

    void Sample(float t)
    {
        float value = t;
        if (method == Method.EaseIn)
        {
            value = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - t));
            if (steeperCurves) value *= value;
        }
        OnUpdate(value);
    }

    protected abstract void OnUpdate(float value);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float value)
    {
        transform.localScale = from + (to - from) * value;
    }
}

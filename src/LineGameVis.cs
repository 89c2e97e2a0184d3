// Plain stand-in of the game's gameplay renderer (LineGameVis and its notes pool), not the game's
// own note highway: each frame it shows the chart's keys that are in view on pooled key objects,
// sets each key's runtime.timeAway, judges the taps TapBarScript passes on within the hit window,
// marks keys missed once they are past it and keeps each chain's state on its root key.
using UnityEngine;

public class LineGameVis : MonoBehaviour
{
    /// <summary>Seconds before or after its time within which a key can be hit.</summary>
    public const float HitWindow = 0.15f;
    /// <summary>Seconds ahead a key comes into view at speed 1.</summary>
    public const float ViewSeconds = 3f;
    const float UnitsPerSecond = 1f;

    public Gameplay_Timer timer;
    public TapBarScript tapBar;
    public NotesPool notesPool;
    public UILabel countDown;
    public Texture2D keyMeshTexture;
    public SpeedMultiplierController speedMultiplier = new SpeedMultiplierController();

    public void DisableCountDown()
    {
        countDown.gameObject.SetActive(false);
    }

    public void SetKeyMaterialV1()
    {
        notesPool.SetMaterial(keyMeshTexture);
    }

    /// <summary>
    /// A tap on a lane hits the nearest unjudged key there within the window; keys inside a chain
    /// after its root are hit by holding the lane instead.
    /// </summary>
    public void Tap(int lane)
    {
        KeyMeta nearest = null;
        foreach (KeyMeta key in SequenceData.keyMetas)
        {
            if (IsJudged(key) || key.line != lane || IsChainBody(key))
            {
                continue;
            }
            float away = TimeAway(key);
            if (Mathf.Abs(away) <= HitWindow && (nearest == null || Mathf.Abs(away) < Mathf.Abs(TimeAway(nearest))))
            {
                nearest = key;
            }
        }
        if (nearest != null)
        {
            Judge(nearest, true);
        }
    }

    private void Update()
    {
        float view = ViewSeconds / speedMultiplier.Speed;
        foreach (KeyMeta key in SequenceData.keyMetas)
        {
            if (IsJudged(key))
            {
                key.runtime.timeAway = TimeAway(key);
                continue;
            }
            float away = TimeAway(key);
            if (away < -HitWindow)
            {
                Judge(key, false);
            }
            else if (IsChainBody(key) && away <= 0f && tapBar.IsHeld(key.line))
            {
                Judge(key, true);
            }
            else if (away <= view)
            {
                if (key.runtime.gameObjIndex < 0)
                {
                    key.runtime.gameObjIndex = notesPool.Take();
                }
                key.runtime.timeAway = away;
                notesPool.GetKey(key.runtime.gameObjIndex).transform.localPosition = new Vector3(key.line, away * UnitsPerSecond * speedMultiplier.Speed, 0f);
            }
        }
    }

    private float TimeAway(KeyMeta key)
    {
        return key.beat * SequenceData.period + TheGame.SystemDelay + TheGame.TimingCorrection - timer.time;
    }

    private static bool IsJudged(KeyMeta key)
    {
        return key.runtime.isHit || key.runtime.isMiss;
    }

    private static bool IsChainBody(KeyMeta key)
    {
        return key.isChained && key.indexInChain > 0;
    }

    private void Judge(KeyMeta key, bool hit)
    {
        key.runtime.isHit = hit;
        key.runtime.isMiss = !hit;
        if (key.runtime.gameObjIndex >= 0)
        {
            notesPool.Release(key.runtime.gameObjIndex);
        }
        if (!key.isChained)
        {
            return;
        }
        KeyChain chain = SequenceData.keyMetas[key.rootId].chain;
        if (!hit)
        {
            chain.isMiss = true;
        }
        else
        {
            chain.hitCount++;
            chain.isCompleted = key.id == key.endId && !chain.isMiss;
        }
    }
}

/// <summary>
/// The renderer's pool of key objects (part of the stand-in above): a key in view takes a free
/// one, made on demand as a child of the pool, and gives it back once judged.
/// </summary>
public class NotesPool : MonoBehaviour
{
    private readonly System.Collections.Generic.List<UITexture> keys = new System.Collections.Generic.List<UITexture>();
    private Texture2D material;

    public UITexture GetKey(int index)
    {
        return keys[index];
    }

    public int Take()
    {
        int index = keys.FindIndex(key => !key.gameObject.activeSelf);
        if (index < 0)
        {
            GameObject go = new GameObject("Key" + keys.Count);
            go.transform.SetParent(transform);
            keys.Add(go.AddComponent<UITexture>());
            index = keys.Count - 1;
        }
        keys[index].mainTexture = material;
        keys[index].gameObject.SetActive(true);
        return index;
    }

    public void Release(int index)
    {
        keys[index].gameObject.SetActive(false);
    }

    public void SetMaterial(Texture2D texture)
    {
        material = texture;
        foreach (UITexture key in keys)
        {
            key.mainTexture = texture;
        }
    }
}

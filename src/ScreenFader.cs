using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen to black, then calls done (usually a scene load). The fader lives on a
/// DontDestroyOnLoad object made on first use and is removed after done, so the next scene starts
/// clear.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public static ScreenFader Instance;

    /// <summary>
    /// 0 clear, 1 black.
    /// </summary>
    public float alpha;

    public static void FadeIn(float seconds, Action done)
    {
        if (Instance == null)
        {
            GameObject fader = new GameObject("ScreenFader");
            DontDestroyOnLoad(fader);
            Instance = fader.AddComponent<ScreenFader>();
        }
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.Fade(seconds, done));
    }

    IEnumerator Fade(float seconds, Action done)
    {
        while (alpha < 1f)
        {
            yield return null;
            alpha = seconds > 0f ? Mathf.Min(1f, alpha + Time.deltaTime / seconds) : 1f;
        }
        Destroy(gameObject);
        if (done != null)
        {
            done();
        }
    }
}

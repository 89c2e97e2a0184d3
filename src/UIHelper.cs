using UnityEngine;

public static class UIHelper
{
    /// <summary>
    /// Plays every tween on the object and its children again from the start.
    /// </summary>
    public static void ResetTweens(GameObject go, bool includeInactive)
    {
        foreach (UITweener tween in go.GetComponentsInChildren<UITweener>(includeInactive))
        {
            tween.Play(true);
            tween.Reset();
        }
    }
}

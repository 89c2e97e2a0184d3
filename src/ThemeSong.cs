using UnityEngine;

/// <summary>
/// The menus' theme song: one looping source kept across scene loads, started by the home screen
/// and stopped (its clip unloaded) where a song of its own plays.
/// </summary>
public static class ThemeSong
{
    static AudioSource source;

    public static void PlayThemeSong(AudioClip clip)
    {
        if (source == null)
        {
            GameObject go = new GameObject("ThemeSong");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
            source.loop = true;
        }
        source.clip = clip;
        source.Play();
    }

    public static void StopAndUnloadThemeSong()
    {
        if (source == null)
        {
            return;
        }
        source.Stop();
        Resources.UnloadAsset(source.clip);
        Object.Destroy(source.gameObject);
        source = null;
    }
}

using UnityEngine;

/// <summary>
/// Saved player settings over PlayerPrefs; every change is written to disk at once. The Wrap forms
/// store a typed value and give the default when the key is unset or holds a value out of range.
/// </summary>
public static class PlayerPrefSettings
{
    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    public static bool WrapGetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key, 0) != 0 : defaultValue;
    }

    public static void WrapSetBool(string key, bool value)
    {
        SetInt(key, value ? 1 : 0);
    }

    public static string WrapGetString(string key, string defaultValue)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, defaultValue) : defaultValue;
    }

    public static void WrapSetString(string key, string value)
    {
        SetString(key, value);
    }

    public static int WrapGetPositiveInt(string key, int defaultValue)
    {
        int value = PlayerPrefs.GetInt(key, -1);
        return value >= 0 ? value : defaultValue;
    }

    /// <summary>
    /// A negative value removes the key, so the next read gives its default.
    /// </summary>
    public static void WrapSetPositiveInt(string key, int value)
    {
        if (value < 0)
        {
            DeleteKey(key);
            return;
        }
        SetInt(key, value);
    }
}

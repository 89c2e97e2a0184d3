using System;

public static class EnumParser
{
    /// <summary>
    /// Gives the member of that exact name; null, unknown names and numbers give the fallback.
    /// </summary>
    public static T Parse<T>(string text, T fallback) where T : struct
    {
        if (text == null || Array.IndexOf(Enum.GetNames(typeof(T)), text) < 0)
        {
            return fallback;
        }
        return (T)Enum.Parse(typeof(T), text);
    }
}

using System.Collections.Generic;

public static class SynAdHelper
{
    /// <summary>
    /// The value under key when it is there with type T, else defaultValue (also for a null
    /// dictionary, e.g. text that was no JSON object).
    /// </summary>
    public static T TryGetDictionary<T> (Dictionary<string, object> dict, string key, T defaultValue)
    {
        object value;
        if (dict != null && dict.TryGetValue (key, out value) && value is T) {
            return (T)value;
        }
        return defaultValue;
    }
}

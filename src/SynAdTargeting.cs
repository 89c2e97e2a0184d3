/*
 * Defines an ad's targeting and its enums, and converts it to and from a flat JSON object through
 * MiniJSON, using the short keys of SynAdTargetingKey. Enums are written by name and read back
 * with Enum.TryParse, and ages are written as numbers. The placement list and the tag map become a
 * JSON array and a JSON object. AssertServer and Dispose clear parts of the object in place rather
 * than replacing it.
 */
using System;
using System.Collections.Generic;

public enum SynAdCreativeFormat
{
    InterstitialImage,
    InterstitialVideo,
    NativeImage,
    NativeVideo
}

public enum SynAdVideoBehaviour
{
    None,
    Skippable
}

public enum SynAdGender
{
    Unknown,
    Male,
    Female
}

/// <summary>
/// What an ad is for. The client fills it for a request (format, placements, custom tags,
/// demography); a creative's server targeting says where the server may show it.
/// </summary>
public class SynAdTargeting
{
    public SynAdCreativeFormat CreativeFormat;
    public SynAdVideoBehaviour VideoBehaviour;

    /// <summary>
    /// Both setters are private and the collections are created once in the constructor.
    /// Deserializing, AssertServer and Dispose therefore refill or clear the same instances that
    /// callers may be holding.
    /// </summary>
    public List<string> PlacementIds{ get; private set; }

    public Dictionary<string, string> CustomTags{ get; private set; }

    public SynAdGender Gender;
    public int MinAge;
    public int MaxAge;
    public string AppId;
    public string Tag;

    public SynAdTargeting ()
    {
        PlacementIds = new List<string> ();
        CustomTags = new Dictionary<string, string> ();
    }

    /// <summary>
    /// Puts the targeting in its server state: the client's data (tags, demography, app) is no
    /// part of what the server says about a creative.
    /// </summary>
    public void AssertServer ()
    {
        // CreativeFormat, VideoBehaviour and PlacementIds are kept.
        CustomTags.Clear ();
        Gender = SynAdGender.Unknown;
        MinAge = 0;
        MaxAge = 0;
        AppId = null;
        Tag = null;
    }

    public string SerializeToJson ()
    {
        var dict = new Dictionary<string, object> ();
        dict.Add (SynAdTargetingKey.CreativeFormat, CreativeFormat.ToString ());
        dict.Add (SynAdTargetingKey.VideoBehaviour, VideoBehaviour.ToString ());
        dict.Add (SynAdTargetingKey.PlacementIds, PlacementIds);
        dict.Add (SynAdTargetingKey.CustomTags, CustomTags);
        dict.Add (SynAdTargetingKey.Gender, Gender.ToString ());
        dict.Add (SynAdTargetingKey.MinAge, MinAge);
        dict.Add (SynAdTargetingKey.MaxAge, MaxAge);
        dict.Add (SynAdTargetingKey.AppId, AppId);
        dict.Add (SynAdTargetingKey.Tag, Tag);
        return MiniJSON.Serialize (dict);
    }

    public void DeserializeFromJson (string jsonString)
    {
        var decoded = MiniJSON.Deserialize (jsonString) as Dictionary<string, object>;

        // A missing key or an unknown name makes TryParse fail. The field is then set to the
        // enum's default (InterstitialImage, None or Unknown) rather than keeping its old value.
        Enum.TryParse (SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.CreativeFormat, string.Empty), out CreativeFormat);
        Enum.TryParse (SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.VideoBehaviour, string.Empty), out VideoBehaviour);
        Enum.TryParse (SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.Gender, string.Empty), out Gender);
        // The long default and the cast follow MiniJSON, which returns whole numbers as long.
        MinAge = (int)SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.MinAge, (long)0);
        MaxAge = (int)SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.MaxAge, (long)0);
        AppId = SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.AppId, (string)null);
        Tag = SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.Tag, (string)null);

        // Both collections are cleared even when their key is absent, so deserializing replaces
        // their contents rather than merging into them.
        PlacementIds.Clear ();
        var placements = SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.PlacementIds, (List<object>)null);
        if (placements != null) {
            foreach (var id in placements) {
                // Each id is stored through ToString, so a number in the array such as 7 becomes
                // "7".
                PlacementIds.Add (id.ToString ());
            }
        }

        CustomTags.Clear ();
        var tags = SynAdHelper.TryGetDictionary (decoded, SynAdTargetingKey.CustomTags, (Dictionary<string, object>)null);
        if (tags != null) {
            foreach (var entry in tags) {
                // A JSON null value stays null in the map; any other value is stored as its text.
                CustomTags [entry.Key] = entry.Value != null ? entry.Value.ToString () : null;
            }
        }
    }

    public void Dispose ()
    {
        // Only the collections are emptied; the scalar fields keep their values and the object
        // stays usable.
        PlacementIds.Clear ();
        CustomTags.Clear ();
    }
}

public class SynAdTargetingKey
{
    public const string CreativeFormat = "fmt";
    public const string VideoBehaviour = "vb";
    public const string PlacementIds = "pid";
    public const string CustomTags = "tags";
    public const string Gender = "gen";
    public const string MinAge = "amin";
    public const string MaxAge = "amax";
    public const string AppId = "app";
    public const string Tag = "tag";
}

using System.Collections.Generic;

/// <summary>
/// Reply to a score: the account's new exp and coin totals, the score records under "scores" with
/// their version, and the playlists whose slots opened (slot, next level and VIP string by
/// playlist id) with their version.
/// </summary>
public class ScoreSubmitResponse : ResponseBase
{
    public int? expTotal;
    public int? tcTotal;
    public long? scoresVersion;
    public long? playlistVersion;
    public Dictionary<string, int> playlistMaxSlot = new Dictionary<string, int>();
    public Dictionary<string, string> playlistNextLevel = new Dictionary<string, string>();
    public Dictionary<string, string> playlistVIP = new Dictionary<string, string>();

    protected override void CustomParse()
    {
        expTotal = ParseIntResult("expTotal");
        tcTotal = ParseIntResult("tcTotal");
        scoresVersion = ParseLongResult("scoresVersion");
        playlistVersion = ParseLongResult("playlistVersion");
        foreach (KeyValuePair<string, object> slot in ParseObjectResult("playlistMaxSlot"))
        {
            playlistMaxSlot[slot.Key] = System.Convert.ToInt32(slot.Value);
        }
        foreach (KeyValuePair<string, object> level in ParseObjectResult("playlistNextLevel"))
        {
            playlistNextLevel[level.Key] = System.Convert.ToString(level.Value);
        }
        foreach (KeyValuePair<string, object> vip in ParseObjectResult("playlistVIP"))
        {
            playlistVIP[vip.Key] = System.Convert.ToString(vip.Value);
        }
    }

    private Dictionary<string, object> ParseObjectResult(string key)
    {
        object value;
        return json.TryGetValue(key, out value) && value is Dictionary<string, object> ? (Dictionary<string, object>)value : new Dictionary<string, object>();
    }
}

/// <summary>
/// Plain value record of one trophy set; Brivotra mode is derived from mode rather than stored, and
/// Validate replaces null productId, name and lastUpdate with empty strings so later string use
/// sees no null.
/// </summary>
public struct TrophySetMeta
{
    public string name;
    public string lastUpdate;

    public GamePlayMode mode;
    public string productId;
    public Lane lanes;
    public Difficulty difficulty;

    public Rank rank;
    public bool cleared;
    public bool isBrivotraMode { get { return mode == GamePlayMode.Brivotra; } }

    public bool allCombo;
    public bool allPerfect;
    public bool allThapter;

    public void Validate()
    {
        if (string.IsNullOrEmpty(productId))
        {
            productId = string.Empty;
        }

        if (string.IsNullOrEmpty(name))
        {
            name = string.Empty;
        }

        if (string.IsNullOrEmpty(lastUpdate))
        {
            lastUpdate = string.Empty;
        }
    }
}

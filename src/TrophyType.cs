/// <summary>
/// The three trophies of a chart; holding all three earns the all-trophy reward.
/// </summary>
public enum TrophyType
{
    Clear,
    AllCombo,
    AllPerfectOrBrivotra
}

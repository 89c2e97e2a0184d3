/// <summary>
/// Lane count of a chart; the value is the number of lanes.
/// </summary>
public enum Lane
{
    _3Key = 3,
    _4Key = 4,
    _5Key = 5
}

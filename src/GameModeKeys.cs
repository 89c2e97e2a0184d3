/// <summary>
/// Names of a lane count and difficulty: as shown, as sent to the server, and as the product
/// attribute holding the chart file.
/// </summary>
public static class GameModeKeys
{
    public static string GetLevelName(Difficulty difficulty)
    {
        return difficulty.ToString();
    }

    /// <summary>
    /// "3K", "4K" or "5K".
    /// </summary>
    public static string GetModeString(Lane lane)
    {
        return (int)lane + "K";
    }

    /// <summary>
    /// For example "SequenceFile_4K_Normal".
    /// </summary>
    public static string GetSequenceFileKey(Lane lane, Difficulty difficulty)
    {
        return "SequenceFile_" + GetModeString(lane) + "_" + GetLevelName(difficulty);
    }
}

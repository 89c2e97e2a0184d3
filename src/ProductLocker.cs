/// <summary>
/// Charts open one difficulty at a time: a chart of a song the account neither owns nor has free
/// for ever opens once the next easier chart of the same lanes has been cleared, in either mode.
/// Easy charts are never locked.
/// </summary>
public static class ProductLocker
{
    // Not in Locale.
    private const string lockedMessage = "Clear XXXXX first to unlock this chart.";

    public static bool IsLockedSong(string productId, Lane lanes, Difficulty difficulty)
    {
        if (difficulty == Difficulty.Easy || InventoryTable.Instance.HasProduct(productId) || ProductsTable.Instance.IsFreeForever(productId))
        {
            return false;
        }
        Difficulty easier = difficulty - 1;
        return AccountScoresTable.Instance.GetClearCount(false, productId, lanes, easier) == 0 && AccountScoresTable.Instance.GetClearCount(true, productId, lanes, easier) == 0;
    }

    /// <summary>
    /// Names the chart to clear first.
    /// </summary>
    public static void ShowDialog(string productId, Lane lanes, Difficulty difficulty)
    {
        string chart = GameModeKeys.GetModeString(lanes) + " " + GameModeKeys.GetLevelName(difficulty - 1);
        MsgBox.OK(ProductsTable.Instance.GetDisplayName(productId), lockedMessage.Replace("XXXXX", chart), null);
    }
}

/// <summary>
/// What the pre-game widgets ask of the dialog: another mode, or a fresh start after a reward.
/// </summary>
public partial class PreGameDialog
{
    /// <summary>
    /// Shows the dialog again for the same product in the chosen mode.
    /// </summary>
    public void ChangeMode(GamePlayMode mode)
    {
        TheGame.GamePlayMode = mode;
        isBrivotraMode = mode == GamePlayMode.Brivotra;
        Restart();
    }

    /// <summary>
    /// Builds the dialog again from its product and mode, keeping its close action.
    /// </summary>
    public void Restart()
    {
        Show(productId, isBrivotraMode, onClose);
    }
}

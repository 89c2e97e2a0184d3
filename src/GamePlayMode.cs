/// <summary>
/// The two ways to play a song: the standard game and Brivotra mode (paid with tickets).
/// </summary>
public enum GamePlayMode
{
    Standard,
    Brivotra
}

/// <summary>
/// The three difficulties, numbered 0 to 2 in the order they are declared.
/// </summary>
public enum Difficulty
{
    Easy,
    Normal,
    Hard
}

/// <summary>
/// Grades ordered C, B, A, S, with None as zero and the default.
/// </summary>
public enum Rank
{
    None,
    C,
    B,
    A,
    S
}

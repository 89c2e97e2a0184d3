/// <summary>
/// Integer codes naming ad placements, with None as the zero default.
/// </summary>
public enum AdPlacementType : int
{
	None = 0,
	Splash = 1,
	Loading = 2,
	Ending = 3
}

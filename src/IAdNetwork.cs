/// <summary>
/// An ad network component on the GlobalManager object; it hands out the placement of a moment.
/// </summary>
public interface IAdNetwork
{
    IAdPlacement GetAdPlacement(AdPlacementType placement);
}

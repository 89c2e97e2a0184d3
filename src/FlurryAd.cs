/*
 * Hands out one shared FlurryPlacement, created in Start, after setting its space to the requested
 * placement type's name.
 */
using UnityEngine;

public class FlurryAd : MonoBehaviour, IAdNetwork {

	private FlurryPlacement adPlacement;

	#region IAdNetwork implementation

	public IAdPlacement GetAdPlacement (AdPlacementType placement)
	{
		adPlacement.space = placement.ToString();
		return adPlacement;
	}

	#endregion

	void Start() {
		adPlacement = gameObject.AddComponent<FlurryPlacement>();
	}
}

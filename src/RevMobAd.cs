/*
 * Owns the RevMob session started in Start and one shared RevMobPlacement. GetAdPlacement sets
 * that placement's placementId from RevMobSettings according to the placement type.
 */
using UnityEngine;

public class RevMobAd : MonoBehaviour, IAdNetwork
{
	private RevMobPlacement adPlacement;
	public RevMob RevMobAPI { get; private set; }

	#region IAdNetwork implementation

	public IAdPlacement GetAdPlacement (AdPlacementType placement)
	{
		// A type other than these three leaves the previous placementId in place.
		if (placement == AdPlacementType.Splash) {
			adPlacement.placementId = RevMobSettings.Splash;
		} else if (placement == AdPlacementType.Loading) {
			adPlacement.placementId = RevMobSettings.Loading;		
		} else if (placement == AdPlacementType.Ending) {
			adPlacement.placementId = RevMobSettings.Ending;		
		}
		return adPlacement;
	}

	#endregion

	void Start() {
		adPlacement = gameObject.AddComponent<RevMobPlacement>();
		RevMobAPI = RevMob.Start(RevMobSettings.AppIds, "GlobalManager");
	}
	
}

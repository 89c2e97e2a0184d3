/*
 * The Chartboost ad network. Start initialises the SDK and adds one placement component, which
 * GetAdPlacement reuses for every placement type by overwriting its location with the type's name.
 */
using UnityEngine;

public class ChartboostAd : MonoBehaviour, IAdNetwork
{
	public static ChartboostAd Instance
	{
		get {
			return AdNetwork.GetAdNetwork(AdNetworkType.Chartboost) as ChartboostAd;
		}
	}
	
	ChartboostPlacement adPlacement;
	
	public IAdPlacement GetAdPlacement(AdPlacementType placement)
	{
		adPlacement.location = placement.ToString();
		return adPlacement;
	}
	
	void Start()
	{
		adPlacement = gameObject.AddComponent<ChartboostPlacement>();
		Chartboost.init(
			"YOUR_CHARTBOOST_APP_ID_1",
			"YOUR_CHARTBOOST_APP_SIGNATURE_1",
			"YOUR_CHARTBOOST_APP_ID_2",
			"YOUR_CHARTBOOST_APP_SIGNATURE_2",
			true
		);
	}
}

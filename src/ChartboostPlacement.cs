/*
 * Adapts Chartboost interstitials to the IAdPlacement contract. ShowAd stores the caller's
 * callback and asks Chartboost to show the interstitial at location. The SDK events, subscribed
 * only while the component is enabled, report the outcome later: a failed cache answers false and
 * a finished interstitial answers true. Both go through Callback, which clears location and the
 * stored callback, so each ShowAd gets at most one answer.
 */
using UnityEngine;
using System;

public class ChartboostPlacement : MonoBehaviour, IAdPlacement
{
	internal string location;
	private Action<bool> onFinished;
	
	public void ShowAd(Action<bool> onFinished)
	{
		// Outside iOS and Android players, such as in the editor, the callback runs at once with
		// false and nothing is stored.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
			onFinished(false);
		} else {
			this.onFinished = onFinished;
			Chartboost.showInterstitial(location);
		}
	}

	private void Callback(bool adShown)
	{
		location = null;
		if (onFinished != null) {
			// The callback is cleared before it is invoked, so a later Chartboost event cannot
			// answer the same request twice, and a ShowAd made from inside the callback keeps its
			// new callback.
			Action<bool> finished = onFinished;
			onFinished = null;
			finished(adShown);
		}
	}

	void OnEnable() {
		// Listen to all interstitial events
		Chartboost.didCacheInterstitialEvent += didCacheInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent += didFailToCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent += didFinishInterstitialEvent;
		
		// Listen to all more-apps events
		Chartboost.didCacheMoreAppsEvent += didCacheMoreAppsEvent;
		Chartboost.didFailToCacheMoreAppsEvent += didFailToCacheMoreAppsEvent;
		Chartboost.didFinishMoreAppsEvent += didFinishMoreAppsEvent;
	}
	
	void OnDisable() {
		// Remove event handlers
		Chartboost.didCacheInterstitialEvent -= didCacheInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent -= didFailToCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent -= didFinishInterstitialEvent;
		
		// Remove event handlers
		Chartboost.didCacheMoreAppsEvent -= didCacheMoreAppsEvent;
		Chartboost.didFailToCacheMoreAppsEvent -= didFailToCacheMoreAppsEvent;
		Chartboost.didFinishMoreAppsEvent -= didFinishMoreAppsEvent;
	}
	
	// Called when an interstitial has been cached
	private void didCacheInterstitialEvent(string location) {
		Debug.Log("didCacheInterstitialEvent: " + location);
	}
	
	// Called when an interstitial has failed to come back from the server
	private void didFailToCacheInterstitialEvent(string location) {
		Debug.Log("didFailToCacheInterstitialEvent: " + location);

		Callback(false);
	}
	
	// Called when a user closes an interstitial
	private void didFinishInterstitialEvent(string reason) {
		Debug.Log("didFinishInterstitialEvent: " + reason);

		Callback(true);
	}
	
	private void didCacheMoreAppsEvent() {
		Debug.Log("didCacheMoreAppsEvent");
	}
	
	private void didFailToCacheMoreAppsEvent() {
		Debug.Log("didFailToCacheMoreAppsEvent");
	}
	
	private void didFinishMoreAppsEvent(string reason) {
		Debug.Log("didFinishMoreAppsEvent: " + reason);
	}
}

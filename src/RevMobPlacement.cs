/*
 * Shows a RevMob fullscreen ad through the session held by the RevMobAd network and reports the
 * outcome from RevMob listener calls: a failure answers false, and a click or close answers true.
 */
using System;
using UnityEngine;

public class RevMobPlacement : MonoBehaviour, IAdPlacement, IRevMobListener
{
	internal string placementId;
	private Action<bool> onFinished;
		
	public void ShowAd(Action<bool> onFinished)
	{
		this.onFinished = onFinished;
		var revMob = AdNetwork.GetAdNetwork<RevMobAd>(AdNetworkType.RevMob);
		revMob.RevMobAPI.ShowFullscreen (placementId);
	}

	void OnFinish(bool adShown)
	{
		placementId = null;
		// Clearing onFinished first means only the first of a click and a close reaches the
		// caller.
		if (onFinished != null) {
			Action<bool> finished = onFinished;
			onFinished = null;
			finished(adShown);
		}
	}

	#region IRevMobListener implementation
	
	public void AdDidReceive (string revMobAdType)
	{
		
	}

	public void AdDidFail (string revMobAdType)
	{
		OnFinish(false);
	}
	
	public void AdDisplayed (string revMobAdType)
	{
		
	}
	
	public void UserClickedInTheAd (string revMobAdType)
	{
		OnFinish(true);
	}
	
	public void UserClosedTheAd (string revMobAdType)
	{
		OnFinish(true);
	}
	
	public void InstallDidReceive (string message)
	{
		
	}
	
	public void InstallDidFail (string message)
	{
		
	}
	
	#endregion

}

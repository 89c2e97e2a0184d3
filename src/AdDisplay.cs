/*
 * Shows one ad at a time. Show loads the ad's asset bundle from disk, keeps it, loads the ad scene
 * additively and starts a countdown. Update ends the show when the countdown runs out, unloading
 * the bundle and then calling the done action. The static methods forward to instance, which AdHub
 * sets in its Start.
 */
using System;
using UnityEngine;

public class AdDisplay : MonoBehaviour {
	internal static AdDisplay instance;
	
	Action doneAction;
	AdSource currentAd;
	AssetBundle currentAdAsset;
	float showTimeCountDown;
	
	void Update()
	{
		if(showTimeCountDown > 0f)
		{
			showTimeCountDown -= Time.deltaTime;
			
			if(showTimeCountDown <= 0f)
			{
				PRIVATE_EndShow(currentAd);
			}
		}
	}
	
	public static void Show(AdSource adSource, Action success, Action fail, Action done, float time)
	{
		instance.PRIVATE_Show(adSource, success, fail, done, time);
	}
	
	public static void EndShow(AdSource adSource)
	{
		instance.PRIVATE_EndShow(adSource);
	}
	
	public static void ClearCache()
	{
		instance.PRIVATE_ClearCache();
	}
	
	void PRIVATE_Show(AdSource adSource, Action success, Action fail, Action done, float time)
	{
		if(adSource != null && adSource.IsReady)
		{
			adSource.LoadFromDisk((ab)=>{
				if(ab != null)
				{
					showTimeCountDown = time;
					doneAction = done;
					currentAd = adSource;
					currentAdAsset = ab;
					Application.LoadLevelAdditiveAsync("Ad_Scene1");
					if(success != null)success();
				}
				else if(fail != null)fail();
			});
		}
		else if(fail != null)fail();
	}
	
	void PRIVATE_EndShow(AdSource adSource)
	{
		showTimeCountDown = 0f;
		currentAd = null;
		if(currentAdAsset != null)
		{
			currentAdAsset.Unload(true);
			currentAdAsset = null;
		}
		// The done action is cleared before it is called, so a callback that starts another Show
		// keeps its new action.
		var o = doneAction;
		doneAction = null;
		if(o != null)o();
	}
	
	void PRIVATE_ClearCache()
	{
		// Unlike EndShow, this drops the done action without calling it.
		doneAction = null;
		showTimeCountDown = 0f;
		currentAd = null;
		if(currentAdAsset != null)
		{
			currentAdAsset.Unload(true);
			currentAdAsset = null;
		}
	}
}

/*
 * Configures and drives interstitial ads through BurstlyAds calls. SkyRocketSettings picks one app
 * id and three zone ids once, by device type and platform, and builds a basic age and gender
 * targeting string. A SkyRocketPlacement is registered with Setup, and ShowAd or DisplayAd then
 * arms a request that Update sends on its next run. SetEvent, together with two countdowns in
 * Update, decides when the request ends. DisplayAdDone then clears the shared state and calls the
 * stored callback, which reads adWasShown to learn whether an ad appeared.
 */
using UnityEngine;

public static class SkyRocketSettings
{
	/// <summary>
	/// These four stay null when the device type is neither phone nor tablet, or when the platform
	/// is neither the iPhone player nor Android.
	/// </summary>
	internal static string appid;
	internal static string splash;
	internal static string loading;
	internal static string ending;
	
	private static string iOS_Phone_AppId = "YOUR_IOS_PHONE_APP_ID";
	private static string iOS_Phone_Splash = "YOUR_IOS_PHONE_SPLASH_ZONE_ID";
	private static string iOS_Phone_Loading = "YOUR_IOS_PHONE_LOADING_ZONE_ID";
	private static string iOS_Phone_Ending = "YOUR_IOS_PHONE_ENDING_ZONE_ID";
	
	
	private static string iOS_Tablet_AppId = "YOUR_IOS_TABLET_APP_ID";
	private static string iOS_Tablet_Splash = "YOUR_IOS_TABLET_SPLASH_ZONE_ID";
	private static string iOS_Tablet_Loading = "YOUR_IOS_TABLET_LOADING_ZONE_ID";
	private static string iOS_Tablet_Ending = "YOUR_IOS_TABLET_ENDING_ZONE_ID";
	
	
	private static string Android_Phone_AppId = "YOUR_ANDROID_PHONE_APP_ID";
	private static string Android_Phone_Splash = "YOUR_ANDROID_PHONE_SPLASH_ZONE_ID";
	private static string Android_Phone_Loading = "YOUR_ANDROID_PHONE_LOADING_ZONE_ID";
	private static string Android_Phone_Ending = "YOUR_ANDROID_PHONE_ENDING_ZONE_ID";
	
	private static string Android_Tablet_AppId = "YOUR_ANDROID_TABLET_APP_ID";
	private static string Android_Tablet_Splash = "YOUR_ANDROID_TABLET_SPLASH_ZONE_ID";
	private static string Android_Tablet_Loading = "YOUR_ANDROID_TABLET_LOADING_ZONE_ID";
	private static string Android_Tablet_Ending = "YOUR_ANDROID_TABLET_ENDING_ZONE_ID";
	
	
	static SkyRocketSettings() 
	{
		if (ApplicationHelper.DeviceType == DeviceType.Phone) 
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				appid = iOS_Phone_AppId;
				splash = iOS_Phone_Splash;
				loading = iOS_Phone_Loading;
				ending = iOS_Phone_Ending;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				appid = Android_Phone_AppId;
				splash = Android_Phone_Splash;
				loading = Android_Phone_Loading;
				ending = Android_Phone_Ending;
			}
		}
		else if (ApplicationHelper.DeviceType == DeviceType.Tablet)
		{
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				appid = iOS_Tablet_AppId;
				splash = iOS_Tablet_Splash;
				loading = iOS_Tablet_Loading;
				ending = iOS_Tablet_Ending;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				appid = Android_Tablet_AppId;
				splash = Android_Tablet_Splash;
				loading = Android_Tablet_Loading;
				ending = Android_Tablet_Ending;
			}
		}
	}
	
	
	
	/// <summary>
	/// Puts a comma only when both parts are present. For example, age 25 with no gender gives
	/// "age=25", and neither part gives an empty string.
	/// </summary>
	public static string CreateBasicTargetingString()
	{
		string targetingString = string.Empty;
		
		int? age = AccountPortal.CurrentAccountFacebookAge;
		if (age.HasValue)
		{
			targetingString += "age=" + age.Value;
		}
		
		string gender = AccountPortal.CurrentAccountFacebookGender;
		if (!string.IsNullOrEmpty(gender))
		{
			if (targetingString.Length > 0)
			{
				targetingString += ",";
			}
			targetingString += "gender='" + gender + "'";
		}
				
		
		return targetingString;
	}
}

public class SkyRocketPlacement : MonoBehaviour, IAdPlacement
{
	public void ShowAd(System.Action<bool> onFinished)
	{
		// The lambda reads adWasShown only when the display ends, so onFinished gets true only if
		// a success event arrived before then.
		DisplayAd(()=> { onFinished(adWasShown); }, 0.0f, 2.0f);
	}
	
	/// <summary>
	/// Must run before ShowAd or UpdateTargetingParameters, because both pass placementName to
	/// BurstlyAds and it is null until set here.
	/// </summary>
	public void Setup(string name, string appId, string zoneId)
	{
		placementName = name;
		BurstlyAds.createInterstitialPlacement(placementName, appId, zoneId);
	}
	
	private System.Action OnDone = null;
	private float waitCountDown = 0.0f;
	private bool displayingAd = false;
	private bool displayingAdShowCalled = false;
	private bool adWasShown = false;
	private float displayAdDelay = 0.0f;
	
	private float expireWaitShow = 0.0f;
	private float expireOverAll = 0.0f;
	
	public void DisplayAd(System.Action OnDone, float displayAdDelay, float waitCacheTime)
	{
		this.OnDone = OnDone;
		// A request made while another is running ends at once. The earlier callback is dropped,
		// and the new one runs with the current adWasShown.
		if (displayingAd)
		{
			DisplayAdDone();
			return;
		}
		
		waitCountDown = waitCacheTime;
		
		displayingAd = true;
		displayingAdShowCalled = false;
		adWasShown = false;
		this.displayAdDelay = displayAdDelay;
		
		// Zero keeps the overall countdown off until a success event sets it in SetEvent.
		expireOverAll = 0.0f;
		// Without a success event Update ends the display after 15 seconds.
		expireWaitShow = 15.0f;
	}
	
	private void DisplayAdDone()
	{
		System.Action done = OnDone;
		
		// adWasShown is left as it is so the callback can read the outcome; it is reset at the
		// next DisplayAd. The state is cleared before the callback, which may start the next ad.
		this.OnDone = null;
		
		waitCountDown = 0.0f;
		displayingAd = false;
		displayingAdShowCalled = false;
		displayAdDelay = 0.0f;
		
		expireOverAll = 0.0f;
		expireWaitShow = 0.0f;
		
		if (done != null)
		{
			done();
		}
	}
	
	/// <summary>
	/// Joins appversion, then age and gender when known, then any extra entries, with commas. For
	/// example, age 30 and extra "level=3" give "appversion=V,age=30,level=3".
	/// </summary>
	public void UpdateTargetingParameters(params string[] parametersString)
	{
		System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>();
		
		parameters.Add("appversion=" + SoftwareVersion.CurrentVersionString);
		
		//Facebook
		int? age = AccountPortal.CurrentAccountFacebookAge;
		if (age.HasValue)
		{
			parameters.Add("age=" + age.ToString()); 
		}
		
		string gender = AccountPortal.CurrentAccountFacebookGender;
		if (!string.IsNullOrEmpty(gender))
		{
			parameters.Add("gender='" + gender + "'");
		}
		
		//Additional params
    if (parametersString != null && parametersString.Length > 0)
    {
      parameters.AddRange(parametersString);
    }
		
		string targetingString = string.Empty;
		for (int i=0;i<parameters.Count;i++)
		{
			targetingString += parameters[i];
			if (i<parameters.Count-1)
			{
				targetingString += ",";
			}
		}

		currentTargettingString = targetingString;
		
		BurstlyAds.setTargettingParameters(placementName, targetingString);
	}
	
	public bool IsAdCached
	{
		get
		{
			return true;
		}
	}
	
	public void CacheAd(bool forceReCache)
	{
	}
	
	public void ShowAd()
	{
		BurstlyAds.showAd(placementName);
	}
	
	
	private SkyRocketEvent lastEvent;
	
	private event System.Action<SkyRocketEvent> skyrocketEvent;	
	
	/// <summary>
	/// Records every event received, in order, for GetEventListString.
	/// </summary>
	private System.Collections.Generic.List<SkyRocketEvent> eventlist = new System.Collections.Generic.List<SkyRocketEvent>();
	
	string currentTargettingString;
	
	private string placementName = null;
	
	
	/// <summary>
	/// Logs the event and forwards it to skyrocketEvent subscribers, but acts on it only while a
	/// display is running.
	/// </summary>
	internal void SetEvent(SkyRocketEvent e)
	{
		eventlist.Add(e);
		lastEvent = e;
		
		if (skyrocketEvent != null)
		{
			skyrocketEvent(e);
		}
		
		if (displayingAd)
		{
			//On any succeeded type event we consider this a succeeded ad call.
			
			if (e == SkyRocketEvent.BurstlyEventSucceeded || e == SkyRocketEvent.BurstlyEventShown || e == SkyRocketEvent.BurstlyEventTakeoverFullscreen)
			{
				adWasShown = true;
					
				// A success stops the 15-second wait and starts a 60-second limit, so a shown ad
				// that never reports closing still ends the display.
				expireWaitShow = 0.0f;
				expireOverAll = 60.0f;

				// Removes a scene object named "Please Wait", found by name, if one exists.
				GameObject go = GameObject.Find("Please Wait");
				if (go != null) Destroy(go);
			}
			
			// Failure, dismissal or hiding ends the display. adWasShown keeps any earlier success,
			// so a dismiss after a shown ad still reports true.
			if (e == SkyRocketEvent.BurstlyEventFailed || e == SkyRocketEvent.BurstlyEventDismissFullscreen || e == SkyRocketEvent.BurstlyEventHidden)
			{
				DisplayAdDone();
			}
			
		}
	}
	
	void Update()
	{
		
		if (displayingAd)
		{
			// The show call is made once per request, on the first Update after DisplayAd.
			if (!displayingAdShowCalled)
			{
				ShowAd();
				displayingAdShowCalled = true;
			}
			
			// Each countdown runs only while positive. With no events, 15 seconds of deltaTime
			// bring expireWaitShow to zero or below, and the callback then sees false.
			if (expireOverAll > 0.0f)
			{
				expireOverAll -= Time.deltaTime;
				if (expireOverAll <= 0.0f)
				{
					DisplayAdDone();
				}
			}
			
			if (expireWaitShow > 0.0f)
			{
				expireWaitShow -= Time.deltaTime;
				if (expireWaitShow <= 0.0f)
				{
					DisplayAdDone();
				}
			}
		}
	}
	
	/// <summary>
	/// Gives the placement name, then one numbered line per event, such as "0) BurstlyEventShown".
	/// </summary>
	public string GetEventListString()
	{
		string text = placementName + "\n";
		for (int a=0;a<eventlist.Count;a++)
		{
			text += a + ") " + eventlist[a].ToString() + "\n";
		}
		
		return text;
	}
}

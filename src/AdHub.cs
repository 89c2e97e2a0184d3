/*
 * A scene singleton that owns one splash buffer and pools for loading (3 buffers) and ending (2)
 * ads, and ticks both pools' auto-fetch timers each frame. Start publishes Instance and attaches
 * the AdDisplay, so the static accessors work only after Start has run.
 */
using UnityEngine;
using P31RestKit;


public class AdHub : MonoBehaviour {
	static public AdHub Instance
	{
		get; internal set;
	}
	
	AdBuffer _splashBuffer = new AdBuffer(AdLocation.Splash);
	AdBufferPool _loadingBuffers = new AdBufferPool(AdLocation.Loading, 3);
	AdBufferPool _endingBuffers = new AdBufferPool(AdLocation.Ending, 2);
	
	void Start()
	{
		Instance = this;
		AdDisplay.instance = gameObject.AddComponent<AdDisplay>();
	}
	
	static public AdBuffer SplashBuffer
	{
		get {
			return Instance._splashBuffer;
		}
	}
	static public AdBufferPool LoadingBuffers
	{
		get {
			return Instance._loadingBuffers;
		}
	}
	static public AdBufferPool EndingBuffers
	{
		get {
			return Instance._endingBuffers;
		}
	}
	
	static public void StopAll()
	{
	}
	
	static public void ClearBuffers()
	{
		SplashBuffer.Abort();
		LoadingBuffers.AbortAll();
		EndingBuffers.AbortAll();
	}
	
	void Update ()
	{
		_loadingBuffers.UpdateAutoFetch();
		_endingBuffers.UpdateAutoFetch();
	}
}

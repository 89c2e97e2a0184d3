/*
 * Downloads one test asset bundle. Once it arrives, plays its audio clip and collects its
 * textures, which OnGUI cycles through as a 20 fps flipbook while also showing the download
 * status. OnDestroy unloads the bundle and disposes the download.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestAd : MonoBehaviour {

	WWW adload;
	AssetBundle bundle;
	bool setup;
	List<Texture2D> textures = new List<Texture2D>();
	int frame;
	
	void Start()
	{
		adload = new WWW("https://ads.example/sandbox-ad/android/pepsiad_android.unity3d");
	}
	void OnDestroy()
	{
		textures.Clear();
		if(bundle != null)
		{
			bundle.Unload(true);
			bundle = null;
		}
		if(adload!=null)
		{
			adload.Dispose();
			adload = null;
		}
	}
	void Update()
	{
		// Runs once, on the first frame after the download completes without error.
		if(!setup && adload.isDone && string.IsNullOrEmpty(adload.error))
		{
			Setup(adload.assetBundle);
			setup = true;
		}
	}

	void Setup(AssetBundle assetBundle)
	{
		bundle = assetBundle;
		var objs = assetBundle.LoadAll();
		Debug.Log("assets = "+objs.Length);
		foreach(var obj in objs)
		{
			Debug.Log(obj.name + " ("+obj.GetType().Name+")");
			if(obj is AudioClip)
			{
				// Uses the component's AudioSource; with several clips, the last one found is left
				// playing.
				audio.clip = obj as AudioClip;
				audio.Play();
			}
			else if(obj is Texture2D)
			{
				textures.Add(obj as Texture2D);
			}
		}
	}
	
	void OnGUI()
	{
		if(adload.isDone && string.IsNullOrEmpty(adload.error))
		{
			GUILayout.Label("Done : "+adload.size);
		}
		else if(!string.IsNullOrEmpty(adload.error))
		{
			GUILayout.Label("Error : "+adload.error);
		}
		else
		{
			GUILayout.Label("Downloading : "+adload.progress.ToString("0%"));
		}
		
		if(setup && textures.Count > 0)
		{
			// The frame advances 20 times a second and wraps; for example, 12 textures at 1.3 s
			// gives 26 % 12 = 2.
			frame = (int)((Time.timeSinceLevelLoad)*20);
			frame %= textures.Count;
			GUI.DrawTexture(new Rect(100,100, 500, 500), textures[frame]);
		}
	}
}

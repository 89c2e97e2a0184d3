/*
 * Draws texture inset a tenth from each edge, e.g. 100 to 900 px at 1000 wide.
 */
using UnityEngine;

public class PepsiAd : MonoBehaviour {
	public Texture2D texture;
	void OnGUI()
	{
		GUI.DrawTexture(new Rect(Screen.width/10, Screen.height/10, Screen.width - Screen.width/10*2, Screen.height - Screen.height/10*2), texture);
	}
}

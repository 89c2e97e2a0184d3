// Plain stand-in of the game's tap bar (part of the gameplay renderer stand-in, see LineGameVis),
// not the game's own touch handling: one button per lane showing tapButtonTexture; the host
// presses and releases lanes, a press is a tap on the renderer and a held lane plays chains.
using UnityEngine;

public class TapBarScript : MonoBehaviour
{
    public Texture2D tapButtonTexture;
    public LineGameVis gameVis;

    private UITexture[] buttons;
    private bool[] held;

    private void Start()
    {
        buttons = new UITexture[TheGame.Lanes];
        held = new bool[TheGame.Lanes];
        for (int lane = 0; lane < buttons.Length; lane++)
        {
            GameObject go = new GameObject("TapButton" + lane);
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(lane, 0f, 0f);
            buttons[lane] = go.AddComponent<UITexture>();
            buttons[lane].mainTexture = tapButtonTexture;
        }
    }

    public bool IsHeld(int lane)
    {
        return held[lane];
    }

    public void Press(int lane)
    {
        held[lane] = true;
        buttons[lane].color = Color.gray;
        gameVis.Tap(lane);
    }

    public void Release(int lane)
    {
        held[lane] = false;
        buttons[lane].color = Color.white;
    }
}

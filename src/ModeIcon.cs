using UnityEngine;

/// <summary>
/// The icon of a play mode.
/// </summary>
public class ModeIcon : MonoBehaviour
{
    public UISprite sprite;

    public void Set(GamePlayMode mode)
    {
        sprite.spriteName = mode == GamePlayMode.Brivotra ? "ic_mode_brivotra" : "ic_mode_standard";
    }
}

// The host's part: builds the objects that the game's scenes and prefabs would hold in Unity.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>A loading animation: an AnimatedTexture playing the frames of a Resources folder on a UITexture.</summary>
    public static AnimatedTexture LoadingAnimation(string folder, bool loop)
    {
        var go = new GameObject("Loading");
        var animation = go.AddComponent<AnimatedTexture>();
        animation.UITexture = go.AddComponent<UITexture>();
        animation.ResourceFolderName = folder;
        animation.loop = loop;
        return animation;
    }
}

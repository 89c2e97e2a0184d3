// The host's part: builds the objects that the game's scenes and prefabs would hold in Unity.
// Objects are wired while inactive, so that Awake sees their fields set, as in a loaded scene.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The boot scene: the GlobalManager object holding the message-box prefab.</summary>
    public static GlobalManager Boot()
    {
        var go = new GameObject("GlobalManager");
        go.SetActive(false);
        var manager = go.AddComponent<GlobalManager>();
        manager.messageBoxPrefab = MessageBoxPrefab();
        go.SetActive(true);
        return manager;
    }

    /// <summary>The message-box prefab: window, labels, icon widgets, button grid and the closing tween.</summary>
    public static GameObject MessageBoxPrefab()
    {
        var root = new GameObject("UIMsgBox");
        root.SetActive(false);
        var box = root.AddComponent<UIMsgBox>();
        box.tweenScale = root.AddComponent<TweenScale>();
        box.tweenScale.enabled = false;
        box.windowBG = Child(root, "WindowBG");
        box.title = Child(root, "Title").AddComponent<UILabel>();
        box.message = Child(root, "Message").AddComponent<UILabel>();
        box.grid = Child(root, "Grid").AddComponent<UIGrid>();
        var icon = Child(root, "Icon");
        box.icon = icon.AddComponent<UISprite>();
        box.iconStretch = icon.AddComponent<UIStretch>();
        box.iconTexture = Child(root, "IconTexture").AddComponent<UITexture>();

        var button = new GameObject("Button");
        button.SetActive(false);
        var item = button.AddComponent<MsgBoxItem>();
        item.label = button.AddComponent<UILabel>();
        item.panel = button.AddComponent<UIPanel>();
        box.buttonPrefab = PlayerLoop.MakePrefab(button);
        return PlayerLoop.MakePrefab(root);
    }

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

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}

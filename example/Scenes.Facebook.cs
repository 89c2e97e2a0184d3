// The host's part: the Facebook panel a screen's scene would hold, wired as in the scene.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The FacebookSignIn object: sign-in, sign-out and social-suggest buttons (each with a collider
    /// and its label), the friends-leaderboard label, the profile picture and the display name.
    /// </summary>
    public static FacebookSignIn FacebookSignIn()
    {
        var go = new GameObject("FacebookSignIn");
        go.SetActive(false);
        var panel = go.AddComponent<FacebookSignIn>();
        panel.signInFacebook = Button(go, "SignInFacebook", "SignInFacebook", out panel.FacebookSingInText);
        panel.signOut = Button(go, "SignOut", "SignOut", out panel.FacebookSingOutText);
        panel.socialSuggest = Button(go, "SocialSuggest", "EnableSocialFeatures", out panel.FacebookEnableSocialText);
        panel.FacebookFriendLeaderboardText = Child(go, "FriendLeaderboard").AddComponent<UILabel>();
        var picture = Child(go, "ProfilePicture");
        panel.profilePicture = picture.AddComponent<ProfilePicture>();
        panel.profilePicture.picture = picture.AddComponent<UITexture>();
        panel.profilePicture.guestPicture = new Texture2D(64, 64);
        panel.displayName = Child(go, "DisplayName").AddComponent<DisplayName>();
        panel.displayName.label = panel.displayName.gameObject.AddComponent<UILabel>();
        go.SetActive(true);
        return panel;
    }

    /// <summary>An NGUI button whose click (SendMessage "OnClick") calls a method of the panel.</summary>
    static GameObject Button(GameObject panel, string name, string method, out UILabel label)
    {
        var button = Child(panel, name);
        button.AddComponent<Collider>();
        var message = button.AddComponent<ButtonMessage>();
        message.target = panel;
        message.functionName = method;
        label = Child(button, "Label").AddComponent<UILabel>();
        return button;
    }
}

/// <summary>
/// Stand-in of NGUI's UIButtonMessage (the scene's button wiring): a click sends the named message
/// to the target object.
/// </summary>
public class ButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        target.SendMessage(functionName);
    }
}

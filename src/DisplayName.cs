using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Shows the signed-in Facebook user's name, or the guest's name while nobody is signed in.
/// </summary>
public class DisplayName : MonoBehaviour
{
    public UILabel label;
    public string guestName = "Guest";

    public void UpdateUI()
    {
        Profile profile = FacebookConnect.IsConnected ? FB.Mobile.CurrentProfile() : null;
        label.text = profile == null || string.IsNullOrEmpty(profile.Name) ? guestName : profile.Name;
    }
}

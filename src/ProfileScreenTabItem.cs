/*
 * Labels and highlights one profile screen tab: Awake writes the localized name of the
 * inspector-set tab, Toggle shows or hides the selection frame and restarts its tweens, and
 * Callback asks the scene's ProfileScreen to switch to this tab.
 */
using UnityEngine;

public class ProfileScreenTabItem : MonoBehaviour
{
    public ProfileScreenTab tab;
    public UILabel label;
    public UISprite frame;

    public GameObject frameAnim;

    private void Awake()
    {
        Set(tab);
    }

    private void Callback()
    {
        FindObjectOfType<ProfileScreen>().ChangeTab(tab);
    }

    public void Toggle(bool on)
    {
        frame.gameObject.SetActive(on);
        // Unselected labels stay white at 80% opacity.
        label.color = on ? Color.white : new Color(1, 1, 1, 0.8f);

        if (on)
        {
            UIHelper.ResetTweens(frameAnim, false);
        }
    }

    public void Set(ProfileScreenTab tab)
    {
        label.text = GetTabString(tab);
    }

    private string GetTabString(ProfileScreenTab tab)
    {
        switch (tab)
        {
            case ProfileScreenTab.Account: return Locale.Strings.profileScreen_MenuAccount;
            case ProfileScreenTab.Songs: return Locale.Strings.profileScreen_MenuSongs;
            case ProfileScreenTab.Friends: return Locale.Strings.profileScreen_MenuFriends;
            case ProfileScreenTab.Help: return Locale.Strings.profileScreen_MenuHelp;
        }

        // Tabs without a case fall back to their enum name.
        return tab.ToString();
    }
}

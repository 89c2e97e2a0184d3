using UnityEngine;

/// <summary>
/// The profile screen: one tab item per page; the current tab's item is toggled on, the others off.
/// </summary>
public class ProfileScreen : MonoBehaviour
{
    public ProfileScreenTabItem[] tabItems;
    public ProfileScreenTab currentTab;

    void Start()
    {
        ChangeTab(currentTab);
    }

    public void ChangeTab(ProfileScreenTab tab)
    {
        currentTab = tab;
        foreach (ProfileScreenTabItem item in tabItems)
        {
            item.Toggle(item.tab == tab);
        }
    }
}

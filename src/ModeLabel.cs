using UnityEngine;

/// <summary>
/// The name of a play mode, in the mode's colour or white, with the mode's icon when asked.
/// </summary>
public class ModeLabel : MonoBehaviour
{
    public UILabel label;
    public ModeIcon icon;

    public void Set(bool isBrivotraMode, bool colored)
    {
        Set(isBrivotraMode ? GamePlayMode.Brivotra : GamePlayMode.Standard, colored, false);
    }

    public void Set(GamePlayMode mode, bool colored, bool showIcon)
    {
        label.text = mode == GamePlayMode.Brivotra ? Locale.Strings.brivotradMode : Locale.Strings.standardMode;
        label.color = !colored ? Color.white : mode == GamePlayMode.Brivotra ? new Color(1f, 0.6f, 0.1f, 1f) : new Color(0.3f, 0.8f, 1f, 1f);

        // A label without an icon (e.g. in a trophy row) shows only its text.
        if (icon != null)
        {
            icon.gameObject.SetActive(showIcon);
            icon.Set(mode);
        }
    }
}

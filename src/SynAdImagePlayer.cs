using UnityEngine;

/// <summary>
/// Shows an image creative over the screen; skippable after "imgskip" seconds (at once without
/// it) and closed by itself after "autoclose" seconds when given.
/// </summary>
public class SynAdImagePlayer : SynAdPlayer
{
    private Texture2D image;

    protected override bool Show (WWW www)
    {
        image = new Texture2D (0, 0);
        if (!image.LoadImage (www.bytes))
            return false;

        image.name = session.AdCreative.CreativeId;
        skipAfter = MetaSeconds (SynAdCreativeMetaKey.ImageSkipCountDown, 0);
        endAfter = MetaSeconds (SynAdCreativeMetaKey.ImageAutoCloseCountDown, -1);
        return true;
    }

    protected override void Draw ()
    {
        GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), image);
    }
}

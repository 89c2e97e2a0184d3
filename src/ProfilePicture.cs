using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Shows the signed-in Facebook user's picture (fetched once into the picture cache), or the
/// guest's picture while nobody is signed in.
/// </summary>
public class ProfilePicture : MonoBehaviour
{
    public UITexture picture;
    public Texture2D guestPicture;

    private FileManagerTransaction download;

    public void UpdateUI()
    {
        if (download != null)
        {
            download.Abort();
            download = null;
        }

        Profile profile = FacebookConnect.IsConnected ? FB.Mobile.CurrentProfile() : null;
        picture.mainTexture = guestPicture;
        if (profile == null || string.IsNullOrEmpty(profile.ImageURL))
        {
            return;
        }

        download = Download.GenericDownloadWithCache(profile.UserID + ".png", Download.FacebookProfilePictureCacheFolder, profile.ImageURL, false, false, (t) =>
        {
            download = null;
            Texture2D texture = new Texture2D(2, 2);
            if (!t.HasError && texture.LoadImage(t.www_downloadFile.bytes))
            {
                picture.mainTexture = texture;
            }
            t.Dispose();
        });
    }
}

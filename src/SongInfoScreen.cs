using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The song info scene for productId. Back returns to the screen named in overrideBackScreen.
/// </summary>
public class SongInfoScreen : MonoBehaviour
{
    public static string productId;
    public static string overrideBackScreen;

    public UILabel title;

    void Start()
    {
        title.text = ProductsTable.Instance.GetDisplayName(productId);
    }

    void Back()
    {
        SceneManager.LoadScene(overrideBackScreen);
    }
}

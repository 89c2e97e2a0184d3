using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The shop scene. Back returns to the screen the caller named in overrideBackScreen.
/// </summary>
public class ShoppingScreen : MonoBehaviour
{
    public static string overrideBackScreen;

    void Back()
    {
        SceneManager.LoadScene(overrideBackScreen);
    }
}

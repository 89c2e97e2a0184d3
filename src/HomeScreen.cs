using UnityEngine;

/// <summary>
/// The home screen: the theme song plays while it is up.
/// </summary>
public class HomeScreen : MonoBehaviour
{
    public AudioClip themeSong;

    private void Start()
    {
        ThemeSong.PlayThemeSong(themeSong);
    }
}

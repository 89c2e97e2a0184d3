using System;
using UnityEngine;

/// <summary>
/// The pre-game window of a scene (one per scene, hidden until shown) for one product and mode;
/// closing it calls the close action given to Show.
/// </summary>
public class PreGameDialog : MonoBehaviour
{
    public static PreGameDialog Instance;

    public GameObject window;
    public UILabel title;
    public TrophyWindow trophyWindow;

    public string productId;
    public bool isBrivotraMode;

    private Action onClose;

    void Awake()
    {
        Instance = this;
        window.SetActive(false);
    }

    /// <summary>
    /// Without a pre-game window in the scene the call is dropped.
    /// </summary>
    public static void Show(string productId, bool isBrivotraMode, Action onClose = null)
    {
        if (Instance == null)
        {
            Debug.Log("PreGameDialog: no pre-game window in this scene");
            return;
        }
        Instance.productId = productId;
        Instance.isBrivotraMode = isBrivotraMode;
        Instance.onClose = onClose;
        Instance.title.text = ProductsTable.Instance.GetDisplayName(productId) + " (" + (isBrivotraMode ? GamePlayMode.Brivotra : GamePlayMode.Standard) + ")";
        Instance.trophyWindow.pregameDialogToRestart = Instance;
        Instance.trophyWindow.Set(isBrivotraMode, productId, TheGame.Mode, TheGame.Difficulty);
        Instance.window.SetActive(true);
    }

    void Close()
    {
        window.SetActive(false);
        if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// Shows the dialog again for the same product in the chosen mode.
    /// </summary>
    public void ChangeMode(GamePlayMode mode)
    {
        TheGame.GamePlayMode = mode;
        isBrivotraMode = mode == GamePlayMode.Brivotra;
        Restart();
    }

    /// <summary>
    /// Builds the dialog again from its product and mode, keeping its close action.
    /// </summary>
    public void Restart()
    {
        Show(productId, isBrivotraMode, onClose);
    }
}

using System;
using UnityEngine;

/// <summary>
/// The quick shop window of a scene (one per scene, hidden until shown): opens on the page of the
/// given type, optionally without the tabs to other pages.
/// </summary>
public class EasyShopDialog : MonoBehaviour
{
    public static EasyShopDialog Instance;

    public GameObject window;
    public GameObject tabs;
    public EasyShopType shownType;

    private Action onClose;

    void Awake()
    {
        Instance = this;
        window.SetActive(false);
    }

    /// <summary>
    /// Without a shop window in the scene the call is dropped.
    /// </summary>
    public static void Show(EasyShopType type, Action onOpen = null, Action onClose = null, bool hideTabs = false)
    {
        if (Instance == null)
        {
            Debug.Log("EasyShopDialog: no shop window in this scene");
            return;
        }
        Instance.shownType = type;
        Instance.onClose = onClose;
        Instance.tabs.SetActive(!hideTabs);
        Instance.window.SetActive(true);
        if (onOpen != null)
        {
            onOpen();
        }
    }

    void Close()
    {
        window.SetActive(false);
        if (onClose != null)
        {
            onClose();
        }
    }
}

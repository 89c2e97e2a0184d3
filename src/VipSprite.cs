using UnityEngine;

/// <summary>
/// A VIP badge: its sprite shows while VIP is active.
/// </summary>
public class VipSprite : MonoBehaviour
{
    public UISprite sprite;

    void Start()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        sprite.enabled = VIPManagerInstance.Instance.IsActive();
    }

    /// <summary>
    /// Updates every live badge, after the VIP state changed.
    /// </summary>
    public static void UpdateAll()
    {
        foreach (VipSprite vipSprite in FindObjectsOfType<VipSprite>())
        {
            vipSprite.UpdateUI();
        }
    }
}

using UnityEngine;

/// <summary>
/// One balance on a label; currency is "tp", "tc" or "tmticket", as play requests name them.
/// </summary>
public class CurrencyAmount : MonoBehaviour
{
    public string currency;
    public UILabel label;

    void Start()
    {
        Sync();
    }

    void Sync()
    {
        int amount = currency == "tc" ? AccountPortal.CurrentAccountThapCoin : currency == "tmticket" ? AccountPortal.CurrentAccountTmTicket : AccountPortal.CurrentAccountThapPoint;
        label.text = amount.ToString();
    }

    public static void SyncAllWidgets()
    {
        foreach (CurrencyAmount widget in FindObjectsOfType<CurrencyAmount>())
        {
            widget.Sync();
        }
    }
}

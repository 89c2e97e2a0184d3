/*
 * Shows the account's TP, TC and ticket counts from AccountPortal in three labels, filled once in
 * Start. After the balances change, SyncAllWidgets refreshes every CurrencyWidget found in the
 * scene.
 */
using UnityEngine;

/// <summary>
/// The balance bar: the account's TP, TC and tickets.
/// </summary>
public class CurrencyWidget : MonoBehaviour
{
    public UILabel thapPoint;
    public UILabel thapCoin;
    public UILabel tmTicket;

    void Start()
    {
        Sync();
    }

    void Sync()
    {
        thapPoint.text = AccountPortal.CurrentAccountThapPoint.ToString();
        thapCoin.text = AccountPortal.CurrentAccountThapCoin.ToString();
        tmTicket.text = AccountPortal.CurrentAccountTmTicket.ToString();
    }

    public static void SyncAllWidgets()
    {
        foreach (CurrencyWidget widget in FindObjectsOfType<CurrencyWidget>())
        {
            widget.Sync();
        }
    }
}

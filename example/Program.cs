// The example host: builds the boot scene and runs engine frames until the game has resolved its
// server and synced the account (or shows why it cannot), printing what happened.
// Run: dotnet run --project example -- <server port>
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.UseServer(args.Length > 0 ? int.Parse(args[0]) : 5080);

        Scenes.Boot();
        Host.RunUntil(() => (ServerSettings.ResolvedServerEndPoint[0] != null && ServerSettings.ResolvedServerEndPoint[1] != null && AccountPortal.CurrentAccountID != null && !AccountSync.IsTransactioning) || UnityEngine.Object.FindObjectOfType<UIMsgBox>() != null, 30f);

        var box = UnityEngine.Object.FindObjectOfType<UIMsgBox>();
        if (box != null)
        {
            Console.WriteLine("Message box: " + box.title.text + " - " + box.message.text);
            return;
        }
        Console.WriteLine("Server resolved: " + ServerSettings.ResolvedServerEndPoint[0] + " and " + ServerSettings.ResolvedServerEndPoint[1]);
        Console.WriteLine("Server time: " + DateTimeLib.BrivotraDateTimeString);
        Console.WriteLine("Account " + AccountPortal.CurrentAccountID + ": " + AccountPortal.CurrentAccountThapPoint + " TP, " + AccountPortal.CurrentAccountThapCoin + " TC, " + AccountPortal.CurrentAccountTmTicket + " tickets, level " + AccountPortal.CurrentAccountLevel);
        Console.WriteLine("Product song_tp: \"" + ProductsTable.Instance.GetDisplayName("song_tp") + "\", " + ProductsTable.Instance.GetDiscountedArcadeThapPoint("song_tp") + " TP a play");
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The signed-in account as the client knows it: set from the account sync and kept up to date
/// by the replies that change it. The TempBias values are added to the balances when a price is
/// checked and start at 0.
/// </summary>
public static class AccountPortal
{
    public static string CurrentAccountID { get; set; }
    public static string CurrentAccountConnectedFacebookID { get; set; }
    public static int CurrentAccountLevel { get; set; }
    public static int CurrentAccountExp { get; set; }
    public static int CurrentAccountThapPoint { get; set; }
    public static int CurrentAccountThapCoin { get; set; }
    public static int CurrentAccountTmTicket { get; set; }
    public static int CurrentAccountThapPointTempBias { get; set; }
    public static int CurrentAccountThapCoinTempBias { get; set; }
    public static int CurrentAccountTmTicketTempBias { get; set; }
    /// <summary>
    /// Label ids the account holds a pass for; "all" covers every label.
    /// </summary>
    public static List<string> CurrentAccountPasses { get; set; }

    public static string CurrentAccountFacebookGender { get; set; }
    /// <summary>
    /// As Facebook gives it: "MM/dd/yyyy".
    /// </summary>
    public static string CurrentAccountFacebookBirthday { get; set; }
    public static string CurrentAccountFacebookMinAge { get; set; }
    public static string CurrentAccountFacebookMaxAge { get; set; }

    /// <summary>
    /// Whole years from the Facebook birthday to today; null without a birthday.
    /// </summary>
    public static int? CurrentAccountFacebookAge
    {
        get
        {
            DateTime birthday;
            if (!DateTime.TryParseExact(CurrentAccountFacebookBirthday, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
            {
                return null;
            }
            DateTime today = DateTimeLib.BrivotraTime.Date;
            int age = today.Year - birthday.Year;
            return birthday.AddYears(age) > today ? age - 1 : age;
        }
    }

    /// <summary>
    /// Tells the analytics service who plays: account, Facebook id, gender and age.
    /// </summary>
    public static void UpdateMeldaniaAnalyticsUserInfo()
    {
        MeldaniaAnalyticsService.Send(new MeldaniaAnalyticsEvent("UserInfo", string.Join("|", CurrentAccountID, CurrentAccountConnectedFacebookID, CurrentAccountFacebookGender, CurrentAccountFacebookAge)));
    }
}

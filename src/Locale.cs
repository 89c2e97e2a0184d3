/// <summary>
/// The game's texts (English). XXXXX, YYYYY, ZZZZZ and WWWWW are filled in by the callers.
/// </summary>
public static class Locale
{
    /// <summary>
    /// Every caller reads its texts through this one shared instance. It is a public field, so
    /// replacing it changes every text at once.
    /// </summary>
    public static LocaleStrings Strings = new LocaleStrings();
}

public class LocaleStrings
{
    public string ok = "OK";
    public string cancel = "Cancel";
    public string yes = "Yes";
    public string no = "No";
    public string retry = "Retry";
    public string quit = "Quit";
    public string error = "Error";
    public string success = "Success";
    public string loading = "Loading...";
    public string tutorial = "Tutorial";
    public string play = "Play";
    public string buy = "Buy";
    public string expired = "Expired";
    /// <summary>
    /// These are the units for showing time: minutes, then the singular and plural forms for hours
    /// and days.
    /// </summary>
    public string minute = "min";
    public string vip_hour = "hour";
    public string vip_hours = "hours";
    public string vip_day = "day";
    public string vip_days = "days";

    public string clientError = "Client Error";
    public string serverError = "Server Error";
    public string connectionFailed = "Connection Failed";
    public string connectionFailed_msg = "Could not reach the server. Please check your connection and try again.";
    public string serverUnreachable = "Unable to connect to server";
    /// <summary>
    /// XXXXX here takes a code, as in unableToStartGame and unableToBuySong.
    /// </summary>
    public string serverError_FacebookSignIn = "Facebook sign-in failed on the server (code XXXXX).";
    public string noFacebookPermission = "Permission Needed";

    public string FacebookSignIn = "Sign in with Facebook";
    public string FacebookSignOut = "Sign out";
    public string FacebookEnableSocial = "Enable social features";
    public string FacebookLeaderboardFriends = "Friends leaderboard";

    public string noti_subscribe = "Notifications";
    public string noti_subscribe_desc = "Get notified about new songs and free plays?";

    public string betaLocked = "Beta Only";
    public string betaLocked_msg = "This account cannot play the beta version.";
    public string songRemovedFromGame = "This song has been removed from the game.";
    public string unableToStartGame = "Unable to start the game (code XXXXX).";
    /// <summary>
    /// XXXXX takes the account level that Brivotra Mode needs.
    /// </summary>
    public string brivotraModeLevelLimit = "Brivotra Mode needs account level XXXXX or higher.";
    public string standardMode = "Standard";
    public string brivotradMode = "Brivotra";

    /// <summary>
    /// The playRequest texts are for the dialog shown before a song starts. Prices fill YYYYY, and
    /// each not-enough message has its own buy-button text.
    /// </summary>
    public string playRequest = "Play XXXXX?";
    public string playRequestCancel = "Cancel";
    public string playRequestFreePlay = "Free Play";
    public string playRequestInfo = "Song Info";
    public string playRequestUseTP = "Play for YYYYY TP";
    public string playRequestUseTC = "Play for YYYYY TC";
    public string playRequestNotEnoughTP = "Not enough TP. Get more TP?";
    public string playRequestNotEnoughTP_BuyButton = "Get TP";
    public string playRequestNotEnoughTC = "Not enough TC.";
    public string playRequestNotEnoughTC_BuyButton = "Get TC";
    public string playRequestNotEnoughTicket = "Not enough tickets.";
    public string playRequestNotEnoughTicket_BuyButton = "Get Tickets";
    public string notEnoughTicket = "Not enough tickets. Get more tickets?";
    public string expireWarning1 = "This song leaves the game in XXXXX.";
    public string expireWarning2 = "Buy it to keep it.";
    public string freeLimitReached = "Today's free plays are used up.";
    /// <summary>
    /// This uses only ZZZZZ, not XXXXX.
    /// </summary>
    public string freeLimitInform = "Free plays left today: ZZZZZ";

    public string unableToBuySong = "Unable to buy the song (code XXXXX).";
    public string buySongConfirm = "Buy XXXXX for YYYYY?";
    /// <summary>
    /// This text uses all four placeholders: XXXXX, YYYYY, ZZZZZ and WWWWW.
    /// </summary>
    public string buySongConfirmDiscounting = "Buy XXXXX for YYYYY? ZZZZZ% off the usual WWWWW.";
    public string buySongNotEnoughTP = "Not enough TP to buy XXXXX. Get more TP?";
    public string buySongBuyTP = "Get TP";
    public string buySongCancel = "Cancel";
    public string buySongOk = "Buy";
    public string buySongTry = "Try";

    /// <summary>
    /// There is one label per profile-screen tab.
    /// </summary>
    public string profileScreen_MenuAccount = "Account";
    public string profileScreen_MenuSongs = "Songs";
    public string profileScreen_MenuFriends = "Friends";
    public string profileScreen_MenuHelp = "Help";

    /// <summary>
    /// These are the texts for the trophy window's reward labels.
    /// </summary>
    public string TrophyWindow_getRewardLabel = "Get Reward";
    public string TrophyWindow_completedLabel = "Completed";
    public string TrophyWindow_rewardLabel = "Reward";
    public string AchievementDialog_tutorialComplete = "Tutorial complete!";
}

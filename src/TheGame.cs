using UnityEngine.SceneManagement;

/// <summary>
/// The song about to be played: what the pre-game screens chose (song, lanes, difficulty, mode,
/// speed, timing) and how the play is paid. Load requests the play from the server, which charges
/// and records it, and opens the gameplay scene once it is accepted.
/// </summary>
public static class TheGame
{
    public const string GamePlayScene = "GamePlayScreen";

    public static string LevelId;
    public static Lane Mode = Lane._4Key;
    public static Difficulty Difficulty = Difficulty.Normal;
    public static GamePlayMode GamePlayMode = GamePlayMode.Standard;
    public static float Speed_Multiplier = 1f;
    public static float SystemDelay;
    public static float TimingCorrection;

    public static bool IsPaid;
    /// <summary>
    /// The play request currency: "tp", "tc", "tmticket", "free", "fsd" or "trial".
    /// </summary>
    public static string Currency;
    /// <summary>
    /// How the play is paid, as analytics names it: Trial, Free, Purchased, TP, TC or Ticket.
    /// </summary>
    public static string PlayType;
    public static PreGameItemMeta[] Items;
    /// <summary>
    /// The server's id of the play, which the score submit sends back; null until it is accepted.
    /// </summary>
    public static string PlayRequestId;

    public static bool IsBrivotraMode
    {
        get
        {
            return GamePlayMode == GamePlayMode.Brivotra;
        }
        set
        {
            GamePlayMode = value ? GamePlayMode.Brivotra : GamePlayMode.Standard;
        }
    }

    public static int Lanes
    {
        get
        {
            return (int)Mode;
        }
    }

    public static void Set3KeyEasy()
    {
        Mode = Lane._3Key;
        Difficulty = Difficulty.Easy;
    }

    /// <summary>
    /// An owned song loads as paid with currency "free", so its play type is Purchased.
    /// </summary>
    public static void Load(string levelId, bool isPaid, string currency, PreGameItemMeta[] items)
    {
        LevelId = levelId;
        IsPaid = isPaid;
        Currency = currency;
        Items = items;
        PlayRequestId = null;
        switch (currency)
        {
            case "trial":
                PlayType = "Trial";
                break;
            case "tp":
                PlayType = "TP";
                break;
            case "tc":
                PlayType = "TC";
                break;
            case "tmticket":
                PlayType = "Ticket";
                break;
            default:
                PlayType = isPaid ? "Purchased" : "Free";
                break;
        }
        PlayRequest.Request(IsBrivotraMode, levelId, currency, (response) =>
        {
            if (response.ok)
            {
                PlayRequestId = response.playRequestId;
                SceneManager.LoadScene(GamePlayScene);
            }
            else
            {
                MsgBox.OK("[" + response.errorcode + "] " + Locale.Strings.play, response.errorMessage, null, false, null, null, false);
            }
        });
    }
}

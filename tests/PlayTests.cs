/*
 * Checks play requests, purchases and promotions against the game server after a full boot into a
 * synced account and the play screen. The static constructor adds four products to the server's
 * Products table once for the whole class. Tests lower the shown balances through the temp bias
 * fields and switch server behaviour through GameServer flags; Dispose puts all of these back so
 * that one test's changes never reach the next. Message boxes are read through Box and Options and
 * answered through Choose, which waits until the box closes and no play request is in flight.
 * Reply turns each callback-style request into a blocking call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using Xunit;
using static AccountPortal;
using static PlayRequest;
using static ProductPurchase;
using static Promotions;

public class PlayTests : EngineTest
{
    /// <summary>
    /// The week dates the promotion products are keyed on. Day shifts them one day earlier for last
    /// week's product.
    /// </summary>
    static readonly string Monday = DateTimeLib.RecentDayOfWeekString(DayOfWeek.Monday);
    static readonly string Wednesday = DateTimeLib.RecentDayOfWeekString(DayOfWeek.Wednesday);

    // Added to the server's products: no playable type, leaving in 3 days, this and last week's.
    static PlayTests()
    {
        // The products are appended to the shared server table, and a static constructor runs
        // once, so every test in the class sees them.
        foreach (object product in new object[]
        {
            new { ProductId = "theme_x", ProductType = "Theme", VisibleDate = "2020-01-01" },
            new { ProductId = "song_leaving", ProductType = "Level", BrivotraVisibleDate = "2020-01-01", BrivotraModeTicket = 1, BrivotraExpireDate = Day(DateTime.UtcNow, 3) },
            new { ProductId = "song_week", ProductType = "Level", VisibleDate = "2020-01-01", FreeDailyLimit = 1, FreeSongOfTheWeekDate = Monday, WeeklySaleWeekDate = Wednesday },
            new { ProductId = "song_lastweek", FreeDailyLimit = 1, FreeSongOfTheWeekDate = Day(Monday, -1), WeeklySaleWeekDate = Day(Wednesday, -1) },
        })
        {
            ((JArray)GameServer.TableScripts.GameTables["Products"]).Add(JObject.FromObject(product));
        }
    }

    public PlayTests()
    {
        TestServer.Start();
        // Clears both resolved endpoints and the account id, so the wait below can tell when the
        // boot has signed in again.
        ServerSettings.ResolvedServerEndPoint[0] = ServerSettings.ResolvedServerEndPoint[1] = CurrentAccountID = null;
        Scenes.Boot();
        // The boot counts as done once an account id is set and neither the account sync nor any
        // table transaction is running.
        Assert.True(Host.RunUntil(() => CurrentAccountID != null && !AccountSync.IsTransactioning && !TableBase.IsAnyTableTransactioning));
        Scenes.PlayScreen();
    }

    public override void Dispose()
    {
        // Undoes every switch the tests flip: the balance biases, the passes, FSDId, the forged
        // play code, shopping and the mode flag.
        CurrentAccountThapPointTempBias = CurrentAccountThapCoinTempBias = CurrentAccountTmTicketTempBias = 0;
        CurrentAccountPasses = null;
        FSDId = null;
        GameServer.PlayScripts.ForgePlayCode = false;
        ClientSettings.IsShoppingEnabled = true;
        TheGame.IsBrivotraMode = false;
        base.Dispose();
    }

    /// <summary>
    /// Parses a DateTime or a date string with the invariant culture, adds the days and formats the
    /// result back in DateTimeLib.DateFormat. For example, Day(Monday, -1) gives the Sunday before
    /// that Monday.
    /// </summary>
    static string Day(object date, int days) => Convert.ToDateTime(date, CultureInfo.InvariantCulture).AddDays(days).ToString(DateTimeLib.DateFormat, CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns the last box found, or null when none is open.
    /// </summary>
    static UIMsgBox Box() => UnityEngine.Object.FindObjectsOfType<UIMsgBox>().LastOrDefault();

    /// <summary>
    /// Button labels in child order, inactive buttons included, with the empty labels dropped.
    /// </summary>
    static string[] Options() => Box().GetComponentsInChildren<MsgBoxItem>(true).Select(i => i.label.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();

    static void Choose(string label)
    {
        UIMsgBox box = Box();
        // First throws when no button has the label, which fails the test at once.
        box.GetComponentsInChildren<MsgBoxItem>(true).First(i => i.label.text == label).SendMessage("Call");
        // Unity's comparison makes box equal null once the box is destroyed. The wait also covers
        // any play request the choice started.
        Assert.True(Host.RunUntil(() => box == null && !PlayRequest.IsTransactioning));
    }

    /// <summary>
    /// The response stays null until the callback runs, and the test fails if the callback never
    /// runs.
    /// </summary>
    static T Reply<T>(Action<Action<T>> send) where T : class
    {
        T response = null;
        send((r) => response = r);
        Assert.True(Host.RunUntil(() => response != null));
        return response;
    }

    static PlayRequestResponse Play(bool isBrivotraMode, string productId, string currency) => Reply<PlayRequestResponse>((done) => Request(isBrivotraMode, productId, currency, done));

    static ProductPurchaseResponse Buy(string productId) => Reply<ProductPurchaseResponse>((done) => Purchase(productId, done));

    [Fact]
    public void RequestChargesEachCurrencyChecksThePlayCodeAndRecordsThePlays()
    {
        // A normal play returns a playCode equal to EncodeHelper.SimpleHash of its play request
        // id.
        PlayRequestResponse tp = Play(false, "song_tp", "tp");
        Assert.True(tp.ok && tp.playCode == EncodeHelper.SimpleHash(tp.playRequestId));
        Assert.True(Play(true, "song_tc", "tc").ok && Play(true, "song_brivotra", "tmticket").ok && Play(false, "song_tp", "free").ok);
        // The balances after the four plays are 450 points, 80 coins and 1 ticket, and the free
        // play is recorded as a FreePlay.
        Assert.Equal(new[] { 450, 80, 1 }, new[] { CurrentAccountThapPoint, CurrentAccountThapCoin, CurrentAccountTmTicket });
        Assert.Equal(1, AccountPlaysTable.Instance.GetPlayCount("song_tp", "FreePlay"));

        // The trial is answered at once, without the server.
        PlayRequestResponse trial = null;
        Assert.Null(Request(false, "song_sale", "trial", (r) => trial = r));
        Assert.True(trial.ok && trial.playRequestId == "trial");

        PlayRequestResponse first = null;
        // Request returns a request object when it goes to the server. A second paid play of the
        // same song sent while this one is in flight is refused on the client with 2001. The first
        // one still succeeds and takes 75 points, from 450 to 375.
        Assert.NotNull(Request(false, "song_sale", "tp", (r) => first = r));
        PlayRequestResponse second = Play(false, "song_sale", "tp");
        Assert.True(second.error && second.isclienterror && second.errorcode == 2001);
        Assert.True(Host.RunUntil(() => first != null) && first.ok && CurrentAccountThapPoint == 375);

        // With a forged play code the play fails and the points stay at 375.
        GameServer.PlayScripts.ForgePlayCode = true;
        Assert.False(Play(false, "song_tp", "tp").ok || CurrentAccountThapPoint != 375);

        // A short balance the client let through is the server's error.
        CurrentAccountTmTicketTempBias = 10;
        PlayRequestResponse refused = Play(true, "song_brivotra", "tmticket");
        // The server refuses it, so isclienterror is false and the ticket count stays at 1.
        Assert.True(refused.error && !refused.isclienterror && CurrentAccountTmTicket == 1);
    }

    [Fact]
    public void ValidatePlayableCodesPredictPlayModeOrderAndTrialRules()
    {
        // These biases lower the shown balance of each paid currency so that it falls short.
        CurrentAccountThapPointTempBias = -500;
        CurrentAccountThapCoinTempBias = -100;
        CurrentAccountTmTicketTempBias = -2;
        // Client error codes in the order the requests are listed, with 0 for any reply not marked
        // as a client error.
        Assert.Equal(new[] { 202, 202, 203, 204, 205, 207, 209, 206, 208, 210 }, new[]
        {
            Play(false, "nope", "tp"), Play(false, "song_brivotra", "tp"), Play(false, "song_upcoming", "tp"), Play(false, "theme_x", "tp"),
            Play(true, "song_brivotra", "tp"), Play(true, "song_brivotra", "tc"), Play(false, "song_free", "trial"),
            Play(true, "song_tc", "tp"), Play(true, "song_tc", "tc"), Play(true, "song_brivotra", "tmticket"),
        }.Select(r => r.isclienterror ? r.errorcode : 0));
        CurrentAccountThapPointTempBias = CurrentAccountThapCoinTempBias = CurrentAccountTmTicketTempBias = 0;

        // Before any purchase or pass, song_tp and song_free predict Free, and song_tc with true
        // predicts Arcade.
        Assert.Equal(new[] { "Free", "Arcade", "Free" }, new[] { PredictPlayMode("song_tp"), PredictPlayMode(true, "song_tc"), PredictPlayMode(true, "song_free") });
        Assert.True(Buy("song_tp").ok);
        // Owning the song beats Free, and a pass label on the account then beats owning it.
        Assert.Equal("Purchased", PredictPlayMode("song_tp"));
        CurrentAccountPasses = new List<string> { "label_a" };
        Assert.Equal("Pass", PredictPlayMode("song_tp"));
        // A pass without a daily pass limit is used up.
        Assert.Equal("Free", PredictPlayMode("song_sale"));

        Assert.True(IsTrialValid(false, "song_sale"));
        Assert.False(IsTrialValid(false, "song_free") || IsTrialValid(false, "song_tc") || IsTrialValid(true, "song_brivotra"));
        // Once song_sale is the FSDId, its trial is no longer valid.
        FSDId = "song_sale";
        Assert.False(IsTrialValid(false, "song_sale"));
    }

    [Fact]
    public void DoClientPlayOffersThePredictedModesOptionsAndPlaysTheChoice()
    {
        TheGame.IsBrivotraMode = true;
        // Only opens the play dialog; the choice made below sends the request.
        DoClientPlay(true, "song_tc", null, null, null, true, true, null);
        Assert.Equal("Play (Normal)", Box().title.text);
        Assert.Equal("[FFFFFF]Play \"Coin Drive\"?\n[FFE87C]" + Locale.Strings.freeLimitReached, Box().message.text);
        Assert.Equal(new[] { "Cancel", "[46C7C7]1 Ticket", "[FFE87C]Song Info" }, Options());
        Choose("[46C7C7]1 Ticket");
        // The ticket choice loads song_tc as a paid Ticket play in the game play scene and leaves
        // 2 tickets.
        Assert.Equal("song_tc Ticket True", TheGame.LevelId + " " + TheGame.PlayType + " " + TheGame.IsPaid);
        Assert.Equal(TheGame.GamePlayScene, SceneManager.GetActiveScene().name);
        Assert.True(CurrentAccountTmTicket == 2 && TheGame.PlayRequestId != null);
        TheGame.IsBrivotraMode = false;

        DoClientPlay(false, "song_tp", null, null, null, false, true, null);
        // A free play of song_tp shows how many free plays are left today, 2 here, at the end of
        // the message.
        Assert.EndsWith("\n[AAFC57]Free plays left today: [FFFFFF]2[AAFC57]", Box().message.text);
        Choose("Free Play");
        Assert.Equal("Free", TheGame.PlayType);
        // The free song of the day from the sync plays past the song's own daily limit, up to its own.
        for (int play = 0; play < 3; play++)
        {
            DoClientPlay(false, "song_daily", null, null, null, false, true, null);
            Choose("Free Play");
        }
        // Only two of the three tries were recorded as free plays. The third found the limit
        // reached and issued no play request.
        Assert.True(AccountPlaysTable.Instance.GetPlayCount("song_daily", "FreePlay") == 2 && TheGame.Currency == "free");
        Assert.True(Box().message.text == "No free play left today" && TheGame.PlayRequestId == null);
        Choose(Locale.Strings.ok);

        DoClientPlay(true, "song_leaving", null, null, null, false, true, null);
        // The expiring song's warning starts with the text of expireWarning1 before XXXXX,
        // followed by a quote.
        Assert.StartsWith(Locale.Strings.expireWarning1.Split("XXXXX")[0] + "\"", Box().message.text);
        Choose("Cancel");

        // Shopping off, no coin play and the free limit reached: the locked-out title.
        ClientSettings.IsShoppingEnabled = false;
        DoClientPlay(true, "song_brivotra", "SongSelectScreen", null, null, false, true, null);
        Assert.Equal("Free limit reached", Box().title.text);
        // With the ticket bias at -3 the two-ticket choice falls short. The not-enough-ticket box
        // follows, and its yes opens the shop, which is told to go back to SongSelectScreen, the
        // screen passed to DoClientPlay.
        CurrentAccountTmTicketTempBias = -3;
        Choose("[46C7C7]2 Ticket");
        Assert.Equal(Locale.Strings.notEnoughTicket, Box().message.text);
        Choose(Locale.Strings.yes);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "ShoppingScreen"));
        Assert.Equal("SongSelectScreen", ShoppingScreen.overrideBackScreen);
    }

    [Fact]
    public void StartGamesCheckTheRequirementAndLoadWithTheirCurrency()
    {
        // With coins biased down, the coin start offers the buy button, which opens the easy shop
        // on points and coins.
        CurrentAccountThapCoinTempBias = -100;
        StartGame_TC(true, "song_tc", null, null);
        Choose(Locale.Strings.playRequestNotEnoughTC_BuyButton);
        Assert.True(EasyShopDialog.Instance.shownType == EasyShopType.ThapPoint_ThapCoin && EasyShopDialog.Instance.window.activeSelf);
        CurrentAccountThapCoinTempBias = 0;

        TheGame.IsBrivotraMode = true;
        TheGame.Currency = null;
        // At account level 0 the trial in the mode shows a box titled Brivotra Mode and loads
        // nothing, so Currency stays null.
        CurrentAccountLevel = 0;
        StartGame_TrialPlay("song_sale");
        Assert.Equal("Brivotra Mode", Box().title.text);
        Assert.Null(TheGame.Currency);
        CurrentAccountLevel = 1;

        // Each start is paired with the Currency, IsPaid and PlayType it must leave. For example,
        // the pass play loads song_tp on currency free, unpaid, as a Free play.
        var starts = new (Action, string)[]
        {
            (() => StartGame_TrialPlay("song_sale"), "trial False Trial"),
            (() => StartGame_FreePlay("song_daily", null), "fsd False Free"),
            (() => StartGame_PurchasedPlay("song_tp", null), "free True Purchased"),
            (() => StartGame_PassPlay("song_tp", null), "free False Free"),
            (() => StartGame_TP(false, "song_tp", null, null), "tp True TP"),
            (() => StartGame_TC(true, "song_tc", null, null), "tc False TC"),
            (() => StartGame_Ticket(true, "song_tc", null, null), "tmticket True Ticket"),
        };
        foreach (var (start, expected) in starts)
        {
            start();
            // Waits for any play request the start sent before TheGame is read.
            Host.RunUntil(() => !PlayRequest.IsTransactioning);
            Assert.Equal(expected, TheGame.Currency + " " + TheGame.IsPaid + " " + TheGame.PlayType);
        }
    }

    [Fact]
    public void DoClientBuyConfirmsBuysAndSyncsTheWidgets()
    {
        bool success = false;
        // The fourth argument runs on success. The third runs when the product cannot be bought,
        // as the invalid count below shows.
        DoClientBuy("skin_tp", null, null, () => success = true, null, null);
        Assert.Equal("Buy \"Neon\" for 200 TP?", Box().message.text);
        Assert.Equal(new[] { "Cancel", "[AAFC57]Buy", "Try" }, Options());
        Choose("[AAFC57]Buy");
        Assert.True(Host.RunUntil(() => success) && InventoryTable.Instance.HasProduct("skin_tp"));
        // The skin costs 200 TP, which leaves 300, and both the currency widget and the currency
        // amount label show the new balance.
        Assert.Equal(300, CurrentAccountThapPoint);
        Assert.Equal("300", UnityEngine.Object.FindObjectOfType<CurrencyWidget>().thapPoint.text);
        Assert.Equal("300", UnityEngine.Object.FindObjectOfType<CurrencyAmount>().label.text);

        DoClientBuy("skin_tc", null, null, null, null, null);
        // Try skips the purchase and opens the pre-game dialog on the skin.
        Choose("Try");
        Assert.True(PreGameDialog.Instance.productId == "skin_tc" && PreGameDialog.Instance.window.activeSelf);

        int invalid = 0;
        // song_tp is refused at once. skin_tc, short of coins after the bias, is refused once Buy
        // is chosen, so the count reaches 2. Its follow-up box then offers buySongBuyTP, which
        // opens the IAP shop.
        DoClientBuy("song_tp", null, () => invalid++, null, null, null);
        CurrentAccountThapCoinTempBias = -100;
        DoClientBuy("skin_tc", null, () => invalid++, null, null, null);
        Choose("[AAFC57]Buy");
        Assert.Equal(2, invalid);
        Choose(Locale.Strings.buySongBuyTP);
        Assert.Equal(EasyShopType.IAP, EasyShopDialog.Instance.shownType);
    }

    [Fact]
    public void ValidateBuyableAndIsBuyableFollowTheirRules()
    {
        Func<string, int> code = (productId) =>
        {
            // Only the error code is kept; the other out values are discarded.
            ValidateBuyable(productId, out _, out _, out int errorcode, out _);
            return errorcode;
        };
        Assert.Equal(new[] { 402, 403, 0 }, new[] { code("nope"), code("song_free"), code("song_sale") });
        // These biases leave points and coins below the prices, so song_sale, skin_tc and skin_tp
        // each fail with their own code.
        CurrentAccountThapPointTempBias = -450;
        CurrentAccountThapCoinTempBias = -50;
        Assert.Equal(new[] { 404, 405, 406 }, new[] { code("song_sale"), code("skin_tc"), code("skin_tp") });
        CurrentAccountThapPointTempBias = CurrentAccountThapCoinTempBias = 0;

        ProductPurchaseResponse first = null;
        // A second purchase sent while this one is in flight is refused with 4001. The first goes
        // through, charged in ThapCoin, and leaves 20 coins.
        Purchase("skin_tc", (r) => first = r);
        Assert.Equal(4001, Buy("skin_tp").errorcode);
        Assert.True(Host.RunUntil(() => first != null) && first.typeBalance == "ThapCoin" && CurrentAccountThapCoin == 20);

        // With false neither song_tp nor skin_tp is buyable, but with true skin_tp is.
        Assert.False(IsBuyable(false, "song_tp") || IsBuyable(false, "skin_tp"));
        Assert.True(IsBuyable(true, "skin_tp"));
    }

    [Fact]
    public void PromotionsFollowTodaysWeekAndTheDailyLimit()
    {
        // song_week's Monday and Wednesday make it both this week's free song and the sale.
        // song_lastweek's dates are a day earlier, and it counts only when the second argument is
        // true.
        Assert.True(IsFSW("song_week") && IsWLS("song_week"));
        Assert.Equal(Monday, GetFSWWeek("song_week"));
        Assert.False(IsFSW("song_lastweek") || IsWLS("song_lastweek"));
        Assert.True(IsFSW("song_lastweek", true) && IsWLS("song_lastweek", true));

        // One free play of song_week and two fsd plays of song_daily reach their daily limits of 1
        // and 2. After that neither song counts as a current promotion unless the second argument
        // is true.
        Assert.True(IsFSD("song_daily") && !IsFSD("song_tp") && Play(false, "song_week", "free").ok);
        Assert.True(Play(false, "song_daily", "fsd").ok && Play(false, "song_daily", "fsd").ok && ReachedFSDLimit);
        Assert.False(IsFSD("song_daily") || IsFSW("song_week"));
        Assert.True(IsFSD("song_daily", true));
        // The server takes "fsd" only for its free song of the day, within the limit.
        Assert.False(Play(false, "song_daily", "fsd").ok || Play(false, "song_tp", "fsd").ok);
    }
}

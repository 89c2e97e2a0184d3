/*
 * Tests drive the pre-game and profile widgets through Unity's SendMessage, the same handlers that
 * clicks reach, and check labels, sprite names, visibility and global game state. The static
 * constructor adds one product to the shared server table before any test here runs. Scores writes
 * local score records, which the trophy row and trophy window read. Most tests first sync an
 * account and open the play screen. They then step frames through Host so that dialogs and message
 * boxes can appear or close before the next check.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class WidgetTests : EngineTest
{
    // Added to the server's products: a song with 4K charts only.
    static WidgetTests()
    {
        // The cast relies on Products being a JArray. The new product has only 4K sequence files,
        // so its 5K charts are missing and its 4K Normal chart can be locked behind Easy.
        var products = (JArray)GameServer.TableScripts.GameTables["Products"];
        products.Add(JObject.FromObject(new { ProductId = "song_charts", ProductType = "Level", DisplayName = "Chart Song", VisibleDate = "2020-01-01", SequenceFile_4K_Easy = "e.mid", SequenceFile_4K_Normal = "n.mid", SequenceFile_4K_Hard = "h.mid" }));
    }

    /// <summary>
    /// Tests use a null result to mean that no message box is open.
    /// </summary>
    static UIMsgBox Box()
    {
        return Object.FindObjectOfType<UIMsgBox>();
    }

    /// <summary>Local score records, as a score submit leaves them: clear, all-combo, all-perfect counts.</summary>
    static void Scores(string productId, Lane lane, Difficulty difficulty, int clear, int combo, int perfect)
    {
        // ScoreId joins the product, "_Standard_", the mode string and the difficulty name, for
        // example song_charts_Standard_<mode>_Easy. This must match the ID the widgets look up.
        var record = new Dictionary<string, object> { { "AccountId", AccountPortal.CurrentAccountID }, { "ScoreId", productId + "_Standard_" + GameModeKeys.GetModeString(lane) + "_" + difficulty }, { "ClearCount", clear }, { "AllComboCount", combo }, { "AllPerfectOrBrivotraCount", perfect } };
        // The trophy window test calls this twice for the same ScoreId and expects the second
        // call's counts to show.
        AccountScoresTable.Instance.SetRecordLocal(null, new Dictionary<string, object> { { "scores", new List<object> { record } } });
    }

    [Fact]
    public void ModeSelectFlipsAndTellsTheDialogUnlessTheProductIsFixed()
    {
        BootToSyncedAccount();
        Scenes.PlayScreen();
        PreGameDialog.Show("song_tc", false);
        PreGameModeSelect select = Scenes.ModeSelect(PreGameDialog.Instance);
        // Set starts the selector in Standard for a product that allows both modes. RightCallback
        // then switches both the selector label and the dialog title to Brivotra.
        select.Set(GamePlayMode.Standard, "song_tc");
        select.SendMessage("RightCallback");
        Assert.Equal("Brivotra", select.label.text);
        Assert.Equal("Coin Drive (Brivotra)", PreGameDialog.Instance.title.text);
        select.SendMessage("LeftCallback");
        Assert.False(PreGameDialog.Instance.isBrivotraMode);

        // Not visible in Brivotra mode: greyed and fixed.
        select = Scenes.ModeSelect(PreGameDialog.Instance);
        select.Set(GamePlayMode.Standard, "song_tp");
        select.SendMessage("RightCallback");
        // Packing four values into one array makes a failure report all of them together: label,
        // arrow sprite, label alpha and dialog mode.
        Assert.Equal(new object[] { "Standard", "ic_up_gray", 0.6f, false }, new object[] { select.label.text, select.rightSprite.spriteName, select.label.color.a, PreGameDialog.Instance.isBrivotraMode });

        // Brivotra-exclusive: arrows hidden, label in full.
        select = Scenes.ModeSelect(PreGameDialog.Instance);
        select.Set(GamePlayMode.Brivotra, "song_brivotra");
        // The OR fails the test if either arrow is still shown.
        Assert.False(select.leftSprite.gameObject.activeSelf || select.rightSprite.gameObject.activeSelf);
        Assert.Equal(1f, select.label.color.a);
    }

    [Fact]
    public void SpeedAdjusterStepsFromTheSavedSpeedFixesAndApplies()
    {
        // The adjuster takes its starting value from the saved multiplier, so this must be set
        // before the adjuster is created.
        TheGame.Speed_Multiplier = 1.25f;
        PreGameSpeedAdjuster adjuster = Scenes.SpeedAdjuster();
        Assert.Equal("x 1.25", adjuster.label.text);
        // One step goes from 1.25 to 1.5, so the step is 0.25.
        adjuster.SendMessage("RightCallback");
        Assert.Equal("x 1.5", adjuster.label.text);
        // While fixed, RightCallback leaves the label at 2.0, the left arrow turns grey, and the
        // saved multiplier stays at 1.25.
        adjuster.Fix(2f);
        adjuster.SendMessage("RightCallback");
        Assert.Equal("x 2.0", adjuster.label.text);
        Assert.Equal("ic_up_gray", adjuster.leftSprite.spriteName);
        Assert.Equal(1.25f, TheGame.Speed_Multiplier);
        // UnFix brings back the stepped 1.5 rather than the saved value, and only Apply writes it
        // to TheGame.
        adjuster.UnFix();
        Assert.Equal("x 1.5", adjuster.label.text);
        adjuster.Apply();
        Assert.Equal(1.5f, TheGame.Speed_Multiplier);
    }

    [Fact]
    public void FilterButtonFiltersScrollsUpAndHighlightsAndPriceShowsItsCurrency()
    {
        BootToSyncedAccount();
        PregameItemFilterWidget[] buttons = Scenes.ItemList("song_tp", "skin_tp", "skin_tc");
        // Only y is meant to reset, so x and z are set to odd values to show they survive the
        // filter.
        buttons[0].camera.transform.localPosition = new Vector3(5f, -300f, 1f);
        buttons[2].SendMessage("Click");
        Transform grid = buttons[0].table.grid.transform;
        // The third button hides the song row and shows both skin rows, in creation order.
        Assert.Equal(new[] { false, true, true }, grid.Cast<Transform>().Select(row => row.gameObject.activeSelf));
        Assert.Equal(new Vector3(5f, 0f, 1f), buttons[0].camera.transform.localPosition);
        Assert.True(buttons[0].moreTheme.activeSelf);
        // The selected button gets the blue background and the others stay on button2.
        Assert.Equal(new[] { "button2", "button2", "buy_bt_bg_blue" }, buttons.Select(b => b.background.spriteName));
        buttons[1].SendMessage("Click");
        Assert.Equal(new[] { true, false, false }, grid.Cast<Transform>().Select(row => row.gameObject.activeSelf));
        Assert.False(buttons[0].moreTheme.activeSelf);

        PriceWidget price = Scenes.PriceWidget();
        price.Setup(ConversionKey.ThapCoin, 1500);
        // The label pads the value with leading spaces and adds a thousands separator.
        Assert.Equal(new[] { "ic_tc", "     1,500" }, new[] { price.sprite.spriteName, price.valueLabel.text });
        price.Setup(ConversionKey.None, "Free");
        Assert.True(!price.sprite.enabled && price.valueLabel.text == "Free");
        price.Setup(ConversionKey.TmTicket, 2);
        // With TmTicket the whole widget is hidden rather than showing a value.
        Assert.False(price.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(99999, 1f)]
    [InlineData(123456, 5f / 6f)]
    public void PriceShrinksOnlyPastFiveDigits(int value, float scale)
    {
        PriceWidget price = Scenes.PriceWidget();
        // A seven-digit value first shrinks the label, so the case with 99999 proves that the
        // scale is reset back to 1.
        price.Setup(ConversionKey.ThapPoint, 1000000);
        price.Setup(ConversionKey.ThapPoint, value);
        Assert.Equal(new Vector3(scale, scale, 1f), price.valueLabel.transform.parent.localScale);
    }

    [Fact]
    public void TabItemShowsItsNameAndSwitchesTheProfileScreen()
    {
        ProfileScreen screen = Scenes.ProfileScreen();
        Assert.Equal(new[] { "Account", "Songs", "Trophies", "Friends", "Help" }, screen.tabItems.Select(item => item.label.text));
        // The first frame lets the first tab's frame activate.
        Host.Frames(1);
        Assert.Equal(new[] { true, false, false, false, false }, screen.tabItems.Select(item => item.frame.gameObject.activeSelf));
        Host.Frames(40);
        // The click activates only tab 2's frame, dims the other labels to 0.8 alpha, and scales
        // only the selected frameAnim to 1.2.
        screen.tabItems[2].SendMessage("Callback");
        Assert.Equal(new[] { false, false, true, false, false }, screen.tabItems.Select(item => item.frame.gameObject.activeSelf));
        Assert.Equal(0.8f, screen.tabItems[0].label.color.a);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1f), screen.tabItems[2].frameAnim.transform.localScale);
        Assert.Equal(Vector3.one, screen.tabItems[0].frameAnim.transform.localScale);
    }

    [Fact]
    public void TrophySetShowsTheRowAndItsClickLocksPlaysOrIgnores()
    {
        BootToSyncedAccount();
        Scenes.PlayScreen();
        ProfileTrophiesSet set = Scenes.TrophiesSet();
        // The row describes a cleared 4K Normal chart with rank A and all-combo.
        var meta = new TrophySetMeta { mode = GamePlayMode.Standard, productId = "song_charts", lanes = Lane._4Key, difficulty = Difficulty.Normal, cleared = true, rank = Rank.A, allCombo = true };
        set.Set(meta);
        // The expected icon and rank sprites are "icon_" plus the product ID and "rank_" plus the
        // lower-case rank.
        Assert.Equal(new[] { "Chart Song", "Standard", "Normal", "icon_song_charts", "rank_a" }, new[] { set.nameLabel.text, set.modeLabel.label.text, set.difficultyLabel.label.text, set.productIcon.sprite.spriteName, set.rankSprite.sprite.spriteName });
        Assert.True(set.allCombo.activeSelf && !set.allPerfect.activeSelf);

        // Normal is locked until Easy is cleared.
        set.SendMessage("OnClick");
        // The box is not there straight after the click, so RunUntil steps frames until it
        // appears.
        Assert.True(Host.RunUntil(() => Box() != null));
        Assert.Equal("Clear 4K Easy first to unlock this chart.", Box().message.text);
        UIMsgBox.TryCloseAll();
        // Fifteen frames let the closed box go, so that later Box() checks do not find it.
        Host.Frames(15);

        // One Easy clear is enough to unlock Normal.
        Scores("song_charts", Lane._4Key, Difficulty.Easy, 1, 0, 0);
        set.SendMessage("OnClick");
        Assert.True(PreGameDialog.Instance.window.activeSelf);
        // Opening the dialog hides the set's parent, and closing it shows the parent again.
        Assert.False(set.transform.parent.gameObject.activeSelf);
        // The click copies product, lanes and difficulty into TheGame. Brivotra stays off because
        // the mode was Standard.
        Assert.Equal(new object[] { "song_charts", Lane._4Key, Difficulty.Normal, false }, new object[] { TheGame.LevelId, TheGame.Mode, TheGame.Difficulty, TheGame.IsBrivotraMode });
        PreGameDialog.Instance.SendMessage("Close");
        Assert.True(set.transform.parent.gameObject.activeSelf);

        // No 5K chart, no product: nothing happens.
        foreach (TrophySetMeta ignored in new[] { new TrophySetMeta { productId = "song_charts", lanes = Lane._5Key }, new TrophySetMeta { productId = "" } })
        {
            // Neither row can open anything: song_charts has no 5K files, and the second row has
            // no product.
            set.meta = ignored;
            set.SendMessage("OnClick");
            Host.Frames(2);
            Assert.False(PreGameDialog.Instance.window.activeSelf || Box() != null);
        }
    }

    [Fact]
    public void TrophyWindowShowsTrophiesAndRewardsAndClaimsOnce()
    {
        BootToSyncedAccount();
        Scenes.PlayScreen();
        // The window shows the record for the current lanes and difficulty, so these are set
        // before Show.
        TheGame.Mode = Lane._4Key;
        TheGame.Difficulty = Difficulty.Normal;
        Scores("song_tp", Lane._4Key, Difficulty.Normal, 2, 1, 0);
        PreGameDialog.Show("song_tp", false);
        TrophyWindow window = PreGameDialog.Instance.trophyWindow;
        // A zero all-perfect count gives the _off sprite and an empty count label, while the other
        // counts read "x2" and "x1".
        Assert.Equal(new[] { "trophy_clear", "trophy_allcombo", "trophy_allperfectorbrivotra_off" }, new[] { window.clearWidget, window.allComboWidget, window.allPerfectOrBrivotraWidget }.Select(w => w.sprite.spriteName));
        Assert.Equal(new[] { "x2", "x1", "" }, new[] { window.clearCount.text, window.allComboCount.text, window.allPerfectOrBrivotraCount.text });
        // Nothing is claimable yet, so the reward label shows and the get-rewards button stays
        // hidden.
        Assert.True(window.rewardLabel.enabled && !window.result_getRewards.activeSelf);

        Scores("song_tp", Lane._4Key, Difficulty.Normal, 2, 1, 1);
        // Showing the dialog again reloads the record, and one all-perfect now makes the rewards
        // claimable.
        PreGameDialog.Show("song_tp", false);
        Host.Frames(1);
        // The ticket reward is Brivotra-only and hidden; the TP one shows.
        PriceWidget[] rewards = window.priceWidgetTable.grid.GetComponentsInChildren<PriceWidget>(true);
        Assert.Equal(new[] { "     20", "     1" }, rewards.Select(r => r.valueLabel.text));
        Assert.Equal(new[] { true, false }, rewards.Select(r => r.gameObject.activeSelf));
        Assert.True(!window.rewardLabel.enabled && window.result_getRewards.activeSelf && !window.result_completed.activeSelf);

        int points = AccountPortal.CurrentAccountThapPoint;
        window.SendMessage("GetRewardsCallback");
        Assert.True(Host.RunUntil(() => Box() != null));
        // The first MsgBoxItem confirms the claim.
        Box().GetComponentsInChildren<MsgBoxItem>(true)[0].SendMessage("Call");
        Assert.True(Host.RunUntil(() => window.result_completed.activeSelf && !window.result_getRewards.activeSelf));
        // The claim adds the 20 shown on the visible TP reward row.
        Assert.Equal(points + 20, AccountPortal.CurrentAccountThapPoint);
        // The claim restarted the dialog: its reward rows were built anew.
        Assert.False(rewards[0]);
        Host.Frames(15);
        window.SendMessage("GetRewardsCallback");
        Host.Frames(15);
        // A second claim opens no box, so the reward can be taken only once.
        Assert.Null(Box());
    }
}

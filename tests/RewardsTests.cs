/*
 * Checks score submission, serial codes, store redeems and the VIP time against the server and the
 * VIP manager. Most tests boot into a synced account first. Box finds the open message box, and
 * Click presses one of its buttons by index and then lets fifteen frames pass. Several requests
 * are refused while another of the same kind runs, and the refusal reaches the callback before the
 * call returns. The VIP tests share VIPManagerInstance.Instance, so the redeem test sets its
 * expire time back to 0 in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class RewardsTests : EngineTest
{
    static UIMsgBox Box()
    {
        return UnityEngine.Object.FindObjectOfType<UIMsgBox>();
    }

    static void Click(UIMsgBox box, int button)
    {
        // Buttons are picked by position among the box's MsgBoxItem children, inactive ones
        // included.
        box.GetComponentsInChildren<MsgBoxItem>(true)[button].SendMessage("Call");
        Host.Frames(15);
    }

    [Fact]
    public void ScoreSubmitUpdatesScoresExpCoinsAndPlaylistsOneAtATime()
    {
        BootToSyncedAccount();
        var ids = new List<string>();
        // Three play requests, two for song_free and one for song_tp; the submits below use their
        // ids.
        foreach (string song in new[] { "song_free", "song_free", "song_tp" })
        {
            TheGame.Load(song, false, "free", null);
            Assert.True(Host.RunUntil(() => TheGame.PlayRequestId != null));
            ids.Add(TheGame.PlayRequestId);
        }
        int exp = AccountPortal.CurrentAccountExp, coins = AccountPortal.CurrentAccountThapCoin;
        var replies = new List<ScoreSubmitResponse>();
        // While this submit runs, a second one returns null and its callback gets an error at
        // once. That error lands first in replies.
        ScoreSubmit.Submit(false, AccountPortal.CurrentAccountID, "", "song_free", ids[0], Lane._4Key, Difficulty.Normal, 9000, 120, 120, 100f, false, replies.Add);
        Assert.Null(ScoreSubmit.Submit(false, AccountPortal.CurrentAccountID, "", "song_free", ids[1], Lane._4Key, Difficulty.Normal, 1, 1, 1, 1f, false, replies.Add));
        Assert.True(replies[0].error);
        Assert.True(Host.RunUntil(() => replies.Count == 2));
        Assert.Equal(1, AccountScoresTable.Instance.GetAllPerfectOrBrivotraCount(false, "song_free", Lane._4Key, Difficulty.Normal));
        Assert.Equal(0, AccountScoresTable.Instance.GetClearCount(false, "song_free", Lane._3Key, Difficulty.Normal));
        // The accepted score adds 10 exp and 5 coins, and pl_starter is now on the account.
        Assert.Equal(new[] { exp + 10, coins + 5 }, new[] { AccountPortal.CurrentAccountExp, AccountPortal.CurrentAccountThapCoin });
        Assert.True(AccountPlaylistTable.Instance.HasPlaylist("pl_starter"));

        // A failed play counts nothing; a cleared second song opens the playlist's third slot.
        ScoreSubmit.Submit(false, AccountPortal.CurrentAccountID, "", "song_free", ids[1], Lane._4Key, Difficulty.Normal, 10, 1, 0, 5f, true, replies.Add);
        Assert.True(Host.RunUntil(() => replies.Count == 3));
        // The accuracy goes with a decimal point whatever the device's locale.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string url = ScoreSubmit.Submit(false, AccountPortal.CurrentAccountID, "", "song_tp", ids[2], Lane._4Key, Difficulty.Hard, 10, 1, 0, 99.5f, false, replies.Add).url;
        CultureInfo.CurrentCulture = culture;
        Assert.Contains("&acy=99.5&", url);
        Assert.True(Host.RunUntil(() => replies.Count == 4));
        // The clear count is still 1 after the failed play, which added nothing.
        Assert.Equal(1, AccountScoresTable.Instance.GetClearCount(false, "song_free", Lane._4Key, Difficulty.Normal));
        // The cleared song_tp reply opens slot 3 of pl_starter and names song_tc as its next
        // level.
        Assert.Equal(3, replies[3].playlistMaxSlot["pl_starter"]);
        Assert.Equal("song_tc", replies[3].playlistNextLevel["pl_starter"]);

        // A play request id counts once, and only for the song it was issued for.
        ScoreSubmit.Submit(false, AccountPortal.CurrentAccountID, "", "song_free", ids[0], Lane._4Key, Difficulty.Normal, 10, 1, 0, 5f, false, replies.Add);
        Assert.True(Host.RunUntil(() => replies.Count == 5));
        ScoreSubmit.Submit(false, AccountPortal.CurrentAccountID, "", "song_tp", "trial", Lane._4Key, Difficulty.Normal, 10, 1, 0, 5f, false, replies.Add);
        // Reusing ids[0], and submitting song_tp with the trial id, both come back as errors.
        Assert.True(Host.RunUntil(() => replies.Count == 6) && replies[4].error && replies[5].error);
    }

    [Fact]
    public void GetFreeVipOpensTheShopOnVip()
    {
        Scenes.PlayScreen();
        var button = new GameObject("GetFreeVIP").AddComponent<GetFreeVIP>();
        button.SendMessage("ClickGetFreeVIP");
        Assert.True(EasyShopDialog.Instance.window.activeSelf);
        Assert.Equal(EasyShopType.VIP, EasyShopDialog.Instance.shownType);
    }

    [Fact]
    public void GoodSerialSyncsThenShowsSuccessAndBadOneShowsTheServersMessage()
    {
        BootToSyncedAccount();
        int coins = AccountPortal.CurrentAccountThapCoin;
        SerialSubmitResponse done = null;
        // The success box appears with the 100 coins already credited, and the callback waits
        // until the box is closed.
        SerialSubmit.Submit("COINS100", (r) => done = r);
        Assert.True(Host.RunUntil(() => Box() != null));
        Assert.Equal(coins + 100, AccountPortal.CurrentAccountThapCoin);
        Assert.Equal(Locale.Strings.success, Box().title.text);
        Assert.Null(done);
        Click(Box(), 0);
        Assert.True(done.ok);

        done = null;
        SerialSubmit.Submit("COINS100", (r) => done = r);
        Assert.True(Host.RunUntil(() => Box() != null));
        // A used serial shows the server's message, leaves the coins as they were and hands the
        // callback a response that is not ok.
        Assert.Equal("This serial code has already been used.", Box().message.text);
        Click(Box(), 0);
        Assert.False(done.ok);
        Assert.Equal(coins + 100, AccountPortal.CurrentAccountThapCoin);
    }

    [Fact]
    public void SerialIsRefusedWhileASyncRuns()
    {
        BootToSyncedAccount();
        // While a sync is running the serial is refused at once: Submit returns null and the
        // callback gets an error.
        AccountSync.Sync((s) => { }, false);
        SerialSubmitResponse refused = null;
        Assert.Null(SerialSubmit.Submit("GEMS50", (r) => refused = r));
        Assert.True(refused.error);
    }

    [Fact]
    public void RedeemCreditsOnlyWhatTheStoreConfirmsOneAtATime()
    {
        BootToSyncedAccount();
        int points = AccountPortal.CurrentAccountThapPoint;
        var replies = new List<RedeemResponse>();
        try
        {
            // The second purchase, sent while the first runs, is refused at once. The first also
            // comes back as an error while the server does not accept receipts, and no points are
            // credited.
            RedeemService.Purchase("t1", "tp_100", "receipt", false, replies.Add);
            RedeemService.Purchase("t2", "tp_100", "receipt", false, replies.Add);
            Assert.True(replies[0].error);
            Assert.True(Host.RunUntil(() => replies.Count == 2));
            Assert.True(replies[1].error);
            Assert.Equal(points, AccountPortal.CurrentAccountThapPoint);

            // With receipts accepted, tp_100 adds 100 points.
            GameServer.RewardScripts.AcceptReceipts = true;
            RedeemService.Purchase("t3", "tp_100", "receipt", false, replies.Add);
            Assert.True(Host.RunUntil(() => replies.Count == 3));
            Assert.Equal(points + 100, AccountPortal.CurrentAccountThapPoint);

            RedeemService.Purchase("t4", "vip_30d", "receipt", false, replies.Add);
            Assert.True(Host.RunUntil(() => replies.Count == 4));
            Assert.True(VIPManagerInstance.Instance.IsActive());
            // vip_30d leaves between 2592000 seconds, 30 times 86400, and a minute less.
            Assert.InRange(VIPManagerInstance.Instance.TimeRemain(), 30 * 86400 - 60, 30 * 86400);

            // Neither a point nor a VIP product: the request goes to the server root and fails.
            RedeemService.Purchase("t5", "unknown", "receipt", false, replies.Add);
            Assert.True(Host.RunUntil(() => replies.Count == 5));
            Assert.True(replies[4].error);
        }
        finally
        {
            GameServer.RewardScripts.AcceptReceipts = false;
            // Turns VIP off for the tests that follow, since they share the manager instance.
            VIPManagerInstance.Instance.UpdateExpireTime(0);
        }
    }

    [Fact]
    public void VipExtendChargesSurvivesARestartAndForceExpireEnds()
    {
        BootToSyncedAccount();
        int points = AccountPortal.CurrentAccountThapPoint;
        // vip_7d sets extensionTime to 604800 seconds, 7 times 86400, and charges the 300 points
        // checked at the end.
        VIPManagerInstance.Instance.Extend(AccountPortal.CurrentAccountID, "vip_7d");
        Assert.True(Host.RunUntil(() => VIPManagerInstance.Instance.IsActive()));
        Assert.Equal(7 * 86400, VIPManagerInstance.Instance.extensionTime);

        // Started again on the same saved data: the sync brings the VIP time back to the badges.
        VIPManagerInstance.Instance.UpdateExpireTime(0);
        PlayerLoop.Reset();
        // The badge is made before the second boot, so it has to pick up the VIP state that the
        // sync restores.
        var badge = new GameObject("Badge").AddComponent<VipSprite>();
        badge.sprite = badge.gameObject.AddComponent<UISprite>();
        BootToSyncedAccount();
        Assert.True(badge.sprite.enabled);
        Assert.InRange(VIPManagerInstance.Instance.TimeRemain(), 7 * 86400 - 60, 7 * 86400);
        ResponseBase expired = null;
        // ForceExpire ends VIP at once. A later sync keeps it ended, with the points still 300
        // lower.
        VIPManagerInstance.Instance.ForceExpire(AccountPortal.CurrentAccountID, (r) => expired = r);
        Assert.True(Host.RunUntil(() => expired != null));
        Assert.False(VIPManagerInstance.Instance.IsActive());
        AccountSync.Sync((s) => { }, false);
        Assert.True(Host.RunUntil(() => !AccountSync.IsTransactioning));
        Assert.True(AccountPortal.CurrentAccountThapPoint == points - 300 && !VIPManagerInstance.Instance.IsActive());
    }

    [Fact]
    public void CountdownTurnsVipOffAndANewerTimeReplacesTheOlder()
    {
        VIPManager manager = VIPManagerInstance.Instance;
        // Init gives the manager a host object so that the countdown advances with the frames
        // below.
        manager.Init(new GameObject("GlobalManager"));
        var badge = new GameObject("Badge").AddComponent<VipSprite>();
        badge.sprite = badge.gameObject.AddComponent<UISprite>();
        var events = new List<bool>();
        EventHandler<VIPEventArgs> record = (s, e) => events.Add(e.active);
        manager.OnVIPEvent += record;

        // The 2 seconds are replaced by 5 after 30 frames. VIP is still on 90 frames in and off
        // after 190, so events reads true, true, false.
        manager.UpdateExpireTime(2);
        Host.Frames(30);
        manager.UpdateExpireTime(5);
        Host.Frames(60);
        Assert.True(manager.IsActive() && badge.sprite.enabled);
        Host.Frames(100);
        manager.OnVIPEvent -= record;
        Assert.False(manager.IsActive() || badge.sprite.enabled);
        Assert.Equal(new[] { true, true, false }, events);
    }

    [Fact]
    public void VipTimeTexts()
    {
        var manager = new VIPManager();
        // 90061 seconds is 86400 + 3600 + 60 + 1, one each of day, hour, minute and second.
        manager.UpdateExpireTime(90061);
        Assert.Equal("1d 1h 1m 1s", manager.TimeRemainText());
        manager.UpdateExpireTime(59);
        // At 59 seconds, under a minute, the text is empty.
        Assert.Equal("", manager.TimeRemainText());
        // 2.5 shows as 3 hours, 0.001 as 1 minute, 36 as 2 days, and 0 as "0".
        Assert.Equal("3 " + Locale.Strings.vip_hours, VIPHelper.ToVIPTimeString(2.5f));
        Assert.Equal("1 " + Locale.Strings.minute, VIPHelper.ToVIPTimeString(0.001f));
        Assert.Equal("2 " + Locale.Strings.vip_days, VIPHelper.ToVIPTimeString(36f));
        Assert.Equal("0", VIPHelper.ToVIPTimeString(0f));
    }
}

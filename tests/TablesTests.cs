/*
 * Checks the table classes against the test server. The constructor starts the server and points
 * endpoint 0 at the host, and the boot test clears that endpoint to make Scenes.Boot resolve it
 * again. Sync runs a full account sync and waits until neither the sync nor any table transaction
 * is running. Records builds a one-record payload for the current account in the shape the tables
 * take. The tests cover boot, hashed player settings, achievements, ad table scans, product
 * visibility and expiry, free-play quota and discounts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class TablesTests : EngineTest
{
    public TablesTests()
    {
        TestServer.Start();
        ServerSettings.ResolvedServerEndPoint[0] = "http://" + Host.ServerHost;
    }

    /// <summary>Syncs this test's device account with every table.</summary>
    static void Sync()
    {
        AccountSyncResponse response = null;
        AccountSync.Sync((r) => response = r, true);
        Assert.True(Host.RunUntil(() => response != null));
        Assert.True(response.ok);
        // Later reads then see settled tables rather than half-finished transactions.
        Assert.False(AccountSync.IsTransactioning || TableBase.IsAnyTableTransactioning);
    }

    static Dictionary<string, object> Records(string key, string productId, string name, long value)
    {
        // Records("plays", "song_tp", "FreePlay", 1) gives { plays: [ { AccountId, ProductId:
        // song_tp, FreePlay: 1 } ] }.
        var record = new Dictionary<string, object> { { "AccountId", AccountPortal.CurrentAccountID }, { "ProductId", productId }, { name, value } };
        return new Dictionary<string, object> { { key, new List<object> { record } } };
    }

    [Fact]
    public void BootSyncsTheDevicesAccountAndFillsTheTables()
    {
        // With both the endpoint and the account cleared, boot has to resolve the server and find
        // or create the device's account itself.
        ServerSettings.ResolvedServerEndPoint[0] = AccountPortal.CurrentAccountID = null;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => AccountPortal.CurrentAccountID != null && !AccountSync.IsTransactioning));
        JObject account = GameServer.TableScripts.Accounts[AccountPortal.CurrentAccountID];
        // The server account is keyed by the current id and stores this device's
        // SystemInfo.deviceUniqueIdentifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)account["deviceId"]);
        // After boot the portal holds 500 ThapPoint, 100 ThapCoin, 3 TmTicket and level 1.
        Assert.Equal(new[] { 500, 100, 3, 1 }, new[] { AccountPortal.CurrentAccountThapPoint, AccountPortal.CurrentAccountThapCoin, AccountPortal.CurrentAccountTmTicket, AccountPortal.CurrentAccountLevel });
        Assert.Equal("Point Run", ProductsTable.Instance.GetDisplayName("song_tp"));
        Assert.True(IAPTable.Instance.IsVIP("vip_30d") && IAPTable.Instance.IsThapPoint("tp_100") && !IAPTable.Instance.IsVIP("tp_100"));
        Assert.Equal("{\"ThapCoin\":50}", AchievementsTable.Instance.GetRewardsJSON("tutorial_pregame"));
        // A clean boot shows no message box.
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIMsgBox>());

        // The same device keeps its account.
        string id = AccountPortal.CurrentAccountID;
        Sync();
        Assert.Equal(id, AccountPortal.CurrentAccountID);
    }

    [Fact]
    public void PlayerSettingsKeepOnlyTheHashAcrossARestart()
    {
        PlayerSettingsTable settings = PlayerSettingsTable.Instance;
        settings.Record("volume", "0.8");
        // Verify compares against the recorded value, so 0.7 fails where 0.8 passes.
        Assert.True(settings.Verify("volume", "0.8"));
        Assert.False(settings.Verify("volume", "0.7"));
        Assert.True(settings.HasKey("volume"));

        var restarted = new PlayerSettingsTable();
        // A fresh table set up on the same cache file name has only what it reads back from disk.
        restarted.Setup(null, EncodeHelper.Md5Hash("psettings.cache"), "PlayerSettings", "SettingId", null);
        Assert.True(restarted.Verify("volume", "0.8"));
        string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, EncodeHelper.Md5Hash("psettings.cache")));
        Assert.Contains(EncodeHelper.SimpleHash("21322725volume17020.84045654"), file);
        // The file holds a hash of the setting rather than the value, yet the restarted table
        // still verifies 0.8.
        Assert.DoesNotContain("0.8", file);

        settings.Record("volume", "");
        // Recording an empty value removes the key, and the old value no longer verifies.
        Assert.False(settings.HasKey("volume"));
        Assert.False(settings.Verify("volume", "0.8"));
    }

    [Fact]
    public void AccountAchievementIsCompletedOnlyForYes()
    {
        Sync();
        Assert.True(AccountAchievementsTable.Instance.IsCompleted("tutorial_songselect"));
        Assert.False(AccountAchievementsTable.Instance.IsCompleted("tutorial_pregame"));
        // An achievement the account has no record of is not completed, and its lookup gives null.
        Assert.False(AccountAchievementsTable.Instance.IsCompleted("absent"));
        Assert.Null(AccountAchievementsTable.Instance.GetAccountAchievement("absent"));
    }

    [Fact]
    public void AdTablesScanFromTheServerAndKeepNothingOnDisk()
    {
        // The folder is created first so GetFiles does not throw on a first run.
        Directory.CreateDirectory(Application.persistentDataPath);
        string[] before = Directory.GetFiles(Application.persistentDataPath);
        bool? ads = null, allocations = null;
        AdsTable.Instance.Scan((ok) => ads = ok);
        AdAllocationsTable.Instance.Scan((ok) => allocations = ok);
        // Both scans are still in flight right after being started.
        Assert.True(TableBase.IsAnyTableTransactioning);
        Assert.True(Host.RunUntil(() => ads != null && allocations != null));
        Assert.True(ads.Value && allocations.Value);
        // The file list is unchanged, so neither ad table wrote a cache file.
        Assert.Equal(before, Directory.GetFiles(Application.persistentDataPath));
    }

    [Fact]
    public void VisibilityReleaseAndExpiryFollowTheDates()
    {
        Sync();
        ProductsTable products = ProductsTable.Instance;
        // song_tp and song_brivotra answer the first flag of IsVisible in opposite ways.
        Assert.True(products.IsVisible(false, "song_tp", false, false) && products.IsReleased(false, "song_tp"));
        Assert.False(products.IsVisible(true, "song_tp", false, false));
        Assert.False(products.IsVisible(false, "song_brivotra", false, false));
        Assert.True(products.IsVisible(true, "song_brivotra", false, false));
        // song_upcoming is visible but not yet released.
        Assert.True(products.IsVisible(false, "song_upcoming", false, false));
        Assert.False(products.IsReleased(false, "song_upcoming"));

        Assert.False(products.IsExpired(false, "song_tp", false));
        Assert.True(products.IsExpired(false, "song_expired", false));
        Assert.False(products.IsVisible(false, "song_expired", false, false));
        // An expired song is hidden unless the last flag of IsVisible is set.
        Assert.True(products.IsVisible(false, "song_expired", false, true));
        // An owner keeps an expired song unless the inventory is ignored.
        InventoryTable.Instance.AddInventory(Records("inventory", "song_expired", "Since", 1), 1);
        Assert.True(InventoryTable.Instance.HasProduct("song_expired"));
        Assert.False(products.IsExpired(false, "song_expired", false));
        Assert.True(products.IsExpired(false, "song_expired", true));
    }

    [Fact]
    public void FreeLimitCountsTodaysFreePlaysAndDiscountsApplyThePercent()
    {
        Sync();
        ProductsTable products = ProductsTable.Instance;
        AccountPlaysTable plays = AccountPlaysTable.Instance;
        // Play records are dated in BrivotraTime using the table's date format.
        string today = DateTimeLib.BrivotraTime.ToString(DateTimeLib.DateFormat);
        string yesterday = DateTimeLib.BrivotraTime.AddDays(-1).ToString(DateTimeLib.DateFormat);
        // With no plays recorded, song_tp has 2 free plays left.
        Assert.Equal(2, products.GetFreeQuotaLeft("song_tp"));

        // One free play today leaves 1 of the 2.
        plays.SetRecordLocal(Records("plays", "song_tp", "FreePlay", 1), 1, today);
        Assert.Equal(1, products.GetFreeQuotaLeft("song_tp"));
        Assert.False(plays.ReachedFreeLimit("song_tp"));
        plays.SetRecordLocal(Records("plays", "song_tp", "FreePlay", 2), 2, yesterday);
        // A newer record dated yesterday replaces today's, and only plays dated today count, so
        // the count drops to 0.
        Assert.Equal(0, plays.GetPlayCount("song_tp", "FreePlay"));
        plays.SetRecordLocal(Records("plays", "song_tp", "FreePlay", 2), 3, today);
        // Record 3, dated today with 2 free plays, uses up the quota.
        Assert.True(plays.ReachedFreeLimit("song_tp"));
        Assert.Equal(0, products.GetFreeQuotaLeft("song_tp"));
        // An older record arriving late is dropped.
        plays.SetRecordLocal(Records("plays", "song_tp", "FreePlay", 0), 1, today);
        Assert.True(plays.ReachedFreeLimit("song_tp"));
        Assert.True(products.IsFreeForeverOrHasFreeQuotaLeft("song_free"));

        Assert.True(products.IsDiscounting("song_sale"));
        // song_sale's purchase price of 400 becomes 300 while discounted, and its arcade price is
        // 75.
        Assert.Equal(75, products.GetDiscountedArcadeThapPoint("song_sale"));
        Assert.Equal(300, products.GetDiscountedPurchaseThapPoint("song_sale"));
        Assert.Equal(400, products.GetBasePurchaseThapPoint("song_sale"));
        Assert.False(products.IsDiscounting("song_tp"));
        // Without a discount, the arcade price of song_tp is returned as is.
        Assert.Equal(50, products.GetDiscountedArcadeThapPoint("song_tp"));
    }
}

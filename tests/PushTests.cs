/*
 * Checks push notification registration, subscription through the server, re-syncing the
 * subscription to the signed-in account, and the mobile data alert. Each test starts with the
 * open-from-notification flag cleared and the session's data alert forgotten. It also hooks the
 * Unity log so that every analytics event, the text after the [Analytics] prefix, is collected
 * into events in order. Tests that need the server first boot into a signed-in account. Dispose
 * unhooks the log and starts the server again, because one test stops it.
 */
using System.Collections.Generic;
using Meldania.PushNotification;
using UnityEngine;
using Xunit;

public class PushTests : EngineTest
{
    const float Network = 600f;

    readonly List<string> events = new List<string>();
    readonly Application.LogCallback log;

    public PushTests()
    {
        OneSignalService.isOpenFromNoti = false;
        Alerts.ClearMemorizedSessionAlert(AlertType._3GDataUse);
        // Substring(12) drops the 12 characters of "[Analytics] ", space included.
        log = (text, stack, type) => { if (text.StartsWith("[Analytics] ")) events.Add(text.Substring(12)); };
        Application.logMessageReceived += log;
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= log;
        TestServer.Start();
        base.Dispose();
    }

    static void Boot()
    {
        TestServer.Start();
        // Clearing the account id lets the wait below tell when the boot has signed in.
        AccountPortal.CurrentAccountID = null;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => AccountPortal.CurrentAccountID != null && !AccountSync.IsTransactioning, Network));
    }

    static oneSigSyncResponse Status()
    {
        oneSigSyncResponse status = null;
        // Fetches the subscription record from the server through NotiTableTransaction.CheckStatus
        // and waits for it.
        NotiTableTransaction.CheckStatus(r => status = r);
        Assert.True(Host.RunUntil(() => status != null, Network));
        return status;
    }

    static void Answer(string label)
    {
        // One frame before the search and fifteen after the click give the box time to appear and
        // to act on the answer.
        Host.Frames(1);
        foreach (MsgBoxItem item in Object.FindObjectOfType<UIMsgBox>().GetComponentsInChildren<MsgBoxItem>(true))
        {
            // Every button with the label is clicked, and none if the label is absent; a wrong
            // label therefore shows up only in later assertions.
            if (item.label.text == label) item.SendMessage("Call");
        }
        Host.Frames(15);
    }

    [Fact]
    public void PushIdIsStoredAndHandedOnAndAnOpeningNotificationIsFlagged()
    {
        string id = null, token = null, again = null;
        // Registration hands back the id and token without any wait and stores the id in
        // PushNotiSettings. GetOneSigId later returns the same id.
        OneSignalService.RegisterToOneSignalService((i, t) => { id = i; token = t; });
        Assert.False(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(token));
        Assert.Equal(id, PushNotiSettings.OneSignalId);
        OneSignalService.GetOneSigId((i, t) => again = i);
        Assert.Equal(id, again);

        // Only a notification whose data carries the isOpenFromNoti key sets the flag. The key's
        // value, false here, does not decide it.
        OneSignal.DeliverNotification("news", new Dictionary<string, object> { { "song", "1" } }, false);
        Assert.False(OneSignalService.isOpenFromNoti);
        OneSignal.DeliverNotification("news", new Dictionary<string, object> { { "isOpenFromNoti", false } }, false);
        Assert.True(OneSignalService.isOpenFromNoti);
    }

    [Fact]
    public void SuggestionSubscribesOnMobileOnlyAndTracksEachAnswer()
    {
        Boot();
        // On Android the suggestion marks itself shown and subscribes on ok. The server record
        // then says Yes for the current account.
        Application.platform = RuntimePlatform.Android;
        PopupNotification.ShowSubscribeSuggestionMsgBox();
        Assert.True(PushNotiSettings.IsSuggestionShown);
        Answer(Locale.Strings.ok);
        Assert.True(Host.RunUntil(() => events.Contains("SubscribeSuccess"), Network));
        Assert.True(PushNotiSettings.IsUserSubscribed);
        oneSigSyncResponse status = Status();
        Assert.Equal("Yes", status.subscribe);
        Assert.Equal(AccountPortal.CurrentAccountID, status.accountId);

        PopupNotification.ShowSubscribeSuggestionMsgBox();
        Answer(Locale.Strings.cancel);
        // On a desktop platform the box still shows and is logged, but ok brings no confirm or
        // subscribe event.
        Application.platform = RuntimePlatform.LinuxPlayer;
        PopupNotification.ShowSubscribeSuggestionMsgBox();
        Answer(Locale.Strings.ok);
        // In order: show, confirm and success for the first box, show and cancel for the second,
        // and only show for the third.
        Assert.Equal(new[] { "PopupSubscribeShow", "PopupSubscribeConfirm", "SubscribeSuccess", "PopupSubscribeShow", "PopupSubscribeCancel", "PopupSubscribeShow" }, events);
    }

    [Fact]
    public void SubscribeFailsWhenTheServerDoesNotAnswer()
    {
        Boot();
        // Starting from subscribed makes it visible that the failure undoes the flag.
        PushNotiSettings.IsUserSubscribed = true;
        TestServer.Stop();
        bool failed = false;
        PushNotificationService.Subscribe(true, "Subscribing", () => Assert.Fail("success"), () => failed = true);
        // The activity view is up while the request runs and is hidden once the request fails.
        Assert.True(ActivityView.isShowing);
        Assert.True(Host.RunUntil(() => failed, Network));
        Assert.False(PushNotiSettings.IsUserSubscribed);
        Assert.False(ActivityView.isShowing);
    }

    [Fact]
    public void ReSyncSubscribesAgainOnlyForARecordOfAnotherAccount()
    {
        Boot();
        // Right after the boot the re-sync starts no transaction.
        OneSignalService.ReSyncAccount();
        Assert.False(NotiTableTransaction.IsTransactioning);

        bool done = false;
        PushNotificationService.Subscribe(false, null, () => done = true, null);
        Assert.True(Host.RunUntil(() => done, Network));
        // The local flag is cleared while the server record still names this account, and the
        // re-sync leaves it unsubscribed.
        PushNotiSettings.IsUserSubscribed = false;
        OneSignalService.ReSyncAccount();
        Assert.True(Host.RunUntil(() => !NotiTableTransaction.IsTransactioning, Network));
        Assert.False(PushNotiSettings.IsUserSubscribed);

        string first = AccountPortal.CurrentAccountID;
        // Another account on this device, as after a Facebook sign-in.
        AccountPortal.CurrentAccountID = first + "-other";
        OneSignalService.ReSyncAccount();
        // With another account id the record no longer matches, so the re-sync subscribes again,
        // and the server record now names the new id.
        Assert.True(Host.RunUntil(() => PushNotiSettings.IsUserSubscribed, Network));
        Assert.Equal(AccountPortal.CurrentAccountID, Status().accountId);
    }

    [Fact]
    public void DataChargeAlertRunsOnceASessionOnAMeteredConnection()
    {
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        int runs = 0;
        // TryAlert runs the action and returns true only the first time in a session; the second
        // call returns false without running it.
        Assert.True(Alerts.TryAlert(AlertType._3GDataUse, () => runs++));
        Assert.False(Alerts.TryAlert(AlertType._3GDataUse, () => runs++));
        Assert.Equal(1, runs);
    }

    [Fact]
    public void AlertNeedsTheSettingOnAndAMeteredConnection()
    {
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        // IsShouldAlert needs both the alert setting on and carrier data. Turning the setting off,
        // being on a local network or being unreachable each make it false.
        Assert.True(Alerts.IsShouldAlert(AlertType._3GDataUse));
        Alerts.SetSettingAlert(AlertType._3GDataUse, false);
        Assert.False(Alerts.IsShouldAlert(AlertType._3GDataUse));
        Alerts.SetSettingAlert(AlertType._3GDataUse, true);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.False(Alerts.IsShouldAlert(AlertType._3GDataUse));
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.False(Alerts.IsShouldAlert(AlertType._3GDataUse));
    }

    [Fact]
    public void ResetClientDataForgetsTheIdAndLetsTheSuggestionShowAgain()
    {
        // Fetching the id first means there is one for ResetClientData to clear.
        OneSignalService.GetOneSigId((i, t) => { });
        PushNotiSettings.IsUserSubscribed = true;
        PushNotiSettings.IsSuggestionShown = true;
        PushNotiSettings.ResetClientData();
        Assert.Null(PushNotiSettings.OneSignalId);
        Assert.False(PushNotiSettings.IsUserSubscribed || PushNotiSettings.IsSuggestionShown);
    }
}

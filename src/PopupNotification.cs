/*
 * Shows the push subscription prompt, records in prefs that it was shown, and logs analytics for
 * display, confirm, cancel and the subscription result.
 */
using Meldania.PushNotification;
public static class PopupNotification {
    public static void ShowSubscribeSuggestionMsgBox() {
        PushNotiSettings.IsSuggestionShown = true;
        MeldaniaAnalyticsTagManager.TrackEventPopupSubscribeShow();

        MsgBox.OKCancel(Locale.Strings.noti_subscribe, Locale.Strings.noti_subscribe_desc, () => {
            // Off a real mobile device, confirming logs no confirm event and does not subscribe.
            if (!ApplicationHelper.IsOnRealMobile)
                return;

            MeldaniaAnalyticsTagManager.TrackEventPopupSubscribeConfirm();
            PushNotificationService.Subscribe(true, null, () => {
                MeldaniaAnalyticsTagManager.TrackEventSubscribeSuccess();
            }, () => {
                MeldaniaAnalyticsTagManager.TrackEventSubscribeFail();
            });
        }, () => {
            MeldaniaAnalyticsTagManager.TrackEventPopupSubscribeCancel();
        });
    }
}

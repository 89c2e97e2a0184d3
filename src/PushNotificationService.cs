using System;
using Meldania.PushNotification;

/// <summary>
/// Subscribes this install's push id with the game server.
/// </summary>
public static class PushNotificationService
{
    /// <summary>
    /// Gets the push id, sends it with NotiTableTransaction.Subscribe and keeps the outcome in
    /// PushNotiSettings.IsUserSubscribed; success or fail (either may be null) follows. With
    /// showActivity the activity view shows activityLabel while this runs.
    /// </summary>
    public static void Subscribe(bool showActivity, string activityLabel, Action success, Action fail)
    {
        if (showActivity)
        {
            ActivityView.Show(activityLabel);
        }

        OneSignalService.RegisterToOneSignalService((string oneSigId, string pushToken) =>
        {
            NotiTableTransaction.Subscribe((oneSigSyncResponse response) =>
            {
                bool subscribed = response.ok && response.subscribe == "Yes";
                PushNotiSettings.IsUserSubscribed = subscribed;

                if (showActivity)
                {
                    ActivityView.Hide();
                }

                Action done = subscribed ? success : fail;
                if (done != null)
                {
                    done();
                }
            });
        });
    }
}

// Stand-in of the OneSignal push SDK (not the real plug-in): no push service is reached. It hands out a
// push id and token made once for this install (kept in persistentDataPath, as the SDK keeps its own),
// and the host can deliver a notification to the handler given to Init.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    public delegate void IdsAvailable(string playerID, string pushToken);

    static NotificationReceived notificationDelegate;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate, bool autoRegister)
    {
        notificationDelegate = inNotificationDelegate;
    }

    public static void SetSubscription(bool enable)
    {
    }

    public static void EnableNotificationsWhenActive(bool enable)
    {
    }

    /// <summary>Answers the install's push id and token at once.</summary>
    public static void GetIdsAvailable(IdsAvailable inIdsAvailableDelegate)
    {
        string file = Path.Combine(Application.persistentDataPath, "onesignal-ids");
        if (!File.Exists(file))
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(file, new[] { Guid.NewGuid().ToString(), Guid.NewGuid().ToString("N") });
        }
        string[] ids = File.ReadAllLines(file);
        inIdsAvailableDelegate(ids[0], ids[1]);
    }

    /// <summary>(host) Delivers a notification to the handler given to Init, as an opened push would.</summary>
    public static void DeliverNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        if (notificationDelegate != null)
        {
            notificationDelegate(message, additionalData, isActive);
        }
    }
}

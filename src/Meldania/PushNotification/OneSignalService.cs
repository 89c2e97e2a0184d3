/*
 * Sets up the OneSignal SDK once, using the ids from OneSignalConfig and recording success in
 * isInit, and fetches the device's OneSignal id. Each fetched id is saved in
 * PushNotiSettings.OneSignalId before callers receive it. GetOneSigId starts the SDK on demand and
 * then calls itself again to request the ids. The handler given to Init sets the subscription from
 * whether an id is stored, and raises isOpenFromNoti when the payload carries that key.
 * ReSyncAccount asks the server for the stored id's status and subscribes again through
 * PushNotificationService when account or region values differ.
 */
using System;
using System.Collections.Generic;

namespace Meldania.PushNotification
{
    public static class OneSignalService
    {
        /// <summary>
        /// Set to true only by the Init handler, when the notification data holds an
        /// "isOpenFromNoti" key; nothing here sets it back to false.
        /// </summary>
        public static bool isOpenFromNoti = false;

        public delegate void GetOneSigIDCallback(string oneSigIdReturn);
        public static GetOneSigIDCallback oneSignalIdDelegate;

        /// <summary>
        /// Set to true by a successful InitOneSigService, or by the obsolete variant once ids
        /// arrive; it gates every later Init call.
        /// </summary>
        public static bool isInit = false;

        /// <summary>
        /// Returns true when already set up or when Init did not throw. It returns false only when
        /// Init threw, and then isInit stays false so a later call tries again.
        /// </summary>
        public static bool InitOneSigService()
        {
            string oneSigAppId = Meldania.Engine.Config.Find<OneSignalConfig>().oneSigAppId;
            string googleProjNumber = Meldania.Engine.Config.Find<OneSignalConfig>().googleProjNumber;

            if (!isInit)
            {
                try
                {
                    OneSignal.Init(oneSigAppId, googleProjNumber, (string message, Dictionary<string, object> additionalData, bool isActive) =>
                    {
                        // With no id stored yet (null or empty), the handler turns the
                        // subscription off; with an id stored, it turns it on.
                        if (!string.IsNullOrEmpty(PushNotiSettings.OneSignalId))
                        {
                            OneSignal.SetSubscription(true);
                        }
                        else
                        {
                            OneSignal.SetSubscription(false);
                        }

                        OneSignal.EnableNotificationsWhenActive(true);

                        if (additionalData != null)
                        {
                            if (additionalData.ContainsKey("isOpenFromNoti"))
                            {
                                isOpenFromNoti = true;
                            }
                        }
                    }, false);
                    // Marked only after Init returns without throwing, so a failed attempt can be
                    // repeated.
                    isInit = true;
                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike InitOneSigService, this sets isInit only inside the GetIdsAvailable callback,
        /// which runs from the notification handler; until that happens, another call runs Init
        /// again.
        /// </summary>
        [Obsolete]
        public static bool InitOneSigServiceCallback(Action<string> callback)
        {
            string oneSigAppId = Meldania.Engine.Config.Find<OneSignalConfig>().oneSigAppId;
            string googleProjNumber = Meldania.Engine.Config.Find<OneSignalConfig>().googleProjNumber;

            if (!isInit)
            {
                OneSignal.Init(oneSigAppId, googleProjNumber, (string message, Dictionary<string, object> additionalData, bool isActive) =>
                {
                    OneSignal.SetSubscription(true);
                    

                    OneSignal.EnableNotificationsWhenActive(true);
                    

                    OneSignal.GetIdsAvailable((string userID, string pushToken) =>
                    {
                        PushNotiSettings.OneSignalId = userID;
                        callback(userID);
                        isInit = true;
                    });

                }, true);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Turns the subscription on and then does the same work as GetOneSigId, which turns it on
        /// a second time.
        /// </summary>
        public static void RegisterToOneSignalService(System.Action<string, string> callback)
        {
            OneSignal.SetSubscription(true);
            GetOneSigId(callback);
        }

        public static void GetOneSigId(System.Action<string, string> callback)
        {
            OneSignal.SetSubscription(true);

            string oneSigAppId = Meldania.Engine.Config.Find<OneSignalConfig>().oneSigAppId;
            string googleProjNumber = Meldania.Engine.Config.Find<OneSignalConfig>().googleProjNumber;

            // Recursion ends because InitOneSigService sets isInit; if Init throws, the callback is not called.
            if (!isInit)
            {
                if (InitOneSigService())
                    GetOneSigId(callback);
            }
            else
            {
                // The id is written to PushNotiSettings before the callback runs, so the callback
                // and later code can read it from there.
                OneSignal.GetIdsAvailable((string oneSigId, string pushToken) =>
                {
                    PushNotiSettings.OneSignalId = oneSigId;

                    callback(oneSigId, pushToken);                   
                });
            }
        }

        /// <summary>
        /// Does nothing when no OneSignal id is stored, so a device that was never registered never
        /// contacts the server.
        /// </summary>
        public static void ReSyncAccount()
        {
            if (!string.IsNullOrEmpty(PushNotiSettings.OneSignalId))
            {
                NotiTableTransaction.CheckStatus((oneSigSyncResponse onesigResponse) =>
                {
                    if (onesigResponse.ok && onesigResponse.subscribe == "Yes")
                    {
                        // Only a server response that succeeded and says subscribed is checked. A
                        // mismatch in account id, selected app region or detected user region
                        // triggers Subscribe with no callbacks.
                        if (onesigResponse.accountId != AccountPortal.CurrentAccountID || onesigResponse.appRegionId != AppRegionMeta.SelectedAppRegionId || onesigResponse.userRegionId != AppRegionMeta.DetectedUserRegionId)
                        {
                            PushNotificationService.Subscribe(false, null, null, null); //Response from Subscribe compares everything
                        }
                    }
                });

            }
        }
    }
}

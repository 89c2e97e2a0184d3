/*
 * Gates alerts that should fire once per session. TryAlert runs the caller's action only when
 * IsShouldAlert approves, then records the type in a static in-memory list, so later calls in the
 * same session are refused until ClearMemorizedSessionAlert removes it. Whether a type is enabled
 * is persisted through PlayerPrefSettings under "AlertSetting_" plus the type name, falling back
 * to the per-type default from GetDefaultAlertOn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class Alerts
{
    static List<AlertType> sessionAlerts = new List<AlertType>();

    public static bool IsShouldAlert(AlertType alertType)
    {
        switch (alertType)
        {
            case AlertType._3GDataUse:                                         
                // Only _3GDataUse is handled: it fires when it has not yet been shown this
                // session, is enabled, and the device is online but not on Wi-Fi. Every other type
                // returns false.
                return !IsAlreadyAlertedThisSession(alertType) && IsSettingAlertOn(alertType) && !ApplicationHelper.IsOnWifi && !ApplicationHelper.IsOffline;
        }

        return false;
    }

    public static bool GetDefaultAlertOn(AlertType alertType)
    {              
        switch (alertType)
        {
            case AlertType._3GDataUse:
                return true;
        }

        return false;
    }

    public static bool TryAlert(AlertType alertType, Action alertAction)
    {
        if(IsShouldAlert(alertType))
        {
            alertAction();
            if(!sessionAlerts.Contains(alertType))
            {
                sessionAlerts.Add(alertType);
            }

            return true;
        }

        return false;
    }    

    public static bool IsAlreadyAlertedThisSession(AlertType alertType)
    {
        return sessionAlerts.Contains(alertType);
    }

    public static void ClearMemorizedSessionAlert(AlertType alertType)
    {
        sessionAlerts.Remove(alertType);        
    }

    public static bool IsSettingAlertOn(AlertType alertType)
    {
        return PlayerPrefSettings.WrapGetBool("AlertSetting_" + alertType, GetDefaultAlertOn(alertType));
    }

    public static void SetSettingAlert(AlertType alertType, bool on)
    {
        PlayerPrefSettings.WrapSetBool("AlertSetting_" + alertType, on);        
    }

}

/*
 * Answers device questions through Unity's Screen, SystemInfo and Application: a phone-or-tablet
 * guess from the screen size, the device id sent with account requests, network reachability, and
 * whether the game runs on Android or iOS.
 */
using UnityEngine;

public static class ApplicationHelper
{
    /// <summary>
    /// Tablet from a 7-inch screen diagonal up; UnknownDevice when the screen reports no dpi.
    /// </summary>
    public static DeviceType DeviceType
    {
        get
        {
            if (Screen.dpi <= 0)
            {
                return DeviceType.UnknownDevice;
            }
            // The diagonal in pixels divided by the dpi gives inches: 1920 × 1200 at 320 dpi is
            // √5126400 ≈ 2264 pixels, and 2264 / 320 ≈ 7.08, so Tablet.
            float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
            return inches >= 7f ? DeviceType.Tablet : DeviceType.Phone;
        }
    }

    public static string DeviceUniqueID
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public static bool IsOnWifi
    {
        get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public static bool IsOffline
    {
        get { return Application.internetReachability == NetworkReachability.NotReachable; }
    }

    public static bool IsOnRealMobile
    {
        get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
    }
}

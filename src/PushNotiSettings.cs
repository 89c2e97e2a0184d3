/*
 * Keeps the push suggestion constants and three values stored through PlayerPrefSettings: whether
 * the user subscribed, whether the suggestion was shown, and the OneSignal id. Every property
 * access reads or writes the store directly, with no cached copy. ResetClientData deletes all
 * three keys.
 */
using UnityEngine;

public static class PushNotiSettings {
    #region Configuration
    public const float PUSH_SUGGESTION_DELAY_TIME = 1.0f; //Delay time before show suggest push notification
    public const int MIN_LEVEL_TO_SUGGEST_PUSH = 3; //Minimum level of user before something like should not suggested from first 3 rounds
    #endregion

    #region Player Prefs
    
    private const string SubscribedKey = "PushNoti_Subscribed";
    public static bool IsUserSubscribed {
        get {
            return PlayerPrefSettings.WrapGetBool(SubscribedKey, false);
        }
        set {
            PlayerPrefSettings.WrapSetBool(SubscribedKey, value);
        }
    }
    
    private const string SuggestionShownKey = "PushNoti_SuggestionShown";
    public static bool IsSuggestionShown {
        get {
            return PlayerPrefSettings.WrapGetBool(SuggestionShownKey, false);
        }
        set {
            PlayerPrefSettings.WrapSetBool(SuggestionShownKey, value);
        }
    }

    private const string OneSignalIdKey = "PushNoti_OneSignalId";
    public static string OneSignalId {
        get {
            // The default is null, so before any id is saved this returns null; callers test with
            // IsNullOrEmpty and treat that as having no id.
            return PlayerPrefSettings.GetString(OneSignalIdKey, null);
        }
        set {
            PlayerPrefSettings.SetString(OneSignalIdKey, value);
        }
    }

    /// <summary>
    /// After the keys are deleted, the getters fall back to their defaults: false for both flags
    /// and null for the id.
    /// </summary>
    public static void ResetClientData() {
        PlayerPrefSettings.DeleteKey(OneSignalIdKey);
        PlayerPrefSettings.DeleteKey(SubscribedKey);
        PlayerPrefSettings.DeleteKey(SuggestionShownKey);
    }
    #endregion
}

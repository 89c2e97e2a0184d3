/*
 * Builds analytics events from a fixed action name and passes each one through Track to
 * MeldaniaAnalyticsService.Send. Some names also take a prefix or suffix from an argument. Track
 * packs any extra arguments into the event's single value: no arguments give null, one argument is
 * passed as the object itself, and several are joined with "|".
 */
using System;

/// <summary>
/// Names the game's analytics events and hands them to the analytics service.
/// </summary>
public static class MeldaniaAnalyticsTagManager
{
    static void Track(string action, params object[] parts)
    {
        // A single argument keeps its own type, so a long or float reaches the event unconverted.
        // Several arguments become one string: TrackEventSongSessionPlay("Intro", "Easy", "Trial")
        // gives the value "Intro|Easy|Trial".
        object value = parts.Length == 0 ? null : parts.Length == 1 ? parts[0] : string.Join("|", parts);
        MeldaniaAnalyticsService.Send(new MeldaniaAnalyticsEvent(action, value));
    }

    public static void TrackEventFacebookSignIn()
    {
        Track("FacebookSignIn");
    }

    public static void TrackEventFacebookSignInSucess()
    {
        Track("FacebookSignInSuccess");
    }

    public static void TrackEventFacebookSignInFail()
    {
        Track("FacebookSignInFail");
    }

    public static void TrackEventFacebookSignOut()
    {
        Track("FacebookSignOut");
    }

    public static void TrackEventPopupSubscribeShow()
    {
        Track("PopupSubscribeShow");
    }

    public static void TrackEventPopupSubscribeConfirm()
    {
        Track("PopupSubscribeConfirm");
    }

    public static void TrackEventPopupSubscribeCancel()
    {
        Track("PopupSubscribeCancel");
    }

    public static void TrackEventSubscribeSuccess()
    {
        Track("SubscribeSuccess");
    }

    public static void TrackEventSubscribeFail()
    {
        Track("SubscribeFail");
    }

    public static void TrackEventSongPurchaseAction(string action, string productId, Enum location)
    {
        // The action becomes part of the event name, so "Start" gives "SongPurchase_Start". The
        // enum location is joined by its name after the product id, giving a value such as
        // "id|Menu".
        Track("SongPurchase_" + action, productId, location);
    }

    public static void TrackScreenSongPurchaseSuccess()
    {
        Track("Screen_SongPurchaseSuccess");
    }

    public static void TrackEventSerialTC(long value)
    {
        Track("SerialTC", value);
    }

    public static void TrackEventSerialTP(long value)
    {
        Track("SerialTP", value);
    }

    public static void TrackEventSerialSong(string productId)
    {
        Track("SerialSong", productId);
    }

    public static void TrackEventTicketEarnedSerial(long value)
    {
        Track("TicketEarnedSerial", value);
    }

    public static void TrackEventScreenSongSessionSummary(float accuracy)
    {
        Track("SongSessionSummary", accuracy);
    }

    public static void TrackEventSongSessionPlay(string songName, string mode, string playType)
    {
        Track("SongSessionPlay", songName, mode, playType);
    }

    public static void TrackScreenTrialSongStart()
    {
        Track("Screen_TrialSongStart");
    }

    public static void TrackEventGamePlayCost(string currency, string songName, long cost)
    {
        // The currency is appended to the event name, so "Coin" gives "GamePlayCost_Coin" with the
        // value "song|cost".
        Track("GamePlayCost_" + currency, songName, cost);
    }

    public static void TrackEventTPTCSpent(string currency, string songName, long amount)
    {
        // The currency alone is the prefix of the event name, so "Coin" gives "CoinSpent".
        Track(currency + "Spent", songName, amount);
    }

    public static void TrackEventTicketSpent(string songName, long amount)
    {
        Track("TicketSpent", songName, amount);
    }
}

// Plain stand-in of own code: the analytics service behind MeldaniaAnalyticsTagManager. The real
// one sends events to the analytics backend; this one writes each event to Debug.Log.
using UnityEngine;

public static class MeldaniaAnalyticsService
{
    public static void Send(MeldaniaAnalyticsEvent analyticsEvent)
    {
        Debug.Log("[Analytics] " + analyticsEvent.action + (analyticsEvent.value == null ? string.Empty : " = " + analyticsEvent.value));
    }
}

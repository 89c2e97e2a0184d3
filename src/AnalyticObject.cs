/*
 * Holds an analytics event's name, screen name and custom string metrics.
 */
using System.Collections.Generic;

class AnalyticObject
{
    public Dictionary<string, string> customMetrics;

    public string eventName { get; set; }
    public string ScreenName { get; set; }
}

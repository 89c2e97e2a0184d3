/*
 * Builds a MeldaniaAnalyticsEvent with the action "Gem" carrying the given value, and returns it
 * to the caller.
 */
namespace Analytics.Google
{
    internal class GoogleAnalyticsManager
    {

        public MeldaniaAnalyticsEvent TrackGem(object value)
        {            
            string action = "Gem";   

            MeldaniaAnalyticsEvent newAnalytics = new MeldaniaAnalyticsEvent(action, value);
                          
            return newAnalytics;
        }

    }

}

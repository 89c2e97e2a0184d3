/*
 * Formats a VIP duration given in hours as a rounded count with a localized unit: minutes under
 * one hour, hours under a day, days otherwise.
 */
using UnityEngine;
using System.Text;

public static class VIPHelper {

    public static string ToVIPTimeString(float hours) {
        StringBuilder text = new StringBuilder();
        if (hours < 24) {
            if (hours == 0) {
                return "0";
            } else {
                if (hours >= 1) {
                    // Rounds half up: 1.4 hours gives 1, 2.5 gives 3.
                    int roundedTime = (int)(hours + 0.5);
                    text.Append( roundedTime.ToString() );
                } else {
                    float remainTime = hours * 60;
                    // Clamps to one minute so a small positive value never prints 0; 0.25 hours
                    // gives 15. Negative input also lands here and prints 1.
                    if ( remainTime < 1 ) remainTime = 1;
                    text.Append( ( (int)(remainTime + 0.5) ).ToString("0") );
                }
                if ( hours < 1) {
                    text.Append(" " + Locale.Strings.minute);
                } else if ( hours >= 1.5f ) {
                    text.Append(" " + Locale.Strings.vip_hours);
                } else {
                    text.Append(" " + Locale.Strings.vip_hour);
                }

                return text.ToString();
            }
        } else {
            // 24 hours or more are shown in days, rounded half up: 36 hours is 1.5 days, printed
            // as 2 with vip_days.
            float inDays = hours/24;
            text.Append( ((int)(inDays + 0.5)).ToString("0") );
            if (inDays >= 1.5f) {
                text.Append(" " + Locale.Strings.vip_days );
            } else {
                text.Append(" " + Locale.Strings.vip_day);
            }

            return text.ToString();
        }
    }
}

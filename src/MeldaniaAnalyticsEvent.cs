/// <summary>
/// One analytics event: what happened and its value (a number, a name, or several parts joined by
/// "|"; null when the action says it all).
/// </summary>
public class MeldaniaAnalyticsEvent
{
    public string action;
    public object value;

    public MeldaniaAnalyticsEvent(string action, object value)
    {
        this.action = action;
        this.value = value;
    }
}

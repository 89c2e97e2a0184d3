/// <summary>
/// How a Facebook log-in ended: the user's id and profile fields on success, else the error and
/// whether it timed out or was interrupted by a newer session.
/// </summary>
public class FacebookConnectResult
{
    public bool success;
    public string id;
    public string name;
    public string email;
    public string gender;
    public string birthday;
    public string agerange_min;
    public string agerange_max;
    public string errorMessage;
    public bool isTimeOut;
    public bool isInterrupt;
}

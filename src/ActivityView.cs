/// <summary>
/// Shows and hides one Android progress dialog through Prime31, with a static flag so that repeated
/// Show or Hide calls do nothing.
/// </summary>
public static class ActivityView
{
    public static bool isShowing;

    public static string recentLabel;

    public static void Show(string label = null)
    {
        // A second Show while the dialog is up keeps the first label, so call Hide before showing
        // new text.
        if (isShowing)
        {
            return;
        }
        if (string.IsNullOrEmpty(label))
        {
            label = "Loading...";
        }
        Prime31.EtceteraAndroid.showProgressDialog("Please Wait", label);
        recentLabel = label;
        isShowing = true;
    }

    public static void Hide()
    {
        if (!isShowing)
        {
            return;
        }
        Prime31.EtceteraAndroid.hideProgressDialog();
        recentLabel = null;
        isShowing = false;
    }
}

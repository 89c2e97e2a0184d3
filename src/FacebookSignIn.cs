using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

#if MELDANIA_NETWORK_USE_FACEBOOK
using Facebook.Unity;
#endif

public class FacebookSignIn : MonoBehaviour
{
    private int facebookSignInErrorCount = 0;
    private int signOutErrorCount = 0;

    public GameObject signInFacebook;
    public GameObject signOut;
    public GameObject socialSuggest;

    public ProfilePicture profilePicture;
    public DisplayName displayName;

    public bool signInEnabled = true;
    public bool signOutEnabled = true;
    public bool socialSuggestEnabled = true;
    public bool askBeforeSocialSuggest = true;

    public UILabel FacebookSingInText;
    public UILabel FacebookSingOutText;
    public UILabel FacebookEnableSocialText;
    public UILabel FacebookFriendLeaderboardText;

    private Action<string> show;
    private Action hide;

    public event Action<bool, string> OnSignedIn;
    public event Action OnWritePermitted;
    public event Action OnWriteNotPermitted;
    public event Action<bool> OnSignedOut;

    public bool processing { get; private set; }

    private void Start()
    {
        UpdateUI();
        SetLocaleText();
    }

    private void SetLocaleText()
    {
        FacebookSingInText.text = Locale.Strings.FacebookSignIn;
        FacebookSingOutText.text = Locale.Strings.FacebookSignOut;
        FacebookEnableSocialText.text = Locale.Strings.FacebookEnableSocial;
        FacebookFriendLeaderboardText.text = Locale.Strings.FacebookLeaderboardFriends;
    }

    public void SetStatusSetter(Action<string> show, Action hide)
    {
        this.show = show;
        this.hide = hide;
    }

    private void ShowStatus(string text)
    {
        if (show != null)
        {
            show(text);
        }
    }

    private void HideStatus()
    {
        if (hide != null)
        {
            hide();
        }
    }

    public static void TryUpdateAllInstancesUI()
    {
        var all = UnityEngine.Object.FindObjectsOfType<FacebookSignIn>();
        if (all != null && all.Length > 0)
        {
            foreach (var one in all)
            {
                one.UpdateUI();
            }
        }
    }

    public void UpdateUI()
    {
        if (!FacebookConnect.IsConnected)
        {
            signInFacebook.SetActive(signInEnabled);
            signOut.SetActive(false);
            socialSuggest.SetActive(false);
        }
        else
        {
            signInFacebook.SetActive(false);
            signOut.SetActive(signOutEnabled);
            socialSuggest.SetActive(false);
        }

        if (profilePicture != null)
        {
            profilePicture.UpdateUI();
        }

        if (displayName != null)
        {
            displayName.UpdateUI();
        }
    }

    private void SignInFacebookError(int errorcode, string errormessage, bool isclient, Action onOk, Action onRetry)
    {
        string title = string.Empty;
        string message = string.Empty;

        if (errorcode == 0)
        {
            errorcode = 501;
            title = Locale.Strings.connectionFailed;
            message = Locale.Strings.connectionFailed_msg;
        }
        else
        {
            title = isclient ? Locale.Strings.clientError : Locale.Strings.serverError;
            message = Locale.Strings.serverError_FacebookSignIn;
            message = message.Replace("XXXXX", errorcode.ToString());
        }

        message = message + "\n" + ClientSettings.SupportMessage;

        if (onRetry != null)
        {
            MsgBox.RetryCancel("[" + errorcode + "] " + title, message, onRetry, SignOut, false, null, null, false);
        }
        else
        {
            MsgBox.OK("[" + errorcode + "] " + title, message, onOk, false, null, null, false);
        }
    }

    public void SignInFacebook()
    {
        SignInFacebook(null);
    }

    public void SignInFacebook(Action callback)
    {
        if (processing) return;

        processing = true;

        ShowStatus("Signing in...");

        #region Disable All Colliders

        DisableAllColliders();

        #endregion

        MeldaniaAnalyticsTagManager.TrackEventFacebookSignIn();

        FacebookConnect.LogIn((r) =>
        {
            ActivityView.Hide();

            if (r.success)
            {
                MeldaniaAnalyticsTagManager.TrackEventFacebookSignInSucess();

                ActivityView.Show("Signing in...");

                AccountSync.FacebookLogin(r.id, r, (r2) =>
                {
                    HideStatus();
                    Meldania.PushNotification.OneSignalService.ReSyncAccount();

                    processing = false;
                    ActivityView.Hide();

                    if (OnSignedIn != null)
                    {
                        OnSignedIn(r2.ok, r.id);
                    }

                    #region Update site account FB gender/birthday/age range

                    if (!string.IsNullOrEmpty(r.gender))
                    {
                        AccountPortal.CurrentAccountFacebookGender = r.gender;
                    }

                    if (!string.IsNullOrEmpty(r.birthday))
                    {
                        AccountPortal.CurrentAccountFacebookBirthday = r.birthday;
                    }

                    if (!string.IsNullOrEmpty(r.agerange_min))
                    {
                        AccountPortal.CurrentAccountFacebookMinAge = r.agerange_min;
                    }

                    if (!string.IsNullOrEmpty(r.agerange_max))
                    {
                        AccountPortal.CurrentAccountFacebookMaxAge = r.agerange_max;
                    }

                    //update demography data
                    SynAdGender fbgender = SynAdGender.Unknown;
                    string gender = string.IsNullOrEmpty(AccountPortal.CurrentAccountFacebookGender) ? string.Empty : AccountPortal.CurrentAccountFacebookGender;

                    switch (gender)
                    {
                        case "male":
                            fbgender = SynAdGender.Male;
                            break;
                        case "female":
                            fbgender = SynAdGender.Female;
                            break;
                    }

                    string shMinAge = string.IsNullOrEmpty(AccountPortal.CurrentAccountFacebookMinAge) ? "0" : AccountPortal.CurrentAccountFacebookMinAge;
                    string shMaxAge = string.IsNullOrEmpty(AccountPortal.CurrentAccountFacebookMaxAge) ? "0" : AccountPortal.CurrentAccountFacebookMaxAge;

                    SynAdEngine.SetDemography(fbgender);
                    SynAdEngine.SetDemography(int.Parse(shMinAge), int.Parse(shMaxAge));

                    #endregion

                    AccountPortal.UpdateMeldaniaAnalyticsUserInfo();
                    Download.DeleteFacebookProfilePictureCache();
                    VipSprite.UpdateAll();
                    TryUpdateAllInstancesUI();

                    if (r2.ok)
                    {
                        PlayerPrefSettings.SetInt("LatestFacebookLogin_AppBundleVersion", SoftwareVersion.bundleVersionCode);

                        StartCoroutine(PostSignIn_WriteRequest());
                    }

                    if (r2.error)
                    {
                        #region Auto Sign Out From SignIn = Server Error

                        facebookSignInErrorCount++;

                        SignInFacebookError(r2.errorcode, r2.errorMessage, r2.isclienterror, SignOut, SignInFacebook);

                        #endregion
                    }

                    RevertCollidersDisablility();

                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
            else
            {
                MeldaniaAnalyticsTagManager.TrackEventFacebookSignInFail();

                HideStatus();
                ActivityView.Hide();

                processing = false;

                if (r.isTimeOut && r.isInterrupt) //this will be triggered when window close button click
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    var msg = r.errorMessage;
                    MsgBox.OK(Locale.Strings.noFacebookPermission, msg, callback);
                }

                RevertCollidersDisablility();
            }
        });
    }

    private IEnumerator PostSignIn_WriteRequest()
    {
        yield return new WaitForSeconds(0.25f);

        if (OnWritePermitted != null)
        {
            OnWritePermitted();
        }
    }

    public void SignOut()
    {
        SignOut(null);
    }

    public void SignOut(Action onDone)
    {
        if (processing) return;

        processing = true;

        ShowStatus("Signing out...");

        ActivityView.Show(string.Empty);

        FacebookConnect.LogOut();

        DisableAllColliders();

        int callingscene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

        AccountSync.Logout((r) =>
        {
            Meldania.PushNotification.OneSignalService.ReSyncAccount();
            processing = false;

            ActivityView.Hide();
            HideStatus();

            if (OnSignedOut != null)
            {
                OnSignedOut(r.ok);
            }

            Download.DeleteFacebookProfilePictureCache();
            VipSprite.UpdateAll();
            TryUpdateAllInstancesUI();

            if (r.error)
            {
                #region Auto Sign Out = Server Error

                signOutErrorCount++;

                #endregion
            }

            if (callingscene == UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex)
            {
                RevertCollidersDisablility();
            }

            #region Reset demography to default value

            SynAdEngine.SetDemography(SynAdGender.Unknown);
            SynAdEngine.SetDemography(0, 0);

            #endregion

            if (onDone != null)
            {
                onDone();
            }
        });

        MeldaniaAnalyticsTagManager.TrackEventFacebookSignOut();

        AccountPortal.UpdateMeldaniaAnalyticsUserInfo();
    }

    public void EnableSocialFeatures()
    {
        if (OnWritePermitted != null)
        {
            OnWritePermitted();
        }
    }

    #region Disable/Revert Colliders

    private List<Collider> disabledColliders = new List<Collider>();
    private bool collidersDisabled = false;

    protected void DisableAllColliders()
    {
        try
        {
            Collider[] all = UnityEngine.Object.FindObjectsOfType<Collider>();
            foreach (var one in all)
            {
                if (one.enabled)
                {
                    disabledColliders.Add(one);
                    one.enabled = false;
                }
            }
        }
        finally
        {
        }

        collidersDisabled = true;
    }

    protected void RevertCollidersDisablility()
    {
        try
        {
            Collider[] all = UnityEngine.Object.FindObjectsOfType<Collider>();

            foreach (var one in all)
            {
                if (!disabledColliders.Contains(one)) continue;

                one.enabled = true;
            }

            disabledColliders.Clear();
        }

        finally
        {
        }

        collidersDisabled = false;

        Collider[] ownColliders = this.GetComponentsInChildren<Collider>();
        foreach (var ownCollider in ownColliders)
        {
            ownCollider.enabled = true;
        }
    }

    #endregion
}

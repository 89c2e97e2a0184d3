/*
 * Drives the Facebook sign-in panel against a stubbed SDK and the test server's account table. The
 * constructor logs out, makes the next log-in succeed, serves the test user's picture from the
 * test server, boots to a synced account and starts SynAd. It then opens the panel and records its
 * signed-in, signed-out and write-permitted events as strings. Click presses a button and waits
 * for processing to end; Ui and Demography read the visible state and the targeting of the next ad
 * request. Dispose unlinks the account and removes the extra account row added for the conflict
 * case.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FacebookTests : EngineTest
{
    /// <summary>
    /// The id the stubbed test user signs in with. Events and the account row are compared against
    /// it.
    /// </summary>
    const string UserId = "100000000000001";
    readonly FacebookSignIn panel;
    readonly List<string> events = new List<string>();

    public FacebookTests()
    {
        FB.LogOut();
        FB.NextLogIn = LogInAnswer.Succeed;
        // Points the profile picture at a file on the local test server, so the picture download
        // can succeed.
        FB.TestUser["picture"] = "http://127.0.0.1:" + TestServer.Port + "/files/synad/blank.png";
        ServerSettings.ResolvedServerEndPoint[0] = AccountPortal.CurrentAccountID = null;
        Scenes.Boot();
        Assert.True(Host.RunUntil(() => AccountPortal.CurrentAccountID != null && !AccountSync.IsTransactioning));
        SynAd.Init("app", SynAdGender.Unknown, 0, 0, string.Empty);
        panel = Scenes.FacebookSignIn();
        panel.OnSignedIn += (ok, id) => events.Add("in " + ok + " " + id);
        panel.OnSignedOut += (ok) => events.Add("out " + ok);
        panel.OnWritePermitted += () => events.Add("write");
        Host.Frames(1);
    }

    public override void Dispose()
    {
        FB.TestUser.Remove("picture");
        Account()["facebookId"] = string.Empty;
        GameServer.TableScripts.Accounts.Remove("A999999");
        base.Dispose();
    }

    static JObject Account()
    {
        return GameServer.TableScripts.Accounts[AccountPortal.CurrentAccountID];
    }

    static UIMsgBox Box()
    {
        return Object.FindObjectOfType<UIMsgBox>();
    }

    /// <summary>The gender and ages the next ad request carries.</summary>
    static string Demography()
    {
        var option = new SynAdShowOption();
        // Show fills option with the targeting, and ForceEndSession ends the session at once so no
        // ad stays open between calls.
        SynAd.Show("facebook", option).ForceEndSession();
        return option.ClientTargeting.Gender + " " + option.ClientTargeting.MinAge + " " + option.ClientTargeting.MaxAge;
    }

    string Ui()
    {
        // Reads the sign-in button's active state, the sign-out button's active state, then the
        // shown name. A guest reads True False Guest.
        return panel.signInFacebook.activeSelf + " " + panel.signOut.activeSelf + " " + panel.displayName.label.text;
    }

    /// <summary>Clicks a button: colliders are off until the panel is done.</summary>
    void Click(GameObject button)
    {
        button.SendMessage("OnClick");
        // processing must already be set right after the click, with the clicked button's collider
        // off.
        Assert.True(panel.processing);
        Assert.False(button.GetComponent<Collider>().enabled);
        Assert.True(Host.RunUntil(() => !panel.processing));
        Assert.True(panel.GetComponentsInChildren<Collider>().All(c => c.enabled));
    }

    [Fact]
    public void SignInLinksTheAccountAndShowsTheUser()
    {
        Assert.Equal(Locale.Strings.FacebookSignIn, panel.FacebookSingInText.text);
        Assert.Equal("True False Guest", Ui());
        Assert.Same(panel.profilePicture.guestPicture, panel.profilePicture.picture.mainTexture);

        // A collider the scene keeps off stays off after the panel turns the others back on.
        var keptOff = new GameObject("KeptOff").AddComponent<Collider>();
        keptOff.enabled = false;
        Click(panel.signInFacebook);
        Assert.False(keptOff.enabled);
        Assert.Equal("in True " + UserId, events[0]);
        Assert.Equal(UserId, (string)Account()["facebookId"]);
        Assert.Equal(UserId, AccountPortal.CurrentAccountConnectedFacebookID);
        Assert.Equal("05/17/1990", AccountPortal.CurrentAccountFacebookBirthday);
        // The next ad request now carries the profile's gender and a non-zero minimum age; after
        // sign-out both reset to Unknown 0 0.
        Assert.Equal("Female 21 0", Demography());
        Assert.Equal("False True Test User", Ui());
        Assert.Null(Box());

        // The write event and the downloaded picture arrive after processing ends, within two
        // seconds. The picture is cached under the user id.
        Assert.True(Host.RunUntil(() => events.Count == 2 && panel.profilePicture.picture.mainTexture != panel.profilePicture.guestPicture, 2f));
        Assert.Equal("write", events[1]);
        Assert.True(File.Exists(Path.Combine(Download.FacebookProfilePictureCacheFolder, UserId + ".png")));
    }

    [Fact]
    public void SignOutUnlinksAndGoesBackToTheGuest()
    {
        Click(panel.signInFacebook);
        Click(panel.signOut);
        Assert.Equal("out True", events.Last());
        Assert.False(FB.IsLoggedIn);
        Assert.Equal(string.Empty, (string)Account()["facebookId"]);
        Assert.Null(AccountPortal.CurrentAccountConnectedFacebookID);
        Assert.Equal("Unknown 0 0", Demography());
        Assert.Equal("True False Guest", Ui());
        Assert.Same(panel.profilePicture.guestPicture, panel.profilePicture.picture.mainTexture);
        // Sign-out empties the picture cache: the folder is either gone or holds no files.
        Assert.False(Directory.Exists(Download.FacebookProfilePictureCacheFolder) && Directory.GetFiles(Download.FacebookProfilePictureCacheFolder).Length > 0);
    }

    [Fact]
    public void CancelledLogInAsksForPermissionAndServerErrorOffersRetryOrCancel()
    {
        // A cancelled log-in shows the no-permission title with the SDK's Cancelled message and
        // leaves the account unlinked.
        FB.NextLogIn = LogInAnswer.Cancel;
        Click(panel.signInFacebook);
        Assert.Equal(new[] { Locale.Strings.noFacebookPermission, "Cancelled" }, new[] { Box().title.text, Box().message.text });
        Assert.Equal("True False Guest", Ui());
        Assert.True(string.IsNullOrEmpty(AccountPortal.CurrentAccountConnectedFacebookID));
        UIMsgBox.TryCloseAll();
        // Thirty frames let the closed box finish closing before the next click.
        Host.Frames(30);

        // The Facebook user is linked to another account: the server refuses with its code.
        GameServer.TableScripts.Accounts["A999999"] = new JObject { { "accountId", "A999999" }, { "facebookId", UserId } };
        FB.NextLogIn = LogInAnswer.Succeed;
        Click(panel.signInFacebook);
        // The sign-in event carries false with the id. The box title puts the status code before
        // the server error text, the buttons offer Cancel then Retry, and the account stays
        // unlinked.
        Assert.Equal("in False " + UserId, events[0]);
        Assert.Equal("[409] " + Locale.Strings.serverError, Box().title.text);
        Assert.Contains("409", Box().message.text);
        var buttons = Box().GetComponentsInChildren<MsgBoxItem>(true);
        Assert.Equal(new[] { Locale.Strings.cancel, Locale.Strings.retry }, buttons.Select(b => b.label.text));
        Assert.Equal(string.Empty, (string)Account()["facebookId"]);

        // Cancel signs the stub out, so an out True event follows and the panel returns to the
        // guest.
        buttons[0].SendMessage("Call");
        Assert.True(Host.RunUntil(() => events.Count == 2));
        Assert.Equal("out True", events[1]);
        Assert.Equal("True False Guest", Ui());
    }
}

public class FacebookConnectTests : EngineTest
{
    [Fact]
    public void ANewSessionInterruptsTheOldAndASilentOneTimesOut()
    {
        var results = new List<FacebookConnectResult>();
        FacebookConnect.ReauthorizePublishPermission(results.Add);
        // A second request while one is pending ends the first at once: Interrupted, isInterrupt
        // set, not successful.
        FacebookConnect.ReauthorizePublishPermission(results.Add);
        Host.Frames(1);
        Assert.Single(results);
        Assert.Equal(("Interrupted", false, true, false), (results[0].errorMessage, results[0].isTimeOut, results[0].isInterrupt, results[0].success));

        // The second request is never answered, so it times out after about ten seconds of game
        // time and Transactioning clears.
        Assert.True(Host.RunUntil(() => results.Count == 2, 11f));
        Assert.Equal(("Timeout", true, false), (results[1].errorMessage, results[1].isTimeOut, results[1].isInterrupt));
        Assert.InRange(Time.time, 9.9f, 10.2f);
        Assert.False(FacebookConnect.Transactioning);
    }
}

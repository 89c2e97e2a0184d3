/*
 * Drives the ad network wrappers against stubbed plugins and checks what each placement passes to
 * its callback. Every test starts from a booted scene with the plugin stub reset: ads succeed,
 * last one second, and the list of shown ads is empty. ShowAd callbacks append to the shared
 * results list, and Seconds advances the player loop one simulated second at a time so timed
 * closes and timeouts fire. Several tests start a second ad from inside the first ad's callback,
 * checking that a wrapper accepts a new request while it is still reporting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AdNetworkTests : EngineTest
{
    /// <summary>
    /// Holds every bool passed to a ShowAd callback, in call order. Tests compare the whole
    /// sequence, so each test must see exactly the callbacks it triggered.
    /// </summary>
    readonly List<bool> results = new List<bool>();

    /// <summary>
    /// The plugin stub is static and outlives each test, so it is reset before boot. Fail false
    /// lets ads succeed, AdSeconds 1 closes an ad after one second, and Shown records what reached
    /// the plugins.
    /// </summary>
    public AdNetworkTests()
    {
        TestServer.Start();
        AdPlugins.Fail = false;
        AdPlugins.AdSeconds = 1f;
        AdPlugins.Shown.Clear();
        Scenes.Boot();
        Host.Frames(1);
    }

    public override void Dispose()
    {
        // The chained assignment nulls both account fields. The targeting test sets them and the
        // settings test forces a region, and all three are static, so without this they would
        // carry into later tests.
        AccountPortal.CurrentAccountFacebookBirthday = AccountPortal.CurrentAccountFacebookGender = null;
        BrivotraConfig.Instance.forceRegion = null;
        base.Dispose();
    }

    /// <summary>
    /// Runs count steps of the player loop with a one-second delta, so Seconds(3) advances three
    /// simulated seconds.
    /// </summary>
    static void Seconds(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Step(1f);
    }

    [Fact]
    public void ChartboostShowsOnMobileOnlyAndReportsAFailedCache()
    {
        // Before the platform is changed, the placement reports false at once with no frames run,
        // and nothing reaches the plugin.
        ChartboostAd.Instance.GetAdPlacement(AdPlacementType.Loading).ShowAd(results.Add);
        Assert.Equal(new[] { false }, results);
        Assert.Empty(AdPlugins.Shown);

        // Only after switching to Android is the ad handed to the plugin. Its true arrives when
        // the one-second ad closes, inside the three stepped seconds.
        Application.platform = RuntimePlatform.Android;
        ChartboostAd.Instance.GetAdPlacement(AdPlacementType.Loading).ShowAd(results.Add);
        Assert.Equal("Chartboost Loading", AdPlugins.Shown.Single());
        Seconds(3);
        Assert.Equal(new[] { false, true }, results);

        // A callback may ask for the next ad at once.
        AdPlugins.Fail = true;
        // With Fail set, the Ending ad reports false. The Loading request made inside that
        // callback also fails, so two falses follow the earlier false, true.
        ChartboostAd.Instance.GetAdPlacement(AdPlacementType.Ending).ShowAd(shown => { results.Add(shown); ChartboostAd.Instance.GetAdPlacement(AdPlacementType.Loading).ShowAd(results.Add); });
        Seconds(3);
        Assert.Equal(new[] { false, true, false, false }, results);
    }

    [Fact]
    public void RevMobAndFlurryShowThePlacementOfTheTypeAndReportWhenClosedOrFailed()
    {
        var flurry = GlobalManager.instance.GetComponent<FlurryAd>();
        // RevMob is reached through the lookup by network type, while Flurry is a component on
        // GlobalManager. Both wait for the one-second close, so five frames give no results and
        // three seconds give both trues.
        AdNetwork.GetAdNetwork(AdNetworkType.RevMob).GetAdPlacement(AdPlacementType.Loading).ShowAd(results.Add);
        flurry.GetAdPlacement(AdPlacementType.Ending).ShowAd(results.Add);
        Host.Frames(5);
        Assert.Empty(results);
        Seconds(3);
        Assert.Equal(new[] { true, true }, results);
        // RevMob is handed its configured placement id string, while Flurry is handed the
        // placement type name, as the Shown entries record.
        Assert.Equal(new[] { "RevMob YOUR_REVMOB_LOADING_PLACEMENT_ID", "Flurry Ending" }, AdPlugins.Shown);

        AdPlugins.Fail = true;
        var revMob = AdNetwork.GetAdNetwork(AdNetworkType.RevMob);
        // The failing Splash ad starts an Ending ad from its callback. Together with the Flurry
        // splash this appends three falses, and the RevMob splash is the third entry in Shown even
        // though it fails.
        revMob.GetAdPlacement(AdPlacementType.Splash).ShowAd(shown => { results.Add(shown); revMob.GetAdPlacement(AdPlacementType.Ending).ShowAd(results.Add); });
        flurry.GetAdPlacement(AdPlacementType.Splash).ShowAd(results.Add);
        Seconds(3);
        Assert.Equal(new[] { true, true, false, false, false }, results);
        Assert.Equal("RevMob YOUR_REVMOB_SPLASH_PLACEMENT_ID", AdPlugins.Shown[2]);
    }

    [Fact]
    public void AClickThenTheCloseReportsShownOnce()
    {
        // A click arrives while the ad is open. The test checks that the later close does not add
        // a second report, so results hold a single true.
        AdNetwork.GetAdNetwork(AdNetworkType.RevMob).GetAdPlacement(AdPlacementType.Ending).ShowAd(results.Add);
        Host.Frames(5);
        // Delivers UserClickedInTheAd by name, with the Fullscreen argument, to the components on
        // the GlobalManager object.
        GameObject.Find("GlobalManager").SendMessage("UserClickedInTheAd", "Fullscreen");
        Seconds(3);
        Assert.Equal(new[] { true }, results);
        Assert.Equal("RevMob YOUR_REVMOB_ENDING_PLACEMENT_ID", AdPlugins.Shown.Single());
    }

    [Fact]
    public void SkyRocketTargetsTheAccountAndReportsBurstlysEvents()
    {
        // The birthday is 25 years and one day before game time, formatted month/day/year in
        // invariant culture. This year's birthday has therefore already passed, and the computed
        // age is 25 whatever day the test runs.
        AccountPortal.CurrentAccountFacebookBirthday = DateTimeLib.BrivotraTime.AddYears(-25).AddDays(-1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        AccountPortal.CurrentAccountFacebookGender = "f";
        // The extra parameter is appended after appversion, age and gender in the ending
        // placement's targeting. The basic string holds only age and gender, with the gender
        // quoted.
        SkyRocket.Instance.UpdateAllPlacementTargetingParams("level=3");
        Assert.Equal("appversion=" + SoftwareVersion.CurrentVersionString + ",age=25,gender='f',level=3", BurstlyAds.Targeting["ending"]);
        Assert.Equal("age=25,gender='f'", SkyRocketSettings.CreateBasicTargetingString());

        // The first ad's callback asks for the next one, which is shown in its turn.
        var loading = SkyRocket.Instance.GetAdPlacement(AdPlacementType.Loading);
        loading.ShowAd(shown => { results.Add(shown); loading.ShowAd(results.Add); });
        // Six seconds cover both one-second ads back to back, since the second Loading ad starts
        // only from the first one's callback.
        Seconds(6);
        AdPlugins.Fail = true;
        // With Fail set, the splash is still handed to the plugin and recorded in Shown, but it
        // reports false.
        SkyRocket.Instance.GetAdPlacement(AdPlacementType.Splash).ShowAd(results.Add);
        Seconds(3);
        Assert.Equal(new[] { true, true, false }, results);
        Assert.Equal(new[] { "Burstly loading", "Burstly loading", "Burstly splash" }, AdPlugins.Shown);
    }

    [Fact]
    public void SkyRocketEndsAShownAdThatNeverClosesAfterSixtySecondsAndAnUnansweredOneAfterFifteen()
    {
        // A 600-second ad never closes by itself here. Nothing is reported after 50 seconds, so
        // the true that arrives by 65 comes from the placement's own cutoff.
        AdPlugins.AdSeconds = 600f;
        SkyRocket.Instance.GetAdPlacement(AdPlacementType.Ending).ShowAd(results.Add);
        Seconds(50);
        Assert.Empty(results);
        Seconds(15);
        Assert.Equal(new[] { true }, results);

        // No SkyRocket maps this placement, so none of Burstly's answers reach it.
        var unmapped = new GameObject("Unmapped").AddComponent<SkyRocketPlacement>();
        // Setup takes the placement name and two further ids. No answer ever arrives: after 14
        // seconds nothing new is reported, and by 16 a false is added.
        unmapped.Setup("unmapped", "app", "zone");
        unmapped.ShowAd(results.Add);
        Seconds(14);
        Assert.Single(results);
        Seconds(2);
        Assert.Equal(new[] { true, false }, results);
    }

    [Fact]
    public void BurstlyCallbackDropsShortNonNumericAndUnknownMessages()
    {
        // The ad would stay open ten minutes, so only the explicit callback strings below can
        // produce a report.
        AdPlugins.AdSeconds = 600f;
        var skyRocket = SkyRocket.Instance;
        skyRocket.GetAdPlacement(AdPlacementType.Loading).ShowAd(results.Add);
        Host.Frames(5);
        // The first three messages each leave results empty, even after a frame: one has a single
        // field, one has a non-numeric second field, and one names an unknown placement. The next
        // message has a numeric second field and a known name, so it reports true at once and its
        // third field is ignored.
        skyRocket.BurstlyCallback("loading");
        skyRocket.BurstlyCallback("loading|hidden");
        skyRocket.BurstlyCallback("menu|16");
        Host.Frames(1);
        Assert.Empty(results);
        skyRocket.BurstlyCallback("loading|16|extra");
        Assert.Equal(new[] { true }, results);
    }

    [Fact]
    public void AdSettingsAnswerTheActiveRegionsIdsAndSynAdOldItsFixedOnes()
    {
        // Forcing TH makes the settings return TH-specific ids, and the Ending placement name gets
        // the th_ prefix. For Splash with the second argument false, the name is null.
        BrivotraConfig.Instance.forceRegion = "TH";
        Assert.Equal("YOUR_POKKT_TH_APPLICATION_ID", PokktSettings.GetApplicationId());
        Assert.Equal("YOUR_VUNGLE_TH_SECURITY_KEY", VungleSettings.GetSecurityKey());
        Assert.Equal("th_ending", UnityAdSettings.GetPlacementName(AdLocation.Ending, true));
        Assert.Null(UnityAdSettings.GetPlacementName(AdLocation.Splash, false));
        // A region with no entries of its own falls back to the G ids.
        BrivotraConfig.Instance.forceRegion = "XX";
        Assert.Equal("YOUR_POKKT_G_SECURITY_KEY", PokktSettings.GetSecurityKey());
        Assert.Equal("YOUR_VUNGLE_G_APP_ID", VungleSettings.GetApplicationId());

        // SynAdSettingsOld ignores the region: it returns a fixed id per location and null for
        // UnknownLocation.
        Assert.Equal("00006", SynAdSettingsOld.GetAdUnitId(AdLocation.Loading));
        Assert.Null(SynAdSettingsOld.GetAdUnitId(AdLocation.UnknownLocation));
    }
}

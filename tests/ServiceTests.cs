// The services driven through the host's start as a player would: achievements and ranking, the no-ads
// purchase and restore, the ads (banners by language, interstitial, video, house ads).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;
using Xunit;
using static Game;

/// <summary>
/// Approval and the Social log are reset around each test so neither carries into the next.
/// </summary>
public class ServiceTests : IDisposable
{
    const string Menu = "/TitleScene/Canvas/UI/OffsetTargetRoot/AndroidMainMenu/";
    const string Frame = "/TitleScene/Canvas/AdsInnerFrame";
    const string HouseAd = "/TitleScene/Canvas/MetroAds(Clone)";

    public ServiceTests()
    {
        Social.Clear();
    }

    public void Dispose()
    {
        FakeStore.Approve = false;
        Social.Clear();
    }

    // saved values, then a new start on them (to the menu)
    static void StartWith(Action<UserData.SaveData> set, string lang = "en")
    {
        // The values are set after a start and saved, so the restart below reads them from the
        // saved data.
        HostGame.Start(lang);
        set(UserData.savedata);
        SingletonMono<UserData>.I().Save();
        ToMenu(true, lang);
    }

    static void CloseHouseAd()
    {
        Do("click " + HouseAd + "/btnClose");
        Do("wait 1");
    }

    // a run that dies at once (D key, no record), until the result screen is up
    static void DieToResult()
    {
        Do("click /TitleScene/Canvas/UI/btnPlay");
        Do("wait 4");
        Do("key D");
        Do("wait 4");
        Assert.NotNull(GameObject.Find("ResultScene"));
    }

    [Fact]
    public void Job16_AchievementsUnlockByTheirCountsAndShowWhenSignedInElseTheLoginDialog()
    {
        // a first play with a flag and a gem: play_1 and gem_1 unlock at its result and show in the same start
        ToMenu();
        PlayToResult();
        Do("click ResultScene/CanvasMain/ButtonRoot/buttons/RetryButton");
        Do("wait 6");
        Do("click " + Menu + "btnAchievement");
        string shown = Do("wait 1");
        Assert.Contains("achievement_play_1 100%", shown);
        Assert.Contains("achievement_gem_1 100%", shown);

        // saved counts past their borders are restored at the title's setup (to a service that has none)
        Social.Clear();
        // 19 plays is past play_1 but not play_20. A gem total of 300 is past gem_1 and gem_300
        // but not gem_1000.
        StartWith(d => { d.play_count = 19; d.gem_total = 300; d.avatar_unlocked[1] = true; });
        foreach (var id in new[] { "play_1", "gem_1", "gem_300", "avatar_1" })
            Assert.True(Logged("Achievement [achievement_" + id + "] Restore"), id);
        Assert.False(Logged("achievement_play_20"));
        Assert.False(Logged("achievement_gem_1000"));

        // the 20th play passes the next border at its result; the ones passed before are not sent again
        CloseHouseAd();
        Do("offline");
        int from = HostGame.Log.Count;
        DieToResult();
        Assert.True(Logged("[Social] achievement achievement_play_20 100%", from));
        // The trailing space keeps ids that merely begin with play_1 from matching.
        Assert.False(Logged("achievement_play_1 ", from));
        Do("online");
        Do("click ResultScene/CanvasMain/ButtonRoot/buttons/RetryButton");
        Do("wait 6");
        Do("click " + Menu + "btnRanking");
        Assert.Contains("[Social] leaderboards UI: leaderboard_journey", Do("wait 1"));

        // offline from the start the sign-in fails: each button gives the login dialog; OK goes back to the menu
        HostGame.Start();
        Do("offline");
        // Long enough for the offline sign-in to fail.
        Do("wait 8");
        Assert.True(Logged("[Social] sign-in failed"));
        foreach (var button in new[] { "btnAchievement", "btnRanking" })
        {
            Do("click " + Menu + button);
            Do("wait 1");
            Assert.Equal("Please login to \"Google Play Games\".", PlatformDialog.Message);
            // While the dialog is up, other menu buttons refuse clicks.
            Assert.Contains("click refused", Do("click " + Menu + "btnHelp"));
            Do("dialog ok");
            // OK only closes the dialog, and no achievements or leaderboards screen opens.
            Assert.DoesNotContain("UI:", Do("wait 1"));
        }
        Assert.DoesNotContain("refused", Do("click " + Menu + "btnHelp"));
        NoException();
    }

    [Fact]
    public void Job18_NoAdsIsRefusedByTheUnpaidStoreAndAnApprovedOneTakesTheAdsAway()
    {
        ToMenu();
        // Kept now because GameObject.Find does not return inactive objects. The frame is checked
        // by activeSelf later.
        var frame = GameObject.Find(Frame);
        Do("click " + Menu + "btnNoAds");
        Assert.Contains("[IAP] purchase journey.noads failed: PaymentDeclined", Do("wait 1"));
        Do("click " + Menu + "btnRestoreIAP");
        Do("wait 1");
        Assert.Equal("Would you like to recover purchased item \"Remove Ads\"??", PlatformDialog.Message);
        Do("dialog ok");
        Do("wait 1");
        Assert.Equal("Failed to Recover", PlatformDialog.Message);
        Do("dialog ok");
        Do("click " + Menu + "btnRestoreIAP");
        Do("wait 1");
        // Cancel leaves the frame and the saved flag as they were.
        Do("dialog cancel");
        Do("wait 1");
        Assert.True(frame.activeSelf);
        Assert.False(SaveDataMgr.Load<UserData.SaveData>().no_ads);

        // approved: the restore recovers it
        FakeStore.Approve = true;
        Do("click " + Menu + "btnRestoreIAP");
        Do("wait 1");
        Do("dialog ok");
        Do("wait 1");
        Assert.Equal("Recovered", PlatformDialog.Message);
        Do("dialog ok");
        Assert.False(frame.activeSelf);
        Assert.True(SaveDataMgr.Load<UserData.SaveData>().no_ads);

        // approved purchase: the frame goes, no banner is shown again, the next start destroys them
        ToMenu();
        Do("click " + Menu + "btnNoAds");
        Assert.Contains("[IAP] purchase journey.noads paid", Do("wait 1"));
        Assert.Null(GameObject.Find(Frame));
        int from = HostGame.Log.Count;
        DieToResult();
        Do("click ResultScene/CanvasMain/ButtonRoot/buttons/RetryButton");
        Do("wait 2");
        // No ad of any kind is shown through the run and Retry after the purchase.
        Assert.False(Logged("shown", from));
        ToMenu(true);
        Assert.True(Logged("[AdMob] banner destroyed"));
        Assert.False(Logged("[AdMob] banner shown"));
        Assert.Null(GameObject.Find(Frame));
        NoException();
    }

    [Fact]
    public void Job19_BannersByLanguageInterstitialAfterResultsVideoAdsAndHouseAds()
    {
        // Japanese: nend banners and interstitial (after a result, by score), no AdMob banner, no top banner
        StartWith(d => { d.migration_length = 100000; d.intersticial_ads_score = 5; }, "ja");
        Assert.True(Logged("[nend] banner shown (BannerNendBottom)"));
        Assert.False(Logged("[AdMob] banner"));
        Assert.False(Logged("BannerNendTop"));
        DieToResult();
        Assert.Contains("[nend] interstitial shown", Do("click ResultScene/CanvasMain/ButtonRoot/buttons/RetryButton") + Do("wait 1"));

        // video ads through the dispatcher: AdColony, or Unity Ads while AdColony is busy
        bool? adColony = null, unityAds = null;
        var first = new VideoAdsDispatcher(true) { onVideoFinish = ok => adColony = ok };
        first.Play(0);
        // Made while the first video still plays, so it picks Unity Ads.
        var second = new VideoAdsDispatcher(true) { onVideoFinish = ok => unityAds = ok };
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.UnityAds, second.adsServiceType);
        second.Play(0);
        // Both videos finish with success within this wait.
        Do("wait 6");
        Assert.True(Logged("[UnityAds] video shown (rewardedVideo)"));
        Assert.True(adColony.Value && unityAds.Value);

        // English, after a play: AdMob banners, none of nend; the house ad shows at setup, its picture opens the store
        ToMenu(true);
        Assert.True(Logged("[AdMob] banner loaded"));
        Assert.False(Logged("[nend]"));
        // The banner is loaded but held back while the house ad is up, and it shows once the house
        // ad goes.
        Assert.False(Logged("[AdMob] banner shown"));
        Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=YOUR_HOUSE_APP_ANDROID_ID", Do("click " + HouseAd + "/Content") + Do("wait 1"));
        Assert.Null(GameObject.Find(HouseAd));
        Assert.True(Logged("[AdMob] banner shown smart at Bottom"));
        ToMenu(true);
        Do("click " + HouseAd + "/btnClose");
        Assert.Contains("[AdMob] banner shown smart at Bottom", Do("wait 1"));
        Assert.Null(GameObject.Find(HouseAd));
        // Closing by the button opens no store page.
        Assert.False(Logged("[OpenURL]"));
        NoException();
    }
}

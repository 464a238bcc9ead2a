// Unity's part for the "Boot" scene (what Boot.unity holds): BootScene and the managers that live on
// through every scene (each keeps itself with DontDestroyOnLoad; Sound rides on UserData's object).
using GoogleMobileAds.Api;
using NendUnityPlugin.AD;
using UnityEngine;

static class BootWorld
{
    public static void Build()
    {
        Go<BootScene>("BootScene");
        Go<SceneLoader>("SceneLoader");
        global::Build.Go("Sound", Go<UserData>("UserData"), typeof(Sound));

        var banners = Go<BannerAdsMgr>("BannerAdsMgr");
        // the top banners are unused (BannerAdsMgr registers no BannerTop): the scene holds them inactive
        Banner<BannerAdMobTop>(banners, AdPosition.Top, BannerAdmobBase.Size.SmartBanner).SetActive(false);
        Banner<BannerAdMobBottom>(banners, AdPosition.Bottom, BannerAdmobBase.Size.SmartBanner);
        Banner<BannerAdMobRectangle>(banners, AdPosition.Center, BannerAdmobBase.Size.Rectangle);
        global::Build.Go("BannerNendTop", banners, typeof(NendAdBanner), typeof(BannerNendTop)).SetActive(false);
        global::Build.Go("BannerNendBottom", banners, typeof(NendAdBanner), typeof(BannerNendBottom));
        global::Build.Go("BannerNendRectangle", banners, typeof(NendAdBanner), typeof(BannerNendRectangle)).GetComponent<NendAdBanner>().automaticDisplay = false;

        var interstitials = Go<InterstitialAdsMgr>("InterstitialAdsMgr");
        global::Build.Go("InterstitialAdMob", interstitials, typeof(InterstitialAdMob));
        global::Build.Go("InterstitialNend", interstitials, typeof(InterstitialNend));

        // V4VC zones: [0] the continue (TitleScene Play(0)), [1] gems in the shop (ShopScene Play(1))
        global::Build.Set(Go<VideoAdColony>("VideoAdColony").GetComponent<VideoAdColony>(), "AndroidV4VCZoneIDs",
            new[] { "YOUR_ADCOLONY_ANDROID_V4VC_ZONE_ID", "YOUR_ADCOLONY_ANDROID_V4VC_SHOP_ZONE_ID" });
        Go<VideoUnityAds>("VideoUnityAds");
        Go<ElnebexAnalytics>("ElnebexAnalytics");
        Go<ForceWindowed>("ForceWindowed");
        Go<ElnebexGameCenter>("ElnebexGameCenter");
        Go<ElnebexShare>("ElnebexShare");
        Go<PurchaseMgr>("PurchaseMgr");
        Go<AchievementCtrl>("AchievementCtrl");
    }

    static GameObject Go<T>(string name) where T : Component
    {
        return global::Build.Go(name, null, typeof(T));
    }

    static GameObject Banner<T>(GameObject parent, AdPosition position, BannerAdmobBase.Size size) where T : BannerAdmobBase
    {
        var banner = global::Build.Go(typeof(T).Name, parent, typeof(T)).GetComponent<T>();
        global::Build.Set(banner, "BANNER_POS", position);
        global::Build.Set(banner, "SIZE", size);
        return banner.gameObject;
    }
}

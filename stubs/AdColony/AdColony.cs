// Stands in for the AdColony Unity SDK 2.x (static class AdColony): zones configured by Configure are available
// while the device is online; a shown video (plain or V4VC) starts, then finishes with success after a fixed time.
using System.Collections.Generic;
using StubSupport;

public class AdColonyAd
{
    public bool iapEnabled;
}

public static class AdColony
{
    const float VideoSeconds = 5.0f;
    const string RewardName = "reward";
    const int RewardAmount = 1;

    public delegate void VideoStartedDelegate();
    public delegate void VideoFinishedDelegate(bool ad_was_shown);
    public delegate void VideoFinishedWithInfoDelegate(AdColonyAd ad_shown);
    public delegate void V4VCResultDelegate(bool success, string name, int amount);
    public delegate void AdAvailabilityChangeDelegate(bool available, string zone_id);

    public static VideoStartedDelegate OnVideoStarted;
    public static VideoFinishedDelegate OnVideoFinished;
    public static VideoFinishedWithInfoDelegate OnVideoFinishedWithInfo;
    public static V4VCResultDelegate OnV4VCResult;
    public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

    static readonly HashSet<string> s_Zones = new HashSet<string>();
    static bool s_Playing;

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        s_Zones.Clear();
        s_Zones.UnionWith(zone_ids);
        s_Playing = false;
        SdkRunner.Print("[AdColony] configured " + app_id + " zones " + string.Join(",", zone_ids));
    }

    public static bool IsVideoAvailable(string zone_id)
    {
        return !s_Playing && s_Zones.Contains(zone_id) && SdkRunner.Online;
    }

    public static bool IsV4VCAvailable(string zone_id)
    {
        return IsVideoAvailable(zone_id);
    }

    public static bool ShowVideoAd(string zone_id)
    {
        return Play(zone_id, false);
    }

    /// <summary>
    /// popup_result is ignored here; in AdColony it chooses whether a popup reports the reward.
    /// </summary>
    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        return Play(zone_id, true);
    }

    public static bool OfferV4VC(bool popup_result, string zone_id)
    {
        return Play(zone_id, true);
    }

    static bool Play(string zone_id, bool v4vc)
    {
        if (!IsVideoAvailable(zone_id))
        {
            return false;
        }
        s_Playing = true;
        SdkRunner.Print("[AdColony] video shown (" + zone_id + (v4vc ? ", V4VC" : "") + ")");
        SdkRunner.Raise(OnVideoStarted, h => h());
        // Here each video finishes after VideoSeconds, shown and rewarded; in AdColony a video can
        // end unshown or unrewarded and report false.
        SdkRunner.After(VideoSeconds, () =>
        {
            s_Playing = false;
            SdkRunner.Print("[AdColony] video finished (" + zone_id + ")");
            AdColonyAd ad = new AdColonyAd();
            SdkRunner.Raise(OnVideoFinished, h => h(true));
            SdkRunner.Raise(OnVideoFinishedWithInfo, h => h(ad));
            if (v4vc)
            {
                SdkRunner.Raise(OnV4VCResult, h => h(true, RewardName, RewardAmount));
            }
        });
        return true;
    }
}

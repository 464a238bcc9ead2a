// The purchase and video-ad rules: the store takes no payment unless a test approves it; no video ads offline.
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and disposes it afterwards, so Dispose puts
/// FakeStore.Approve back to false even when a test fails.
/// </summary>
public class PurchaseRules : IDisposable
{
    // The persistent managers as the Boot scene holds them, run until the store has answered.
    static PurchaseMgr Boot()
    {
        // Only UserData and PurchaseMgr are created on a reset engine, then frames run until the
        // store is ready.
        EngineDriver.Reset();
        new GameObject("UserData").AddComponent<UserData>();
        PurchaseMgr mgr = new GameObject("PurchaseMgr").AddComponent<PurchaseMgr>();
        RunUntil(() => mgr.isReady);
        return mgr;
    }

    static void RunUntil(Func<bool> done)
    {
        // Runs at most 120 frames and then asserts the condition, so a store that never answers
        // fails the test instead of hanging.
        for (int i = 0; i < 120 && !done(); i++)
        {
            EngineDriver.Frame();
        }
        Assert.True(done());
    }

    public void Dispose()
    {
        FakeStore.Approve = false;
    }

    [Fact]
    public void AnApprovedStoreGrantsKitsAndSavesThem()
    {
        PurchaseMgr mgr = Boot();
        FakeStore.Approve = true;
        int sent = Analytics.Sent.Count;

        // Each purchase is run to its end before the next starts.
        mgr.Purchase(PurchaseMgr.ItemName.ContinueKit3);
        RunUntil(() => !mgr.isPurchasing);
        mgr.Purchase(PurchaseMgr.ItemName.ContinueKit15);
        RunUntil(() => !mgr.isPurchasing);

        UserData user = SingletonMono<UserData>.I();
        user.Load();
        // Reloaded from the saved data the kits add up to 3 + 15 = 18, with one analytics
        // transaction sent per purchase, the last for continuekit15.
        Assert.Equal(18, user.GetTotalContinueKit());
        Assert.Equal(2, Analytics.Sent.Count - sent);
        Assert.StartsWith("Transaction journey.continuekit15", Analytics.Sent[Analytics.Sent.Count - 1]);
    }

    [Fact]
    public void NoVideoAdsWhenOfflineOrNotAllowed()
    {
        EngineDriver.Reset();
        new GameObject("VideoAdColony").AddComponent<VideoAdColony>();
        new GameObject("VideoUnityAds").AddComponent<VideoUnityAds>();
        EngineDriver.Frame();
        // With ads allowed AdColony is chosen; when not allowed none is.
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.AdColony, new VideoAdsDispatcher(true).adsServiceType);
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.None, new VideoAdsDispatcher(false).adsServiceType);

        // Unreachable network yields None even when ads are allowed, and Play reports false
        // through onVideoFinish; finished.Value throws if the callback never ran.
        EngineDriver.Reachability = NetworkReachability.NotReachable;
        VideoAdsDispatcher offline = new VideoAdsDispatcher(true);
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.None, offline.adsServiceType);
        bool? finished = null;
        offline.onVideoFinish = success => finished = success;
        offline.Play(0);
        Assert.False(finished.Value);
    }
}

// The purchase and video-ad rules: the store takes no payment unless a test approves it; no video ads offline.
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseRules : IDisposable
{
    // The persistent managers as the Boot scene holds them, run until the store has answered.
    static PurchaseMgr Boot()
    {
        EngineDriver.Reset();
        new GameObject("UserData").AddComponent<UserData>();
        PurchaseMgr mgr = new GameObject("PurchaseMgr").AddComponent<PurchaseMgr>();
        RunUntil(() => mgr.isReady);
        return mgr;
    }

    static void RunUntil(Func<bool> done)
    {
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
    public void TheUnpaidStoreRefusesAndNothingIsGranted()
    {
        PurchaseMgr mgr = Boot();
        Assert.NotNull(mgr.GetProductData(PurchaseMgr.ItemName.ContinueKit3));
        Assert.Null(mgr.GetProductData(PurchaseMgr.ItemName.Unknown));

        mgr.Purchase(PurchaseMgr.ItemName.ContinueKit3);
        Assert.True(mgr.isPurchasing);
        RunUntil(() => !mgr.isPurchasing);
        mgr.Purchase(PurchaseMgr.ItemName.NoAds);
        RunUntil(() => !mgr.isPurchasing);
        mgr.Restore();
        Assert.True(mgr.isRestoring);
        RunUntil(() => !mgr.isRestoring);

        Assert.NotEqual(PurchaseMgr.RestoreState.Success, mgr.restoreState);
        UserData user = SingletonMono<UserData>.I();
        user.Load();
        Assert.Equal(0, user.GetTotalContinueKit());
        Assert.False(user.CheckNoAds());
    }

    [Fact]
    public void AnApprovedStoreGrantsKitsAndNoAdsAndSavesThem()
    {
        PurchaseMgr mgr = Boot();
        FakeStore.Approve = true;
        int sent = Analytics.Sent.Count;

        mgr.Purchase(PurchaseMgr.ItemName.ContinueKit3);
        RunUntil(() => !mgr.isPurchasing);
        mgr.Purchase(PurchaseMgr.ItemName.ContinueKit15);
        RunUntil(() => !mgr.isPurchasing);
        mgr.Purchase(PurchaseMgr.ItemName.NoAds);
        RunUntil(() => !mgr.isPurchasing);

        UserData user = SingletonMono<UserData>.I();
        user.Load();
        Assert.Equal(18, user.GetTotalContinueKit());
        Assert.True(user.CheckNoAds());
        Assert.Equal(3, Analytics.Sent.Count - sent);
        Assert.StartsWith("Transaction " + PurchaseMgr.ProductID_NoAds, Analytics.Sent[Analytics.Sent.Count - 1]);
    }

    [Fact]
    public void NoVideoAdsWhenOfflineOrNotAllowed()
    {
        EngineDriver.Reset();
        new GameObject("VideoAdColony").AddComponent<VideoAdColony>();
        new GameObject("VideoUnityAds").AddComponent<VideoUnityAds>();
        EngineDriver.Frame();
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.AdColony, new VideoAdsDispatcher(true).adsServiceType);
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.None, new VideoAdsDispatcher(false).adsServiceType);

        EngineDriver.Reachability = NetworkReachability.NotReachable;
        VideoAdsDispatcher offline = new VideoAdsDispatcher(true);
        Assert.Equal(VideoAdsDispatcher.AdsServiceType.None, offline.adsServiceType);
        bool? finished = null;
        offline.onVideoFinish = success => finished = success;
        offline.Play(0);
        Assert.False(finished.Value);
    }
}

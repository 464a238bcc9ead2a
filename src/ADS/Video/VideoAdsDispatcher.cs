/*
 * Picks one rewarded-video service when the object is built and routes Play to it. The finish
 * result always comes back through onVideoFinish. The constructor checks AdColony first, at zone
 * index 0, and Unity Ads second; with no network or no permission the choice stays None.
 */
using UnityEngine;

// ビデオ広告の振り分け（AdColonyのV4VC か UnityAds）
public class VideoAdsDispatcher
{
	public enum AdsServiceType
	{
		None,
		AdColony,
		UnityAds,
	}

	AdsServiceType m_AdsServiceType = AdsServiceType.None;
	public AdsServiceType adsServiceType {
		get { return m_AdsServiceType; }
	}

	// 視聴終了（true:最後まで見た）
	public System.Action<bool> onVideoFinish = null;

	/// <param name="isAllowed">ビデオ広告を見せてよいか</param>
	public VideoAdsDispatcher(bool isAllowed)
	{
		if (!isAllowed || Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}

		if (IsAdColonyReady(0)) {
			m_AdsServiceType = AdsServiceType.AdColony;
		}
		else if (IsUnityAdsReady()) {
			m_AdsServiceType = AdsServiceType.UnityAds;
		}
	}

	/// <param name="index">AdColonyのV4VC ZoneID配列のIndex</param>
	public void Play(int index)
	{
		// Readiness is checked again at play time, because the choice was made only from zone 0
		// when the object was built.
		if (m_AdsServiceType == AdsServiceType.AdColony && IsAdColonyReady(index)) {
			VideoAdColony.Delegate_OnVideoV4VCFinished = OnAdColonyFinished;
			SingletonMono<VideoAdColony>.I().PlayV4VC(index);
		}
		else if (m_AdsServiceType != AdsServiceType.None && IsUnityAdsReady()) {
			SingletonMono<VideoUnityAds>.I().PlayVideoRewarded(Finish);
		}
		else {
			Debug.Log("VideoAds not available");
			// Callers still get a callback, with false, so they never wait for a video that will
			// not play.
			Finish(false);
		}
	}

	static bool IsAdColonyReady(int index)
	{
		VideoAdColony adColony = SingletonMono<VideoAdColony>.I();
		return adColony != null && adColony.IsV4VCAvailable(index);
	}

	static bool IsUnityAdsReady()
	{
		VideoUnityAds unityAds = SingletonMono<VideoUnityAds>.I();
		return unityAds != null && unityAds.IsRewardedReady();
	}

	void OnAdColonyFinished(bool success)
	{
		// Clearing the static delegate stops a later AdColony finish from reaching this dispatcher
		// again.
		VideoAdColony.Delegate_OnVideoV4VCFinished = null;
		Finish(success);
	}

	void Finish(bool success)
	{
		if (onVideoFinish != null) {
			onVideoFinish(success);
		}
	}
}

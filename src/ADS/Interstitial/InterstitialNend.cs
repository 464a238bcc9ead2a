/*
 * Wraps the nend interstitial for one Android spot in a singleton that lasts across scenes.
 * Request registers the handlers once and starts a load, and Show plays the ad only after the load
 * handler has reported success. The show and click handlers maintain isClosed, so callers can poll
 * it while the ad is on screen.
 */
using NendUnityPlugin.AD;
using NendUnityPlugin.Common;
using UnityEngine;

public class InterstitialNend : SingletonMono<InterstitialNend>
{
	[SerializeField]
	string AndroidApiKey = "YOUR_NEND_ANDROID_API_KEY";
	[SerializeField]
	string AndroidSpotId = "YOUR_NEND_ANDROID_SPOT_ID";

	/// <summary>
	/// Starts true, so isClosed reads true before any ad has been shown.
	/// </summary>
	bool m_IsClose = true;
	public bool isClosed {
		get { return m_IsClose; }
	}

	bool m_IsLoaded = false;
	public bool isLoaded {
		get { return m_IsLoaded; }
	}

	NendAdInterstitial m_Ad = null;

	void Awake()
	{
		// このクラスのインスタンスが他に無いかチェック
		if (this != Instance) {
			// 他に存在するならGameObjectを破棄する
			DestroyOnAwake();
			// Returning here keeps the duplicate from being marked DontDestroyOnLoad.
			return;
		}

		// Sceneをまたいでも破棄しない
		DontDestroyOnLoad(gameObject);
	}

	public void Request()
	{
		// 広告IDがNULLだったら表示しない
		if (string.IsNullOrEmpty(AndroidSpotId) || AndroidSpotId == "unused") {
			return;
		}

		// The handlers are added only on the first call, so later Requests reload without
		// attaching the same handler twice.
		if (m_Ad == null) {
			m_Ad = NendAdInterstitial.Instance;
			m_Ad.AdLoaded += OnFinishLoadInterstitialAd;
			m_Ad.AdShown += OnShowInterstitialAd;
			m_Ad.AdClicked += OnClickInterstitialAd;
		}

		m_Ad.Load(AndroidApiKey, AndroidSpotId);
	}

	// 表示
	public void Show()
	{
		if (!m_IsLoaded) {
			Debug.Log("nend Interstitial is not ready yet.");
			return;
		}

		m_Ad.Show(AndroidSpotId);
	}

	void OnFinishLoadInterstitialAd(object sender, NendAdInterstitialLoadEventArgs args)
	{
		// Load results for other spot ids leave m_IsLoaded unchanged.
		if (args.SpotId != AndroidSpotId) {
			return;
		}
		// A failed load sets the flag back to false, so Show refuses until a later load succeeds.
		m_IsLoaded = (args.StatusCode == NendAdInterstitialStatusCode.SUCCESS);
	}

	void OnShowInterstitialAd(object sender, NendAdInterstitialShowEventArgs args)
	{
		if (args.SpotId == AndroidSpotId && args.ShowResult == NendAdInterstitialShowResult.AD_SHOW_SUCCESS) {
			m_IsClose = false;
		}
	}

	void OnClickInterstitialAd(object sender, NendAdInterstitialClickEventArgs args)
	{
		// 閉じる・ダウンロード・終了のいずれでも広告は畳まれる
		if (args.SpotId == AndroidSpotId && args.ClickType != NendAdInterstitialClickType.INFORMATION) {
			m_IsClose = true;
		}
	}
}

/*
 * Loads and shows one AdMob interstitial at a time, using the ad unit for the current platform.
 * Request builds a new ad and starts loading it, and Show displays it only once it is loaded and
 * marks it open. The closed event marks it closed and calls Request again, so the next ad loads
 * right away. Hide destroys the ad, after which isLoaded is false and Show does nothing until
 * Request is called.
 */
using GoogleMobileAds.Api;
using UnityEngine;
using System;

public class InterstitialAdMob : SingletonMono<InterstitialAdMob>
{
	private InterstitialAd m_Interstitial;

	[SerializeField]
	string AndroidInterstitialId = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
	[SerializeField]
	string iOSInterstitialId = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";

	bool m_IsClose = true;
	public bool isClosed {
		get { return m_IsClose; }
	}

	void Awake()
	{
		// このクラスのインスタンスが他に無いかチェック
		if (this != Instance) {
			// 他に存在するならGameObjectを破棄する
			DestroyOnAwake();
			return;
		}

		// Sceneをまたいでも破棄しない
		DontDestroyOnLoad(gameObject);
	}


	public void Request()
	{
		string ID = Application.platform == RuntimePlatform.IPhonePlayer ? iOSInterstitialId : AndroidInterstitialId;

		// 広告IDがNULLだったら表示しない
		if (string.IsNullOrEmpty(ID) || ID=="unused") {
			return;
		}

		// The previous ad is destroyed only while m_IsClose is true, meaning none has been shown
		// since the last close.
		if (m_IsClose && m_Interstitial != null) {
			m_Interstitial.Destroy();
		}

		// Initialize an InterstitialAd.
		m_Interstitial = new InterstitialAd(ID);

		m_Interstitial.AdLoaded += HandleInterstitialLoaded;
		m_Interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		m_Interstitial.AdOpened += HandleInterstitialOpened;
		m_Interstitial.AdClosing += HandleInterstitialClosing;
		m_Interstitial.AdClosed += HandleInterstitialClosed;
		m_Interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
		
		// Load an interstitial ad
		m_Interstitial.LoadAd(createAdRequest());
	}

	public bool isLoaded {
		get { 
			if (m_Interstitial == null) {
				return false;
			}
			return m_Interstitial.IsLoaded ();
		}
	}

	// 表示
	public void Show()
	{
		// 広告IDがNULLだったら表示しない
		if (m_Interstitial == null) {
			return;
		}

		if (m_Interstitial.IsLoaded()) {
			m_Interstitial.Show();
			// Cleared here and set again only by the closed handler, so isClosed stays false while
			// the ad is on screen.
			m_IsClose = false;
		} else {
			Debug.Log("AdMob Interstitial is not ready yet.");
		}
	}

	// 非表示
	public void Hide()
	{
		// 広告IDがNULLだったら表示しない
		if (m_Interstitial == null) {
			return;
		}

		m_Interstitial.Destroy();
		m_Interstitial = null;
	}

	// Returns an ad request with custom ad targeting.
	private AdRequest createAdRequest()
	{
		return new AdRequest.Builder()
			.AddTestDevice("SIMULATOR")
			.Build();
	}

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
	}

    void HandleInterstitialClosing(object sender, System.EventArgs args)
    {
    }

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		// Set before Request so that Request destroys the ad that just closed before creating the
		// next one.
		m_IsClose = true;

		// 再度リクエスト
		Request();
	}
	
	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
	}
}

/*
 * Picks one interstitial network at startup, nend for Japanese devices and AdMob otherwise,
 * destroys the other network's child object, and requests the first ad in Start. Show counts calls
 * and, at fixed counts, shows either an interstitial or a video from AdColony or Unity Ads chosen
 * at random by weight. The loaded and closed queries forward to the chosen network's singleton.
 */
using UnityEngine;

public class InterstitialAdsMgr : SingletonMono<InterstitialAdsMgr>
{
	enum InterstitialType
	{
		AdMob,
		Nend,
	}

	InterstitialType m_Type;

	int m_ShowCnt = 0;

	[SerializeField]
	int InterstitialPlayTimesByResult = 3;
	[SerializeField]
	int VideoPlayTimesByResult = 6;
	[SerializeField]
	int AdColonyPlayRate = 10;
	[SerializeField]
	int UnityAdsPlayRate = 10;
	
	public bool isLoadedInterstitial {
		get {
			switch (m_Type) {
			case InterstitialType.AdMob:
				return SingletonMono<InterstitialAdMob>.I().isLoaded;
			case InterstitialType.Nend:
				return SingletonMono<InterstitialNend>.I().isLoaded;
			}

			return false;
		}
	}

	void Awake()
	{
		// このクラスのインスタンスが他に無いかチェック
		if (null != Instance && this != Instance) {
			// 他に存在するならGameObjectを破棄する
			if (gameObject != null) {
				DestroyImmediate(gameObject);
			}
			DestroyImmediate(this);
			return;
		}

		// Sceneをまたいでも破棄しない
		DontDestroyOnLoad(gameObject);

		if (Application.systemLanguage == SystemLanguage.Japanese) {
			// nendを使用
			m_Type = InterstitialType.Nend;

			// AdMob削除
			InterstitialAdMob adMob = GetComponentInChildren<InterstitialAdMob>();
			DestroyImmediate(adMob.gameObject);
		}
		else {
			// AdMobを使用
			m_Type = InterstitialType.AdMob;

			// Nend削除
			InterstitialNend ad = GetComponentInChildren<InterstitialNend>();
			DestroyImmediate(ad.gameObject);
		}
	}

	void Start()
	{
		switch (m_Type) {
		case InterstitialType.AdMob:
			SingletonMono<InterstitialAdMob>.I().Request();
			break;
		case InterstitialType.Nend:
			SingletonMono<InterstitialNend>.I().Request();
			break;
		}
	}

	void Update()
	{
	
	}

	public void Show()
	{
		// With the defaults, calls 1, 2, 4 and 5 show nothing, call 3 shows an interstitial, and
		// call 6 plays a video and resets the count, so the cycle repeats every six calls.
		m_ShowCnt ++;

		// 通常インターステーシャル
		if (m_ShowCnt == InterstitialPlayTimesByResult) {
			ShowInterstitial();
		}
		// ビデオ広告
		else if (m_ShowCnt == VideoPlayTimesByResult) {
			m_ShowCnt = 0;
			
			// レート
			int rate = AdColonyPlayRate + UnityAdsPlayRate;
			
			// 今回を入れて広告割合を含んでいるか
			int rnd = Random.Range (0, rate);
			rate -= AdColonyPlayRate;
			
			// With both rates at 10, rnd runs from 0 to 19 and rate becomes 10, so rnd 10 to 19
			// plays AdColony and 0 to 9 plays Unity Ads; AdColony's share is AdColonyPlayRate over
			// the sum.
			if (rate <= rnd) {
				PlayAdColony ();
			}
			else {
				PlayUnityAds ();
			}
		}
	}

	// 表示
	public void ShowInterstitial()
	{
		switch (m_Type) {
		case InterstitialType.AdMob:
			SingletonMono<InterstitialAdMob>.I().Show();
			break;
		case InterstitialType.Nend:
			SingletonMono<InterstitialNend>.I().Show();
			break;
		}
	}

	// 表示を畳んだか
	public bool IsClosedIntersticial()
	{
		switch (m_Type) {
		case InterstitialType.AdMob:
			return SingletonMono<InterstitialAdMob>.I().isClosed;
		case InterstitialType.Nend:
			return SingletonMono<InterstitialNend>.I().isClosed;
		}

		return true;
	}

	void	PlayAdColony() {
		// Always plays the first configured video zone.
		SingletonMono<VideoAdColony>.I().PlayVideo(0);
	}

	void PlayUnityAds() {
		SingletonMono<VideoUnityAds>.I().PlayVideoSimple(null);
	}
}

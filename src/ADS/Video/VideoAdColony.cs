/*
 * Sets up AdColony with the platform's app ID and zone lists, then plays plain video or V4VC ads
 * by index into those lists. Start picks the iOS or Android settings, subscribes to AdColony's
 * events and configures every zone in one call. Callers learn of starts, finishes and V4VC results
 * through the static delegates, which any caller may set.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoAdColony : SingletonMono<VideoAdColony>
{
	[SerializeField]
	string AndroidAppID = "YOUR_ADCOLONY_ANDROID_APP_ID";
	[SerializeField]
	string[] AndroidVideoZoneIDs = { "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID" };
	[SerializeField]
	string[] AndroidV4VCZoneIDs	= { "YOUR_ADCOLONY_ANDROID_V4VC_ZONE_ID" };

	[SerializeField]
	string iOSAppID = "YOUR_ADCOLONY_IOS_APP_ID";
	[SerializeField]
	string[] iOSVideoZoneIDs = { "YOUR_ADCOLONY_IOS_VIDEO_ZONE_ID" };
	[SerializeField]
	string[] iOSV4VCZoneIDs = { "YOUR_ADCOLONY_IOS_V4VC_ZONE_ID" };

	/// <summary>
	/// These stay empty until Start copies the platform's serialized values, so availability checks
	/// made before Start fail with an index error.
	/// </summary>
	string m_AppID = string.Empty;
	List<string> m_VideoZoneIDs = new List<string>();
	List<string> m_V4VCZoneIDs = new List<string>();

	// AdColonyのビデオ広告表示開始デリゲート
	public delegate void VideoStartedDelegate();
	/// <summary>
	/// Static, so one subscriber is shared across scenes and instances; each handler below checks
	/// for null before calling it.
	/// </summary>
	public static VideoStartedDelegate Delegate_VideoStarted = null;
	// AdColonyのビデオ広告視聴完了デリゲート
	public delegate void VideoFinishedDelegate();
	public static VideoFinishedDelegate Delegate_OnVideoFinished = null;
	// AdColonyのビデオ広告視聴完了デリゲート（V4VC）
	public delegate void VideoFinishedV4VCDelegate(bool success);
	public static VideoFinishedV4VCDelegate Delegate_OnVideoV4VCFinished = null;

	void Awake() {
		// このクラスのインスタンスが他に無いかチェック
		if (this != Instance) {
			// 他に存在するならGameObjectを破棄する
			DestroyOnAwake();
			return;
		}

		// Sceneをまたいでも破棄しない
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start()
	{
		// AdColonyのデリゲートを登録
		AdColony.OnVideoStarted += OnVideoStarted;
		AdColony.OnVideoFinished += OnVideoFinished;
		AdColony.OnVideoFinishedWithInfo += OnVideoFinishedWithInfo;
		AdColony.OnV4VCResult += OnV4VCResult;
		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChange;

		// 参考URL https://github.com/AdColony/AdColonyUnity/wiki#AdColonyManager
		// AdColony.Application.version:It is recommended that version numbers follow the convention: "CFBundleShortVersionString.CFBundleVersion.buildNumber" (e.g. 1.1.1).
		string app_version = Application.version;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			m_AppID = iOSAppID;
			m_VideoZoneIDs = new List<string>(iOSVideoZoneIDs);
			m_V4VCZoneIDs = new List<string>(iOSV4VCZoneIDs);
		} else {
			m_AppID = AndroidAppID;
			m_VideoZoneIDs = new List<string>(AndroidVideoZoneIDs);
			m_V4VCZoneIDs = new List<string>(AndroidV4VCZoneIDs);
		}

		// Video and V4VC zones are configured together, with video zones first.
		List<string> allZoneIDs = new List<string>();
		allZoneIDs.AddRange(m_VideoZoneIDs);
		allZoneIDs.AddRange(m_V4VCZoneIDs);
		
		AdColony.Configure(app_version, m_AppID, allZoneIDs.ToArray());
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// ビデオ広告再生可能チェック
	/// </summary>
	/// <param name="index">判定する広告のZoneID配列のIndex</param>
	/// <returns></returns>
	public bool IsVideoAvailable(int index) {
		// Valid indices run from 0 to Count - 1. With one configured zone, index 1 logs an error
		// and returns false without asking AdColony.
		if (index < 0 || m_VideoZoneIDs.Count <= index) {
			Debug.LogError("PlayVideo Index Error");
			return false;
		}
		string ZoneID = m_VideoZoneIDs[index];
		return AdColony.IsVideoAvailable(ZoneID);
	}

	/// <summary>
	/// v4vc再生可能チェック
	/// </summary>
	/// <param name="index">判定する広告のZoneID配列のIndex</param>
	/// <returns></returns>
	public bool IsV4VCAvailable(int index) {
		if (index < 0 || m_V4VCZoneIDs.Count <= index) {
			Debug.LogError("PlayV4VC Index Error");
			return false;
		}
		string ZoneID = m_V4VCZoneIDs[index];
		return AdColony.IsV4VCAvailable(ZoneID);
	}

	/// <summary>
	/// ビデオ広告再生開始
	/// </summary>
	/// <param name="index">判定する広告のZoneID配列のIndex</param>
	public void PlayVideo(int index) {
		// Checks availability first, so an out-of-range index or an unready zone only logs an
		// error and shows nothing.
		if (IsVideoAvailable(index)) {
			string ZoneID = m_VideoZoneIDs[index];
			AdColony.ShowVideoAd(ZoneID);
		} else {
			Debug.LogError("PlayVideo not Aailable");
		}
	}

	/// <summary>
	///  v4vc再生開始
	/// </summary>
	/// <param name="index">判定する広告のZoneID配列のIndex</param>
	/// <param name="offer_before_play">false:事前にEndCardを表示する, true:事前にEndCardを表示しない</param>
	/// <param name="popup_after">true:ポップアップをすぐに表示する, false:ポップアップを表示しない</param>
	public void PlayV4VC(int index, bool offer_before_play=false, bool popup_after=false) {
		if (IsV4VCAvailable(index)) {
			string ZoneID = m_V4VCZoneIDs[index];
			// offer_before_play selects OfferV4VC, otherwise ShowV4VC is called; popup_after is
			// passed through to either call.
			if (offer_before_play) {
				AdColony.OfferV4VC(popup_after, ZoneID);
			} else {
				AdColony.ShowV4VC(popup_after, ZoneID);
			}
		} else {
			Debug.LogError("PlayV4VC not Aailable");
		}
	}

	// ビデオ広告表示開始
	void OnVideoStarted()
	{
		if (Delegate_VideoStarted != null) {
			Delegate_VideoStarted();
		}
	}

	// ビデオ広告視聴終了
	void OnVideoFinished(bool adWasShown)
	{
		// Fires whether or not the ad was shown, because adWasShown is not passed on.
		if (Delegate_OnVideoFinished != null) {
			Delegate_OnVideoFinished();
		}
	}

	void OnVideoFinishedWithInfo(AdColonyAd ad)
	{
		if (ad.iapEnabled) {
		}
	}

	// V4VC購入完了
	void OnV4VCResult(bool success, string name, int amount)
	{
		// success の動画を見たのか？
		if (Delegate_OnVideoV4VCFinished != null) {
			// Only the success flag reaches the delegate; the name and amount arguments are
			// dropped.
			Delegate_OnVideoV4VCFinished(success);
		}
	}

	void OnAdAvailabilityChange(bool avail, string zoneId)
	{
	}
}

/*
 * Keeps bottom and rectangle banners from one ad network, chosen at startup: nend when the system
 * language is Japanese, AdMob otherwise, and the other network's child objects are destroyed.
 * Show, Hide, Request and Destroy forward to the banner registered for a type and ignore types
 * with no entry. Show and Request first consult a replaceable no-ads check, while Start destroys
 * every banner when UserData's CheckNoAds returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerAdsMgr : SingletonMono<BannerAdsMgr>
{
	/// <summary>
	/// Keys are the nested Type enum, not System.Type; only one of the two dictionaries gets
	/// entries, and neither ever holds BannerTop.
	/// </summary>
	Dictionary<Type, BannerAdmobBase> m_AdMobs = new Dictionary<Type, BannerAdmobBase>();
	Dictionary<Type, BannerNendBase> m_Nends = new Dictionary<Type, BannerNendBase>();

	System.Func<bool> m_CheckNoAdsFunction = CheckNoAdsFunction_Default;
	static bool CheckNoAdsFunction_Default() {
		return false;
	}
	public void SetCheckNoAdsFunction(System.Func<bool> func) {
		m_CheckNoAdsFunction = func;
	}

	/// <summary>
	/// True only when every banner of the active network reports isLoaded. The banner subclasses
	/// also set it on failure, so this means every load attempt has finished. With no banners
	/// registered it returns true.
	/// </summary>
	public bool isLoaded {
		get {
			if (m_AdMobs.Count > 0) {
				foreach (var v in m_AdMobs) {
					if (!v.Value.isLoaded) {
						return false;
					}
				}
				return true;
			} else if (m_Nends.Count > 0) {
				foreach (var v in m_Nends) {
					if (!v.Value.isLoaded) {
						return false;
					}
				}
				return true;
			}

			return true;
		}
	}

	public enum Type
	{
		BannerTop,
		BannerBottom,
		Rectangle,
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
			// nend
			m_Nends.Add(Type.BannerBottom, GetComponentInChildren<BannerNendBottom>());
			m_Nends.Add(Type.Rectangle, GetComponentInChildren<BannerNendRectangle>());
			// AdMob
			BannerAdmobBase adBase = GetComponentInChildren<BannerAdMobTop>();
			adBase = GetComponentInChildren<BannerAdMobBottom>();
			DestroyImmediate(adBase.gameObject);
			adBase = GetComponentInChildren<BannerAdMobRectangle>();
			DestroyImmediate(adBase.gameObject);
		}
		else {
			// AdMob
			m_AdMobs.Add(Type.BannerBottom, GetComponentInChildren<BannerAdMobBottom>());
			m_AdMobs.Add(Type.Rectangle, GetComponentInChildren<BannerAdMobRectangle>());
			foreach (var v in m_AdMobs) {
				// Each AdMob banner is requested at once and then hidden, so it loads in the
				// background and appears only on Show.
				v.Value.Request();
				v.Value.Hide();
			}

			BannerNendBase basee = GetComponentInChildren<BannerNendTop>();
			basee = GetComponentInChildren<BannerNendBottom>();
			DestroyImmediate(basee.gameObject);
			basee = GetComponentInChildren<BannerNendRectangle>();
			DestroyImmediate(basee.gameObject);
		}
	}

	void Start()
	{
		// 課金でバナー広告を非表示
		if (SingletonMono<UserData>.I().CheckNoAds()) {
			// Destroyed banners stay in the dictionaries with their view cleared, so later Show or
			// Hide calls do nothing, while an AdMob Request builds a new view.
			Destroy(Type.BannerTop);
			Destroy(Type.BannerBottom);
			Destroy(Type.Rectangle);
		}
	}

	void Update()
	{
	}

	public void Show(Type type)
	{
		if (m_CheckNoAdsFunction.Invoke()) {
			return;
		}

		if (m_AdMobs.ContainsKey(type)) {
			m_AdMobs[type].Show();
		}
		if (m_Nends.ContainsKey(type)) {
			m_Nends[type].Show();
		}
	}

	public void Hide(Type type)
	{
		if (m_AdMobs.ContainsKey(type)) {
			m_AdMobs[type].Hide();
		}
		if (m_Nends.ContainsKey(type)) {
			m_Nends[type].Hide();
		}
	}

	public void Request(Type type)
	{
		// Only AdMob banners are requested here; a nend banner starts loading by itself in its own
		// Start.
		if (m_CheckNoAdsFunction.Invoke()) {
			return;
		}

		if (m_AdMobs.ContainsKey(type)) {
			m_AdMobs[type].Request();
		}
	}

	public void Destroy(Type type)
	{
		if (m_AdMobs.ContainsKey(type)) {
			m_AdMobs[type].Destroy();
		}
		if (m_Nends.ContainsKey(type)) {
			m_Nends[type].Destroy();
		}
	}
}

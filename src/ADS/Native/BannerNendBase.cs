/*
 * Wraps the NendAdBanner on the same GameObject. Start subscribes to its events and enables it so
 * it begins loading, and Show, Hide and Destroy forward to it. Each of these wrappers does nothing
 * before Start or after Destroy, because the banner reference is null then. isLoaded starts false
 * and is set by subclasses in their event handlers.
 */
using NendUnityPlugin.AD;
using NendUnityPlugin.Common;
using UnityEngine;
using System;

public class BannerNendBase : MonoBehaviour
{
	// nendのバナー本体
	NendAdBanner m_Banner;
	public bool isLoaded{
		get; protected set;
	}

	void Awake()
	{
		isLoaded = false;
	}

	// Use this for initialization
	void Start () {
		m_Banner = GetComponent<NendAdBanner> ();

		// イベント登録
		m_Banner.AdBacked += OnDismissScreen;
		m_Banner.AdLoaded += OnFinishLoadAd;
		m_Banner.AdClicked += OnClickAd;
		m_Banner.AdReceived += OnReceiveAd;
		m_Banner.AdFailedToReceive += OnFailToReceiveAd;

		// 広告の再生開始
		m_Banner.enabled = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Show()
	{
		if (m_Banner == null) {
			return;
		}

		// 広告の表示する
		m_Banner.Show();
	}

	public void Hide()
	{
		if (m_Banner == null) {
			return;
		}

		// 広告の削除する
		m_Banner.Hide();
	}

	public void Destroy()
	{
		if (m_Banner == null) {
			return;
		}

		m_Banner.Destroy();
		// Cleared so later Show, Hide or Destroy calls return without touching the destroyed
		// banner.
		m_Banner = null;
	}
	
	protected virtual void OnFinishLoadAd(object sender, System.EventArgs args)
	{
	}
	
	protected virtual void OnClickAd(object sender, EventArgs args)
	{
	}
	
	protected virtual void OnReceiveAd(object sender, EventArgs args)
	{
	}
	
	protected virtual void OnFailToReceiveAd(object sender, NendAdErrorEventArgs args)
	{
	}
	
	protected virtual void OnDismissScreen(object sender, EventArgs args)
	{
	}
}

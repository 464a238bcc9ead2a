/*
 * Shows an in-house promotion panel. Show activates it, picks one entry from m_URLs at random by
 * weight, and fades the listed images and texts in. The panel then waits until the user closes it
 * or taps the store button, which opens the Android store page for the picked entry. It then fades
 * out three times faster and deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetroAds : MonoBehaviour
{
	[System.Serializable]
	public class AppUrl
	{
		public Sprite		image;
		public string		android;
		public string		ios;
		public int			weight;	// 出現率
	};

	public			List<AppUrl>		m_URLs = new List<AppUrl>();
	[SerializeField]
	GameObject				m_Content;		//!< メトロポを入れる

	AppUrl					m_Current;

	float 	m_FadeSec	= 1.0f;

	float	m_Alpha;
	[SerializeField]
	List<GameObject>	m_ColorCtrl = new List<GameObject>();

	enum	State {
		Nop,
		FadeIn,
		Wait,
		FadeOut,
	};
	TState<State>	m_State = new TState<State>();


	void	SetAlpha(float a) {
		foreach(var go in m_ColorCtrl) {
			Color c;

			// An Image takes precedence; a Text is faded only on objects without an Image, and
			// anything else is skipped.
			var img = go.GetComponent<UnityEngine.UI.Image>();
			var txt = go.GetComponent<UnityEngine.UI.Text>();
			if (img != null) {
				c = img.color;
				// At a = 1 this overlay reaches only 96/255 opacity, about 0.38.
				if (img.name == "Blackfilter") {
					// REMASTER: Blackfilter 2B2B2B60
					c.a = a * (96.0f / 255.0f);
				}
				else {
					c.a = a;
				}
				img.color = c;
			}
			else if (txt != null) {
				c = txt.color;
				c.a = a;
				txt.color = c;
			}
		}
	}

	void Awake()
	{
		m_Alpha = 0;
		SetAlpha(0);

		m_State.Add(State.Nop, null);
		m_State.Add(State.FadeIn, StateFadeIn);
		m_State.Add(State.Wait, StateWait);
		m_State.Add(State.FadeOut, StateFadeOut);

		m_State.Set(State.Nop);
	}

	void ChangeAds()
	{
		//重み抽出抽選
		int sumWeight = 0;
		foreach (var url in m_URLs) {
			sumWeight += url.weight;
		}

		AppUrl selected = null;
		// Weighted pick. For example, weights 1 and 3 give sumWeight 4: rnd 0 picks the first
		// entry, and rnd 1 to 3 becomes 0 to 2 after subtracting 1 and picks the second. With an
		// empty list or all weights 0, nothing is picked, m_Current becomes null and the sprite is
		// left as it was.
		int rnd = UnityEngine.Random.Range(0, sumWeight);
		foreach (var url in m_URLs) {
			if (rnd < url.weight) {
				selected = url;
				break;
			}
			rnd -= url.weight;
		}

		//現在のページ保存
		m_Current = selected;

		//見た目切り替え
		if (selected != null) {
			m_Content.GetComponent<UnityEngine.UI.Image>().sprite = selected.image;
		}
	}

	// Update is called once per frame
	void Update () {
		m_State.Update (Time.deltaTime);
	}
	
	public	void	Show() {
		gameObject.SetActive (true);

		// 広告更新
		ChangeAds ();

		m_Alpha = 0;
		SetAlpha(0);
		m_State.Set(State.FadeIn);
	}

	public bool isHidden {
		get { return !gameObject.activeSelf; }
	}

	void StateFadeIn()
	{
		switch (m_State.Step) {
		case 0:
			m_Alpha += Time.deltaTime * (1.0f / m_FadeSec);
			if (m_Alpha >= 1.0f) {
				m_Alpha = 1.0f;
				m_State.Set(State.Wait);
			}
			SetAlpha (m_Alpha);
			break;
		}
	}
	
	void StateWait()
	{
	}

	void StateFadeOut()
	{
		switch (m_State.Step) {
		case 0:
			// Fade-out runs three times faster than fade-in, about a third of a second with
			// m_FadeSec 1, and ends only once alpha drops below zero.
			m_Alpha -= Time.deltaTime * (1.0f / m_FadeSec) * 3.0f;
			if (m_Alpha < 0.0f) {
				m_Alpha = 0.0f;
				gameObject.SetActive (false);
				m_State.Set(State.Nop);
			}
			SetAlpha (m_Alpha);
			break;
		}
	}

	public void	OnClickStore() {
		if (m_Current != null) {
			UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=" + m_Current.android);

			m_State.Set(State.FadeOut);
		}
	}

	public void	OnClickClose() {
		// Closing is accepted only after the fade-in has finished.
		if (m_State.Is(State.Wait)) {
			m_State.Set(State.FadeOut);
		}
	}
}

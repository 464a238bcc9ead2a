/*
 * Pages a horizontal strip: the content's children are the pages, and each frame Update eases the
 * content's x toward minus the target page's x, which brings that page to the origin. hIndex is
 * stored as given and clamped when it is read through targetIndex. pageCount is the smaller of
 * horizontalPages and the child count, so nothing moves until horizontalPages is set.
 */
using UnityEngine;

// ページ（コンテンツの子）を横に並べ、1ページずつスナップするスクロールビュー
// hIndex は目標のページ。コンテンツはそこへスライドし、currentIndex は中央に最も近いページを返す
// Next/Previous はページ送りのボタン（スワイプの代わりにホストが登録する）
public class ScrollSnapSelector : MonoBehaviour
{
	const float SNAP_SPEED = 10.0f;		// 1秒あたりに詰める割合
	const float STABLE_DISTANCE = 0.5f;

	[SerializeField] RectTransform m_Content = null;	// 未設定なら最初の子

	int m_HIndex = 0;
	int m_HorizontalPages = 0;

	RectTransform content
	{
		get {
			if( m_Content == null && transform.childCount > 0 ){
				m_Content = transform.GetChild(0) as RectTransform;
			}
			return m_Content;
		}
	}

	public int horizontalPages
	{
		get { return m_HorizontalPages; }
		set { m_HorizontalPages = value; }
	}

	public int hIndex
	{
		get { return m_HIndex; }
		set { m_HIndex = value; }
	}

	int targetIndex
	{
		// For example, 3 pages and hIndex 7 give 2, and hIndex -1 gives 0; with no pages, Min
		// gives -1 and Max lifts it to 0.
		get { return Mathf.Max(0, Mathf.Min(m_HIndex, pageCount - 1)); }
	}

	int pageCount
	{
		get { return content == null ? 0 : Mathf.Min(m_HorizontalPages, content.childCount); }
	}

	float PageX( int index )
	{
		return ((RectTransform)content.GetChild(index)).anchoredPosition.x;
	}

	float TargetX()
	{
		return -PageX(targetIndex);
	}

	// 中央に最も近いページ
	public int currentIndex
	{
		get {
			int nearest = 0;
			float best = float.MaxValue;
			for( int i=0; i<pageCount; ++i ){
				float d = Mathf.Abs(PageX(i) + content.anchoredPosition.x);
				if( d < best ){
					best = d;
					nearest = i;
				}
			}
			return nearest;
		}
	}

	public ShopItem currentIndexObject
	{
		get { return GetContentsObjectByIndex(currentIndex); }
	}

	public ShopItem GetContentsObjectByIndex( int index )
	{
		if( index < 0 || index >= pageCount ){
			return null;
		}
		return content.GetChild(index).GetComponent<ShopItem>();
	}

	public bool isStabled
	{
		get { return pageCount == 0 || Mathf.Abs(content.anchoredPosition.x - TargetX()) < STABLE_DISTANCE; }
	}

	// 目標のページをすぐに表示する
	public void ResetView()
	{
		if( pageCount > 0 ){
			SetContentX(TargetX());
		}
	}

	// 次のページへ
	public void Next()
	{
		m_HIndex = Mathf.Min(targetIndex + 1, Mathf.Max(0, pageCount - 1));
	}

	// 前のページへ
	public void Previous()
	{
		m_HIndex = Mathf.Max(targetIndex - 1, 0);
	}

	void SetContentX( float x )
	{
		Vector2 pos = content.anchoredPosition;
		pos.x = x;
		content.anchoredPosition = pos;
	}

	void Update()
	{
		if( pageCount == 0 ){
			return;
		}
		float x = content.anchoredPosition.x;
		float target = TargetX();
		// Each frame closes a share of the gap. With deltaTime 0.016 the share is 0.16, so x 0
		// heading for -300 moves to -48. A long frame caps the share at 1, and once within 0.5 the
		// x is set exactly to the target.
		SetContentX(isStabled ? target : x + (target - x) * Mathf.Min(1.0f, Time.deltaTime * SNAP_SPEED));
	}
}

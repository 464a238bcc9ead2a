using UnityEngine;

// A horizontal scroll view of pages (the children of its content) that snaps to one page at a time.
// hIndex is the page aimed at; the content slides there and currentIndex follows the page nearest the centre.
public class ScrollSnapSelector : MonoBehaviour
{
    const float SNAP_SPEED = 10.0f;     // share of the way covered in a second
    const float STABLE_DISTANCE = 0.5f;

    [SerializeField] RectTransform m_Content = null;    // none: the first child

    int m_HIndex = 0;
    int m_HorizontalPages = 0;

    RectTransform content
    {
        get
        {
            if (m_Content == null && transform.childCount > 0)
            {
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
        get { return Mathf.Max(0, Mathf.Min(m_HIndex, pageCount - 1)); }
    }

    int pageCount
    {
        get { return content == null ? 0 : Mathf.Min(m_HorizontalPages, content.childCount); }
    }

    float PageX(int index)
    {
        return ((RectTransform)content.GetChild(index)).anchoredPosition.x;
    }

    float TargetX()
    {
        return pageCount == 0 ? content.anchoredPosition.x : -PageX(targetIndex);
    }

    // the page nearest the centre
    public int currentIndex
    {
        get
        {
            int nearest = 0;
            float best = float.MaxValue;
            for (int i = 0; i < pageCount; i++)
            {
                float d = Mathf.Abs(PageX(i) + content.anchoredPosition.x);
                if (d < best)
                {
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

    public ShopItem GetContentsObjectByIndex(int index)
    {
        if (index < 0 || index >= pageCount)
        {
            return null;
        }
        return content.GetChild(index).GetComponent<ShopItem>();
    }

    public bool isStabled
    {
        get { return pageCount == 0 || Mathf.Abs(content.anchoredPosition.x - TargetX()) < STABLE_DISTANCE; }
    }

    // shows the aimed page at once
    public void ResetView()
    {
        if (pageCount > 0)
        {
            SetContentX(TargetX());
        }
    }

    // browsing: the next or previous page
    public void Next()
    {
        m_HIndex = Mathf.Min(targetIndex + 1, Mathf.Max(0, pageCount - 1));
    }

    public void Previous()
    {
        m_HIndex = Mathf.Max(targetIndex - 1, 0);
    }

    void SetContentX(float x)
    {
        Vector2 pos = content.anchoredPosition;
        pos.x = x;
        content.anchoredPosition = pos;
    }

    void Update()
    {
        if (pageCount == 0)
        {
            return;
        }
        float x = content.anchoredPosition.x;
        float target = TargetX();
        SetContentX(isStabled ? target : x + (target - x) * Mathf.Min(1.0f, Time.deltaTime * SNAP_SPEED));
    }
}

using UnityEngine;

public class KitCnt : DispNumMgr
{
    private uint m_ReqPoint = 0;
    public float FONT_SIZE = 64.0f;
    public float FONT_SCALE = 0.5f;


    // Use this for initialization
    void Awake()
    {
        base.Awake();

        // 表示中の数字を再現するためのメンバー
        BASE_FONT_SIZE = this.FONT_SIZE;
        BASE_FONT_SCALE = this.FONT_SCALE;

    }

    // Update is called once per frame
    void Update()
    {
        // The kit count is read from save data every frame, so changes made elsewhere show on the
        // next frame.
        m_ReqPoint = (uint)UserData.savedata.continue_kit;
        base.Update();

        dispPoint(m_ReqPoint);
    }

  
}

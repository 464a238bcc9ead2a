/*
 * Displays the value last passed to SetPoint and redraws it through DispNumMgr on each Update,
 * using the font size and scale set in Awake.
 */
using UnityEngine;

public class PointCnt : DispNumMgr{
    /// <summary>
    /// 現在の足場から獲得できるポイント
    /// </summary>
    uint m_ReqPoint;

    public float FONT_SIZE = 64;

    public float FONT_SCALE = 0.5f;


    void Awake(){
        base.Awake();
        BASE_FONT_SIZE = FONT_SIZE;
        BASE_FONT_SCALE = FONT_SCALE;
    }
    public void SetPoint(uint point){
        m_ReqPoint = point;
    }

    void Update(){
        base.Update();
        dispPoint(m_ReqPoint);
    }
}

/*
 * A number display that redraws the last point value passed to SetPoint on every frame.
 */
using UnityEngine;

public class ClcResultPoint : DispNumMgr
{
    uint m_ReqPoint = 0;

    public ClcResultPoint()
    {
    }

    public void SetPoint( uint point )
    {
        m_ReqPoint = point;
    }

    new void Update()
    {
        base.Update();

        dispPoint( m_ReqPoint );
    }


}

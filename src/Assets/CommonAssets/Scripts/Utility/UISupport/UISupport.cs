using UnityEngine;
using UnityEngine.UI;

public static class UISupport
{
    // turns every canvas's touch input on or off (off while something must not be tapped)
    public static void SetCanvasRaycasterEnable(bool enable)
    {
        foreach (GraphicRaycaster raycaster in Object.FindObjectsOfType<GraphicRaycaster>())
        {
            raycaster.enabled = enable;
        }
    }
}

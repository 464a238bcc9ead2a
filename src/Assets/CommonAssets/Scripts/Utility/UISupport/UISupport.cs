/*
 * Switches the GraphicRaycasters found by FindObjectsOfType on or off together, so UI taps are
 * ignored while they are off.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UISupport
{
    // 全キャンバスのタッチ入力を有効・無効にする（タップさせたくない間は無効）
    public static void SetCanvasRaycasterEnable(bool enable)
    {
        // Raycasters on inactive GameObjects are not returned, so they keep their current state.
        foreach (GraphicRaycaster raycaster in Object.FindObjectsOfType<GraphicRaycaster>())
        {
            raycaster.enabled = enable;
        }
    }
}

/*
 * Sizes the NGUI root so a 960×640 layout fits the current screen, choosing a virtual height from
 * the screen's aspect ratio.
 */
using UnityEngine;

public class MypageNguiSetting
{
    // スクリーン解像度 基本解像度（960 * 640）
    private static readonly Vector2 STD_SCR_SIZE = new Vector2 (960, 640);
    private static readonly float STD_SCR_ASPECT = STD_SCR_SIZE.x / STD_SCR_SIZE.y;

    /// UIRootのサイズ調整
    public static void ResizeScreen ()
    {
        GameObject uiRootObject = GameObject.Find ("UI Root (2D)");
        if (uiRootObject) {
            UIRoot uiRoot = uiRootObject.GetComponent<UIRoot> ();
            // アスペクト比調整
            float sw = Screen.width;
            float sh = Screen.height;
            float sa = sw / sh;
            uiRoot.manualHeight = (int)sh;
            // Screens wider than 3:2 keep a height of 640, and narrower ones scale it up so the
            // width stays 960. Example: 1024×768 gives an aspect of 1.333, a ratio of 0.889 and a
            // manualHeight of 720, and 720 × 1.333 = 960.
            float ratio_aspect = STD_SCR_ASPECT < sa ? 1 : sa / STD_SCR_ASPECT;
            uiRoot.manualHeight = (int)(640 / ratio_aspect);
            DebugUtils.Log ("MypageNguiSetting : ResizeScreen : ui_root.pixelSizeAdjustment : " + uiRoot.pixelSizeAdjustment + "  aspect:" + ratio_aspect);
        }
    }
    
}

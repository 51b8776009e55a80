/*
 * Computes a UI scale from the current screen size against a 960x640 reference and stores it in
 * static fields that the getters return. ResizeScreen must run first, because until then the
 * getters return a unit scale and a ratio of 1. It also sets the manual height of the 'UI Root
 * (2D)' object to the screen height, and does nothing if that object is not found.
 */
using UnityEngine;

public class NguiSetting
{
    private static Vector3 adjust_scale = Vector3.one;
    private static float adjust_aspect_ratio = 1.0f;

    private static readonly Vector2 STD_SCR_SIZE = new Vector2(960, 640);
    private static readonly float STD_SCR_ASPECT = STD_SCR_SIZE.x / STD_SCR_SIZE.y;


    public static void ResizeScreen()
    {
        GameObject uiRootObj = GameObject.Find("UI Root (2D)");
        if (uiRootObj)
        {
            UIRoot uiRoot = uiRootObj.GetComponent<UIRoot>();
            float universalScreenWidth = Screen.width;
            float universalScreenHeight = Screen.height;
            float universalScreenAspect = universalScreenWidth / universalScreenHeight;
            uiRoot.manualHeight = (int)universalScreenHeight;

            // Screens wider than 3:2 keep an aspect of 1, and narrower ones shrink by their aspect
            // over 1.5. For example, 1024x768 (aspect 1.333) gives 0.889, so scale_x =
            // 1024/960*0.889 ≈ 0.948 and scale_y = 768/640*0.889 ≈ 1.067.
            float aspect = STD_SCR_ASPECT < universalScreenAspect ? 1.0f : universalScreenAspect / STD_SCR_ASPECT;
            float scale_x = universalScreenWidth / STD_SCR_SIZE.x * aspect;
            float scale_y = universalScreenHeight / STD_SCR_SIZE.y * aspect;

            adjust_scale.x = scale_x;
            adjust_scale.y = scale_y;
            adjust_aspect_ratio = aspect;

            DebugUtils.Log("ui_root.pixelSizeAdjustment : " + uiRoot.pixelSizeAdjustment);
            DebugUtils.Log("aspect:" + aspect);
            DebugUtils.Log("scale_x:" + scale_x);
            DebugUtils.Log("scale_y:" + scale_y);
        }
    }

    public static Vector3 GetAdjustScale()
    {
        return adjust_scale;
    }

    public static float GetAdjustAspectRatio()
    {
        return adjust_aspect_ratio;
    }

    /// <summary>
    /// Uses the vertical scale on all three axes, which gives a uniform scale.
    /// </summary>
    public static Vector3 GetAdjustScreen()
    {
        return new Vector3(adjust_scale.y, adjust_scale.y, adjust_scale.y);
    }
}

using UnityEngine;

/// <summary>
/// Base of the scene UI managers: the paths of the NGUI root, its camera and the UI frame, and an
/// Awake that fits the frame to the screen.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static readonly string UIROOT_PATH = "UI Root (2D)/";
	public static readonly string UICAMERA_PATH = UIROOT_PATH + "Camera/";
	public static readonly string UIFRAME_PATH = UIROOT_PATH + "Frame/";

	protected virtual void Awake()
	{
		GameObject frame = GameObject.Find(UIFRAME_PATH);
		if (frame != null)
		{
			frame.transform.localScale = NguiSetting.GetAdjustScreen();
		}
	}
}

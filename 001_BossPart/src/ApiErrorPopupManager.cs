/*
 * A scene-wide singleton that shows API error messages in one popup window and hands the shown
 * message back to a caller once the popup's button is pressed. OpenPopup stores the callback and
 * message, then opens the window with OnOpoupButton as its button handler.
 */
using UnityEngine;

public class ApiErrorPopupManager : MonoBehaviour
{
	[SerializeField]
	PopupWindow			errorPopupWindow	= null;

	[SerializeField]
	bool				isCallErrorCallback	= false;

	System.Action<string>		errorCallback	= null;

	static ApiErrorPopupManager instance		= null;

	public static ApiErrorPopupManager Instance { get { return instance; } }

	/// <summary>
	/// Error codes of failures found on the client.
	/// </summary>
	public static class CommonApiError
	{
		public const int Parse = -2;	// 応答を解析できない
	}

	public static bool CanUsePopupWindow
	{
		get
		{
			if (Instance == null)				return false;
			if (Instance.errorPopupWindow == null)		return false;
			
			return true;
		}
	}

	/// <summary>
	/// Runs when the popup button is pressed; the stored callback is cleared whether or not
	/// isCallErrorCallback let it run, so each stored callback fires at most once.
	/// </summary>
	static void OnOpoupButton()
	{
		if (Instance.errorCallback != null)
		{
			if (Instance.isCallErrorCallback)
				Instance.errorCallback(Instance.errorPopupWindow.MessageText);
			Instance.errorCallback = null;
		}
	}
	
	public static bool OpenPopup(int errorCode, string errorMsg, System.Action<string> errorCallback)
	{
		if (!ApiErrorPopupManager.CanUsePopupWindow)
			return false;

		if (errorMsg == null || errorMsg.Length == 0)
			errorMsg = "通信に失敗しました。";

		ApiErrorPopupManager.Instance.errorCallback = errorCallback;
		ApiErrorPopupManager.Instance.errorPopupWindow.MessageText = errorMsg;
		ApiErrorPopupManager.Instance.errorPopupWindow.Open(ApiErrorPopupManager.OnOpoupButton);
		return true;
	}

	void Awake()
	{
		if (instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
	}
}

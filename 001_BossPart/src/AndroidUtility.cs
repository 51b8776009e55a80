using UnityEngine;

/// <summary>
/// Questions to the Android system.
/// </summary>
public static class AndroidUtility
{
	/// <summary>
	/// Whether an application with this package name is installed, asked of the package manager.
	/// </summary>
	public static bool IsInstallApplication(string packageName)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		if (activity == null)
		{
			return false;
		}
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		if (packageManager == null)
		{
			return false;
		}
		AndroidJavaObject intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
		return intent != null;
	}
}

using System;
using UnityEngine;

public class AssetBundleDef : MonoBehaviour
{
	private static string SERVER_PATH = EnvironmentConfig.BundlePackageURL + "/update/BundlePackage";

	private static string PLATFORM_PATH = "/Android";

	public static string UNITY_VERSION_PATH = "/" + AssetBundleSetting.UNITY_VERSION;

	public static readonly string DB_FIlE_NAME = "Y089vNi15OvMbhbmCEY0KVbfv5OvMbhb";

	/// <summary>
	/// Converts dt to UTC and counts whole seconds since 1970-01-01, dropping any fraction; for
	/// example 1970-01-01 00:01:30.9 UTC gives 90.
	/// </summary>
	public static long GetEpochTime(DateTime dt)
	{
		DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		DateTime dateTime = dt;
		dateTime = dateTime.ToUniversalTime();
		TimeSpan timeSpan = dateTime - d;
		return (long)timeSpan.TotalSeconds;
	}

	public static string GetRootURL()
	{
		string result = string.Empty;
		// Joins host, bundle folder, platform and Unity version into a root that always ends in
		// "/", so callers can append a file name directly.
		result = string.Concat(new string[]
		{
			EnvironmentConfig.BundlePackageURL,
			"/update/BundlePackage",
			AssetBundleDef.PLATFORM_PATH,
			AssetBundleDef.UNITY_VERSION_PATH,
			"/"
		});
		return result;
	}

	public static string GetDownloadURL(string file_name, string version = null)
	{
		string result = string.Empty;
		string root_url = AssetBundleDef.GetRootURL();
		BundleVersion.AddBundleVersionPath(ref root_url);
		if (DebugConfig.AssetBundleSetting.is_use_local_path)
		{
			root_url = "file://" + Application.dataPath + "/../BundlePackage" + AssetBundleDef.PLATFORM_PATH + AssetBundleDef.UNITY_VERSION_PATH + "/";
			BundleVersion.AddBundleVersionPath(ref root_url);
		}
		// Only http, https or file roots produce a URL; any other root returns an empty string.
		if (root_url.IndexOf("https://") == 0 || root_url.IndexOf("http://") == 0)
		{
			result = root_url + file_name;
		}
		else if (root_url.IndexOf("file://") == 0)
		{
			result = root_url + file_name;
		}
		return result;
	}
}

/*
 * Holds fixed asset bundle build settings and the paths derived from them.
 */
using UnityEngine;

public static class AssetBundleSetting
{
	/// <summary>
	/// When false, BundleResources maps a file to its folder's bundle rather than a bundle of its
	/// own.
	/// </summary>
	public static readonly bool BUILD_INDIVIDUAL = false;

	private static readonly string APPLICATION_VERSION = "3.2.0";
	public static readonly string BUILD_TARGET_DIRECTORY = "Assets/AssetBundle";
    
	public static readonly string BUILD_VERSION_FILE_NAME = "BuildVersion.txt";
	public static readonly string BUILD_FILE_INFO_NAME = "BuildFileInfo.txt";
	public static readonly string BUILD_GROUP_INFO_NAME = "BuildGroupInfo.txt";
    
	public static readonly string BUILD_RETRY_NAME = "fsP0huer09tegr0eti";

	public static readonly string EXPORT_PATH = "BundlePackage";

	public static readonly string UNITY_VERSION = "5.0";

	public static readonly string BUNDLE_FILE_EXTENSION = ".ab";

	public static string ApplicationVersion
	{
		get
		{
			return APPLICATION_VERSION;
		}
	}

	/// <summary>
	/// Keeps only the digits of the version string, so "3.2.0" becomes 320; a string without digits
	/// would make int.Parse throw.
	/// </summary>
	public static int ApplicationVersionNumber
	{
		get
		{
			var version = string.Empty;
			foreach (var charVersion in ApplicationVersion)
			{
				if (charVersion >= '0' && charVersion <= '9')
				{
					version += charVersion;
				}
			}
			return int.Parse(version);
		}
	}

	public static string AssetBundleDirectory
	{
		get
		{
			// BundleResources builds its bundle and version-file paths under this folder.
			return UnityEngine.Application.persistentDataPath;
		}
	}

	public static string AssetBundleOutputDirectory
	{
		get
		{
			// With the current values this is "BundlePackage/Android/5.0/3.2.0".
			return EXPORT_PATH + "/Android/" + UNITY_VERSION + "/" + ApplicationVersion;
		}
	}
}

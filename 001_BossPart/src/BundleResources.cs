/*
 * Loads assets from bundle files under the persistent data folder, keeping at most one bundle open
 * at a time, and computes MD5 hashes for files. A requested path maps to the bundle named after
 * its folder, since BUILD_INDIVIDUAL is false, and the asset inside it is looked up by file name.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public static class BundleResources
{
	private static string cacheAssetBundleName;

	private static AssetBundle cacheAssetBundle = null;

	private static AssetBundle GetAssetBundle(string assetName)
	{
		string path = null;
        
		// For "Textures/ships/3" the bundle is read from
		// persistentDataPath/BundlePackage/Assets/AssetBundle/Textures/ships.ab.
		path = AssetBundleSetting.AssetBundleDirectory + "/" + AssetBundleSetting.EXPORT_PATH + "/" + AssetBundleSetting.BUILD_TARGET_DIRECTORY + "/" + assetName + AssetBundleSetting.BUNDLE_FILE_EXTENSION;
        
		if (!File.Exists(path))
		{
			return null;
		}
        
		return AssetBundle.LoadFromFile(path);
	}

	private static string FilePathToAssetName(string filePath)
	{
		if (AssetBundleSetting.BUILD_INDIVIDUAL)
		{
			return filePath;
		}
		else
		{
			return Path.GetDirectoryName(filePath);
		}
	}

	private static AssetBundle CacheAssetBundle(string filePath, bool log)
	{
		// The cache is keyed by the full file path, not the bundle name, so two files from the
		// same folder loaded in turn unload and reload that bundle. Unload(false) leaves already
		// loaded assets alive.
		if (filePath != cacheAssetBundleName)
		{
			if (cacheAssetBundle != null)
			{
				cacheAssetBundle.Unload(false);
				cacheAssetBundleName = null;
			}

			var assetName = FilePathToAssetName(filePath);

			var assetBundle = GetAssetBundle(assetName);

			if (assetBundle != null)
			{
				cacheAssetBundle = assetBundle;
				cacheAssetBundleName = filePath;
			}

			return assetBundle;
		}

		return cacheAssetBundle;
	}

	public static bool Exists(string filePath)
	{
		return Load<UnityEngine.Object>(filePath, false) != null;
	}

	public static T Load<T>(string filePath) where T : UnityEngine.Object
	{
		return Load<T>(filePath, true);
	}
    
	private static T Load<T>(string filePath, bool log) where T : UnityEngine.Object
	{
		CacheAssetBundle(filePath, log);
        
		if (cacheAssetBundle == null)
		{
			return null;
		}
        
		var name = Path.GetFileName(filePath);
        
		try
		{
			// A failed cast or load inside the bundle is swallowed and gives null.
			T asset = (T)cacheAssetBundle.LoadAsset(name);
            
			return asset;
		}
		catch
		{
		}

		return null;
	}

	public static T[] LoadAll<T>(string filePath) where T : UnityEngine.Object
	{
		CacheAssetBundle(filePath, true);

		if (cacheAssetBundle == null)
		{
			return null;
		}

		try
		{
			var assets = cacheAssetBundle.LoadAllAssets<T>();

			return assets;
		}
		catch
		{
		}

		return null;
	}
    
	public static string ByteToMD5(byte[] bytes)
	{
		var provider = new MD5CryptoServiceProvider();
        
		var crypto = provider.ComputeHash(bytes);
        
		string text = string.Empty;
        
		foreach (var piece in crypto)
		{
			// Each byte becomes two lowercase hex digits, e.g. 10 gives "0a", so the result is 32
			// characters.
			text += System.Convert.ToString(piece, 16).PadLeft(2, '0');
		}

		return text.PadLeft(32, '0');
	}
    
	public static string FileToMD5(string filePath)
	{
		var bytes = File.ReadAllBytes(filePath);
        
		return ByteToMD5(bytes);
	}

	public static void ClearAssetBundlecache()
	{
		string versionFile = AssetBundleSetting.AssetBundleDirectory + "/" + AssetBundleSetting.BUILD_VERSION_FILE_NAME;
		if (File.Exists(versionFile))
		{
			File.Delete(versionFile);
		}

        // Deleting the version file and the whole bundle folder drops every stored bundle at once.
        string versionDirectory = AssetBundleSetting.AssetBundleDirectory + "/" + AssetBundleSetting.EXPORT_PATH;
		if (Directory.Exists(versionDirectory))
		{
			Directory.Delete(versionDirectory, true);
		}
	}
}

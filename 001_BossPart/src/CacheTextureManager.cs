/*
 * Routes cached-picture calls to named CacheTextureGroup objects in one static dictionary that
 * every caller shares, and supplies the file-name and encryption helpers. Calls without a group
 * name go through Common, which asks CacheTextureGroup.CreateCacheGroup for the common group with
 * fixed limits each time it is read. Counting, clearing and unloading walk every group registered
 * in the dictionary. The hidden object made by Instance survives scene loads, and destroying that
 * object empties the registry.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the groups of downloaded pictures cached as files (CacheTextureGroup); the static calls
/// without a group use the common group. The files are stored encrypted (AES with a 256-bit key).
/// </summary>
public class CacheTextureManager : MonoBehaviour
{
	private const string COMMON_GROUP = "Common";
	/// <summary>
	/// The common group's limits are 50 × 1024 × 1024 = 52,428,800 bytes and 200 files, passed
	/// again on every read of Common.
	/// </summary>
	private const int COMMON_MAX_FILE_SIZE = 50 * 1024 * 1024;
	private const int COMMON_MAX_FILE_COUNT = 200;

	/// <summary>
	/// The 32-byte SHA-256 digest of a fixed string fills an AES-256 key, so the key is the same on
	/// every run and files written in one session decrypt in the next.
	/// </summary>
	private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("CacheTextures"));

	private static CacheTextureManager instance;
	private static Dictionary<string, CacheTextureGroup> groups = new Dictionary<string, CacheTextureGroup>();

	public static CacheTextureManager Instance
	{
		get
		{
			// Unity's overloaded == also treats a destroyed component as null, so a new object is
			// made after the old one has been destroyed.
			if (instance == null)
			{
				instance = new GameObject("CacheTextureManager").AddComponent<CacheTextureManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	private static CacheTextureGroup Common
	{
		// No group is stored here; each read calls CreateCacheGroup with the common name and
		// limits.
		get { return CacheTextureGroup.CreateCacheGroup(COMMON_GROUP, COMMON_MAX_FILE_SIZE, COMMON_MAX_FILE_COUNT); }
	}

	public static int DownloadCount
	{
		get
		{
			int count = 0;
			// Sums over the registered groups only; with none registered the result is 0.
			foreach (var group in groups.Values)
			{
				count += group.DownloadCount;
			}
			return count;
		}
	}

	public static bool ExistsGroup(string groupName)
	{
		// A name registered with a null group counts as absent, so GetGroup gives null for it as
		// it does for an unknown name.
		return groups.ContainsKey(groupName) && groups[groupName] != null;
	}

	public static CacheTextureGroup GetGroup(string groupName)
	{
		return ExistsGroup(groupName) ? groups[groupName] : null;
	}

	public static void AddGroup(string groupName, CacheTextureGroup group)
	{
		// Replaces any group already held under the name.
		groups[groupName] = group;
	}

	public static void SetCapacity(string groupName, int maxFileSize, int maxFileCount)
	{
		// Gets the group through CreateCacheGroup with the new limits, then sets the same limits
		// on the returned group.
		CacheTextureGroup.CreateCacheGroup(groupName, maxFileSize, maxFileCount).SetCapacity(maxFileSize, maxFileCount);
	}

	public static bool ExistsCache(string key)
	{
		return Common.ExistsCache(key);
	}

	public static void LoadTexture(string key, string url, Action<Texture2D> onFinish = null)
	{
		Common.LoadTexture(key, url, onFinish);
	}

	public static Texture2D LoadTextureFromCache(string key)
	{
		return Common.LoadTextureFromCache(key);
	}

	public static void CacheClearAll()
	{
		foreach (var group in groups.Values)
		{
			group.CacheClear();
		}
	}

	public static void CacheClearNonCommon()
	{
		foreach (var pair in groups)
		{
			// Keys are compared with the dictionary's default case-sensitive comparer, so only the
			// exact name "Common" is skipped.
			if (pair.Key != COMMON_GROUP)
			{
				pair.Value.CacheClear();
			}
		}
	}

	public static void Unload()
	{
		foreach (var group in groups.Values)
		{
			group.Unload();
		}
	}

	/// <summary>
	/// A file name for a key (an address, for one): the hex MD5 of the key.
	/// </summary>
	public static string NameConvert(string key)
	{
		// Every key gives 32 lowercase hex characters from the 16 MD5 bytes, so all names have the
		// same length and the same key always maps to the same file.
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key))).ToLowerInvariant();
	}

	/// <summary>
	/// The initialisation vector, then the data encrypted.
	/// </summary>
	public static byte[] EncryptRJ256(byte[] data)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			// A fresh random IV on each call makes the same data encrypt differently every time,
			// so the IV has to travel with the data.
			aes.GenerateIV();
			// With the default PKCS7 padding the body is the data rounded up to the next 16 bytes:
			// 100 bytes become 112, and the result is 16 + 112 = 128 bytes.
			byte[] body = aes.EncryptCbc(data, aes.IV);
			byte[] result = new byte[aes.IV.Length + body.Length];
			aes.IV.CopyTo(result, 0);
			body.CopyTo(result, aes.IV.Length);
			return result;
		}
	}

	public static byte[] DecryptRJ256(byte[] data)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			// BlockSize is 128 bits, so the first 16 bytes are read as the IV and only the rest is
			// decrypted. Input shorter than 16 bytes makes Array.Copy throw, and a wrong length or
			// bad padding makes DecryptCbc throw CryptographicException.
			byte[] iv = new byte[aes.BlockSize / 8];
			Array.Copy(data, iv, iv.Length);
			return aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
		}
	}

	private void OnDestroy()
	{
		// Only the live instance resets the static state; destroying a stray copy leaves the
		// registry as it is.
		if (instance == this)
		{
			instance = null;
			groups.Clear();
		}
	}
}

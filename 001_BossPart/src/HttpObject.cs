using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The device's identity for the server: its UUID (or the game center player id when signed in),
/// the push token, each also in the encrypted or hashed form the server is sent, the user agent and
/// the application version.
/// </summary>
public class HttpObject : MonoBehaviour
{
	private const string PREFS_KEY_UUID = "DeviceUUID";
	// The key of the DES encryption of identifiers (8 bytes).
	private static readonly byte[] DesKey = Encoding.ASCII.GetBytes("DeviceID");

	private string gameCenterPlayerID;
	private string deviceToken;

	private string UUID
	{
		get
		{
			if (!string.IsNullOrEmpty(gameCenterPlayerID))
			{
				return gameCenterPlayerID;
			}
			string uuid = PlayerPrefs.GetString(PREFS_KEY_UUID, string.Empty);
			if (string.IsNullOrEmpty(uuid))
			{
				uuid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(PREFS_KEY_UUID, uuid);
			}
			return uuid;
		}
	}

	public void SetGameCenterPlayerID(string id)
	{
		gameCenterPlayerID = id;
	}

	public void SetDeviceToken(string token)
	{
		deviceToken = token;
	}

	public string GetDeviceToken()
	{
		return deviceToken;
	}

	/// <summary>
	/// 0 while the push token is awaited, 1 when there is one, -1 when there will be none (this
	/// device has no push service).
	/// </summary>
	public int CheckDeviceToken()
	{
		return string.IsNullOrEmpty(deviceToken) ? -1 : 1;
	}

	public string GetDesUUID()
	{
		return DesEncrypt(UUID);
	}

	public string GetHashUUID()
	{
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(UUID))).ToLowerInvariant();
	}

	public string GetDesDeviceToken()
	{
		return string.IsNullOrEmpty(deviceToken) ? string.Empty : DesEncrypt(deviceToken);
	}

	public string GetEncodedGameCenterPlayerID()
	{
		return string.IsNullOrEmpty(gameCenterPlayerID) ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(gameCenterPlayerID));
	}

	public string GetUserAgent()
	{
		return "Mozilla/5.0 (Linux; Android) AppVersion/" + CurrentBundleVersion.GetAppVersion();
	}

	public string GetAppVersion()
	{
		return CurrentBundleVersion.GetAppVersion();
	}

	// DES in CBC mode with the key as the initialisation vector, as Base64.
	private static string DesEncrypt(string text)
	{
		using (DES des = DES.Create())
		{
			des.Key = DesKey;
			return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(text), DesKey));
		}
	}
}

using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The encryption of the values a battle's result is sent with, and of the mission server's
/// answers: AES-256 in CBC mode with PKCS#7 padding, the text as UTF-8, the result as Base64.
/// The server holds the same two key and IV pairs.
/// </summary>
public static class Encryptor
{
	public static readonly string key = "MissionParamKey-0123456789abcdef";
	public static readonly string iv = "MissionParamIV-0";
	public static readonly string key2 = "MissionDataKey-0123456789abcdef!";
	public static readonly string iv2 = "MissionDataIV-01";

	public static string Encrypt(string key, string iv, string text)
	{
		using (Aes aes = Create(key))
		{
			byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(iv));
			return Convert.ToBase64String(data);
		}
	}

	public static string Decrypt(string key, string iv, string text)
	{
		using (Aes aes = Create(key))
		{
			byte[] data = aes.DecryptCbc(Convert.FromBase64String(text), Encoding.UTF8.GetBytes(iv));
			return Encoding.UTF8.GetString(data);
		}
	}

	/// <summary>
	/// Encrypt with the first key and IV.
	/// </summary>
	public static string Encrypt1(string text)
	{
		return Encrypt(key, iv, text);
	}

	private static Aes Create(string key)
	{
		Aes aes = Aes.Create();
		aes.Key = Encoding.UTF8.GetBytes(key);
		return aes;
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads the pictures shown on the menus (character full-size pictures and banners) once
/// and keeps them until Release.
/// </summary>
public class FullSizeImagePoolLoader : BaseSingleton<FullSizeImagePoolLoader>
{
	public Dictionary<string, Texture2D> bannerImageTextureCache = new Dictionary<string, Texture2D>();
	private Dictionary<int, Texture2D> charaImageTextureCache = new Dictionary<int, Texture2D>();

	/// <summary>
	/// Puts the banner at url into bannerImageTextureCache (null when it could not be loaded).
	/// </summary>
	public IEnumerator LoadImageBanner(string url)
	{
		if (bannerImageTextureCache.ContainsKey(url))
		{
			yield break;
		}
		Texture2D texture = null;
		yield return Download(url, result => texture = result);
		bannerImageTextureCache[url] = texture;
	}

	/// <summary>
	/// Gives the character's full-size picture to onLoad (null when it could not be loaded).
	/// </summary>
	public IEnumerator LoadImageFromCache(int charaId, Action<Texture2D> onLoad)
	{
		Texture2D texture;
		if (!charaImageTextureCache.TryGetValue(charaId, out texture))
		{
			yield return Download(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.FullSize, charaId), result => texture = result);
			if (texture != null)
			{
				charaImageTextureCache[charaId] = texture;
			}
		}
		onLoad(texture);
	}

	public void Release()
	{
		bannerImageTextureCache.Clear();
		charaImageTextureCache.Clear();
	}

	private IEnumerator Download(string url, Action<Texture2D> onLoad)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				onLoad(www.texture);
			}
			else
			{
				DebugUtils.LogWarning("FullSizeImagePoolLoader: " + www.error + " " + url);
				onLoad(null);
			}
		}
	}
}

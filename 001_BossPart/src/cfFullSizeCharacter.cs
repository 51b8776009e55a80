using System.Collections;
using UnityEngine;

/// <summary>
/// A character's full-size picture: downloads it from the image host into its texture.
/// </summary>
public class cfFullSizeCharacter : MonoBehaviour
{
	public UITexture CharTexture;

	public bool IsLoadComplete { get; private set; }
	public bool IsLoadError { get; private set; }

	private Coroutine loading;

	/// <summary>
	/// Starts loading the character's picture; IsLoadComplete or IsLoadError tells when it is done.
	/// The potential level's effect has no picture of its own.
	/// </summary>
	public void LoadTexture(int charId, int potentialLv = 0)
	{
		IsLoadComplete = false;
		IsLoadError = false;
		if (loading != null)
		{
			StopCoroutine(loading);
		}
		loading = StartCoroutine(Load(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.FullSize, charId)));
	}

	private IEnumerator Load(string url)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				CharTexture.mainTexture = www.texture;
				IsLoadComplete = true;
			}
			else
			{
				DebugUtils.LogWarning("cfFullSizeCharacter: " + www.error + " " + url);
				IsLoadError = true;
			}
		}
		loading = null;
	}
}

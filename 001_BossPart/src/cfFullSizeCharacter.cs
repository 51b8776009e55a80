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
	/// Callers load while the picture is still hidden, so the image pool loader does the loading.
	/// The potential level's effect has no picture of its own.
	/// </summary>
	public void LoadTexture(int charId, int potentialLv = 0)
	{
		IsLoadComplete = false;
		IsLoadError = false;
		FullSizeImagePoolLoader loader = BaseSingleton<FullSizeImagePoolLoader>.Instance;
		if (loading != null)
		{
			loader.StopCoroutine(loading);
		}
		loading = loader.StartCoroutine(Load(loader, charId));
	}

	private IEnumerator Load(FullSizeImagePoolLoader loader, int charId)
	{
		Texture2D texture = null;
		yield return loader.LoadImageFromCache(charId, result => texture = result);
		if (texture != null)
		{
			CharTexture.mainTexture = texture;
			IsLoadComplete = true;
		}
		else
		{
			IsLoadError = true;
		}
		loading = null;
	}
}

/*
 * A base component for gacha top banner prefabs. CreateBanner loads the prefab named by
 * "banner_name" from Prefabs/Gacha/, instantiates it hidden under the given parent, and runs its
 * SetData coroutine. Subclasses override SetData to read more fields before they call this base.
 * The base SetData takes the banner texture from an asset bundle when one exists, and otherwise
 * from ImageHostURL through a URL-keyed cache in GachaManager or a fresh download. onFinish
 * receives this banner when loading ends, or null when the prefab cannot be loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
/// <summary>
/// バナーの基底
/// </summary>
public class GachaPage_TopBannerBase : MonoBehaviour
{

	#region 変数

	// バナープレハブ格納先
	private static readonly string GACHA_PREFAB_PATH = "Prefabs/Gacha/";

	// jsonキー
	private static readonly string JSON_BANNER_IMAGE_PATH = "banner_image_path";
	private static readonly string JSON_BANNER_NAME = "banner_name";


	#region View
	[SerializeField]
	private GameObject renderObject = null;

	[SerializeField]
	private UITexture bannerTexture = null;

	[SerializeField]
	private GameObject crewRateButton = null;
	#endregion // View

	/// <summary>
	/// Set only through WebviewUrl, whose setter shows crewRateButton only when a URL is given.
	/// </summary>
	private string webviewUrl = null; //!< クルーレートで使用するwebview先のurl

	#endregion // 変数

	#region プロパティ
	/// <summary>
	/// クルーレートボタン取得用
	/// </summary>
	public GameObject CrewRateButton
	{
		get
		{
			return crewRateButton;
		}
	}

	/// <summary>
	/// Webviewのurl
	/// </summary>
	public string WebviewUrl
	{
		set
		{
			webviewUrl = value;

			if (webviewUrl == null)
			{
				crewRateButton.SetActive(false);
			}
			else
			{
				crewRateButton.SetActive(true);
			}
		}
	}

	#endregion // プロパティ


	#region プレハブ作成
	/// <summary>
	/// バナーを生成する
	/// </summary>
	/// <param name="parent">親オブジェクト</param>
	/// <param name="data">データ</param>
	/// <param name="onFinish">終了時</param>
	/// <returns></returns>
	public static IEnumerator CreateBanner(GameObject parent, Dictionary<string, object> data, Action<GachaPage_TopBannerBase> onFinish)
	{
		string prefabName = data.GetObject<string>(JSON_BANNER_NAME);

		yield return CreateBanner(parent, prefabName, data, onFinish);
	}

	/// <summary>
	/// 指定のプレハブのバナーを生成する
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="prefabName"></param>
	/// <param name="data"></param>
	/// <param name="onFinish"></param>
	/// <returns></returns>
	public static IEnumerator CreateBanner(GameObject parent, string prefabName, Dictionary<string, object> data, Action<GachaPage_TopBannerBase> onFinish)
	{
		// The load path is GACHA_PREFAB_PATH plus the name, so a name "X" becomes
		// "Prefabs/Gacha/X".
		GameObject obj = ResourceLoader.Load<GameObject>(GachaPage_TopBannerBase.GACHA_PREFAB_PATH + prefabName, true, false);
		if (obj == null)
		{
			Debug.LogError("GachaPage_TopBanner : Error prefab is null. prefabName : " + prefabName);
			// A missing prefab still calls onFinish, with null, so a caller waiting on the
			// callback is not left hanging.
			onFinish.Invoke(null);
			yield break;
		}

		obj = Instantiate(obj);

		GachaPage_TopBannerBase banner = obj.GetComponent<GachaPage_TopBannerBase>();

		// Hidden right after instantiation so it is not drawn before its texture and data are set.
		// Callers reveal it with SetRenderActive(true).
		banner.SetRenderActive(false);

		banner.transform.SetParent(parent.transform);

		banner.transform.localScale = Vector3.one;

		banner.transform.localPosition = Vector3.zero;

		// The coroutine runs on the new banner's own MonoBehaviour rather than on the caller.
		yield return banner.StartCoroutine(banner.SetData(data, onFinish));
	}
	#endregion // プレハブ作成

	#region データ設定

	/// <summary>
	/// データ設定
	/// </summary>
	/// <param name="data">apiから取得したデータ</param>
	/// <param name="onFinish">終了時</param>
	/// <returns></returns>
	protected virtual IEnumerator SetData(Dictionary<string, object> data, Action<GachaPage_TopBannerBase> onFinish)
	{

		if (data.ContainsKey(JSON_BANNER_IMAGE_PATH))
		{
			string bannerPath = data.GetObject<string>(JSON_BANNER_IMAGE_PATH);

			// Check Bundle
			string abName = Path.GetDirectoryName(bannerPath);
			// The bundle lookup name is the directory plus the file name without its extension.
			// For example, "a/b/c.png" gives the directory "a/b" and the name "a/b/c".
			string fileName = abName + "/" + Path.GetFileNameWithoutExtension(bannerPath);

			if (BundleResources.Exists(fileName))
			{
				Texture2D banner = ResourceLoader.Load<Texture2D>(fileName, ResourceLoader.LoadType.Bundle);

				if (banner != null)
				{
					bannerTexture.mainTexture = banner;

					// A bundle hit finishes here and skips both the cache and the download.
					onFinish.Invoke(this);
					yield break;
				}
			}

			// In the fallback, the cache is keyed by the full URL, so banners that share an image
			// path share one texture.
			string texturePath = EnvironmentConfig.ImageHostURL + "/" + bannerPath;

			if (GachaManager.BannerTextureCache.ContainsKey(texturePath))
			{
				bannerTexture.mainTexture = GachaManager.BannerTextureCache[texturePath];
			}
			else
			{

				using (WWW www = new WWW(texturePath))
				{
					yield return www;
					// A failed download leaves the texture unchanged but still reaches onFinish
					// below.
					if (www.error == null || www.error.Length == 0)
					{
						bannerTexture.mainTexture = www.texture;
						if (!GachaManager.BannerTextureCache.ContainsKey(www.url))
						{
							GachaManager.BannerTextureCache.Add(www.url, www.texture);
						}
					}
				}
			}
		}

		onFinish.Invoke(this);

		yield return null;
	}


	#endregion // データ設定

	#region 処理

	/// <summary>
	/// ガチャのバナー表示オブジェクト
	/// </summary>
	/// <param name="flag"></param>
	public void SetRenderActive(bool flag)
	{
		renderObject.SetActive(flag);
	}

	#endregion // 処理

	#region ボタン


	/// <summary>
	/// クルーレート遷移ボタンが押された
	/// </summary>
	public void OnCrewRateButton()
	{
		GachaManager.MoveWebviewPage(webviewUrl);
	}

	#endregion // ボタン

	/// <summary>
	/// タブが開かれたか
	/// </summary>
	/// <param name="active"></param>
	public virtual void OnActiveTab(bool active)
	{

	}
}

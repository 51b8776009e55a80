/*
 * Abstract base for character card UI. Subclasses fill in character info through both abstract
 * UpdateCharaInfo overloads. The base class downloads a full-size character picture into
 * chara_image and shows a rarity stamp on StampTex.
 */
using UnityEngine;
using System.Collections;

public abstract class CharTemplateUI : MonoBehaviour {
	public UITexture chara_image = new UITexture();
	public UITexture icon_chara_image = new UITexture();
	public UITexture StampTex;

	public abstract void UpdateCharaInfo(int chara_id);

	public abstract void UpdateCharaInfo (int chara_id, GachaResultModel.GachaResultDetail result = null);

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// キャラクター画像のロードを行う
	/// </summary>
	/// <param name="CharId">Character id.</param>
	public IEnumerator LoadCharaImage(int CharId,System.Action callback = null)
	{
		yield return new WaitForEndOfFrame();
		// For id 1203 the URL becomes ImageHostURL + "/character/fullsize/1203.png".
		string ImagePath = EnvironmentConfig.ImageHostURL+"/character/fullsize/"+CharId+".png";
		using(WWW www = new WWW(ImagePath))
		{	
			yield return www;
			// On any download error the texture is set to null rather than keeping the previous
			// character's image.
			if(string.IsNullOrEmpty(www.error))
			{
				this.chara_image.mainTexture = (Texture)www.texture;
			}
			else
			{
				this.chara_image.mainTexture = (Texture)null;
			}
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.2f);
		//アセットバンドルは外しとく
		System.GC.WaitForPendingFinalizers();
		// After the WWW is disposed, a forced collection and UnloadUnusedAssets free the replaced
		// texture. The callback runs only after this cleanup and one more frame.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return new WaitForEndOfFrame();
		if(callback != null)
		{
			callback();
		}
	}

	public void ChangeStamp(int rarity = 1)
	{
		string StampPrefix = "Stamp_";
		// Rarities 3 to 6 map to the suffixes r, s, ss and u, so rarity 5 loads
		// "Textures/Gacha/Stamp_ss". Any other value, including the default 1, hides the stamp.
		switch(rarity)
		{
		case 3: 
			StampTex.mainTexture = BundleResource.Load("Textures/Gacha/" + StampPrefix + "r") as Texture2D;
			StampTex.gameObject.SetActive(true);
			break;
		case 4: 
			StampTex.mainTexture = BundleResource.Load("Textures/Gacha/" + StampPrefix + "s") as Texture2D;
			StampTex.gameObject.SetActive(true);
			break;
		case 5: 
			StampTex.mainTexture = BundleResource.Load("Textures/Gacha/" + StampPrefix + "ss") as Texture2D;
			StampTex.gameObject.SetActive(true);
			break;
		case 6: 
			StampTex.mainTexture = BundleResource.Load("Textures/Gacha/" + StampPrefix + "u") as Texture2D;
			StampTex.gameObject.SetActive(true);
			break;
		default :
			this.StampTex.gameObject.SetActive(false);
			break;
		}
	}
}

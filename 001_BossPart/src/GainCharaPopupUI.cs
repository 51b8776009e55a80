/*
 * Loads the icon texture for the given character id from its asset path and shows it in the popup
 * texture.
 */
using UnityEngine;

public class GainCharaPopupUI : MonoBehaviour
{
	public UITexture chara_image;

	public void LoadCharaImage(int chara_id)
	{
		Texture2D mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, chara_id), true, false);
		this.chara_image.mainTexture = mainTexture;
	}
}

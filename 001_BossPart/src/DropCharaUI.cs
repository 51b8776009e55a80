/*
 * Fills a drop entry that must be drop category 5. The character is looked up by item id in the
 * master list, its name is shown, the description is cleared and its icon is loaded; any other
 * category throws.
 */
using System;
using UnityEngine;

public class DropCharaUI : MonoBehaviour
{
	public UILabel chara_name_lbl;

	public UILabel chara_desc_lbl;

	public UITexture chara_img_texture;

	public UISprite rare_sp;

	private MChar chara_data;

	public void SetDataOnUI(IMQuestDrop data)
	{
		// The texture stays hidden until LoadImages assigns an icon.
		this.chara_img_texture.enabled = false;
		switch (data.DropCategory)
		{
		case 5:
		{
			this.chara_data = MasterDataManager.Instance.MCharList.Get(data.ItemId);
			this.chara_name_lbl.text = this.chara_data.Name;
			this.chara_desc_lbl.text = string.Empty;
			this.LoadImages();
			return;
		}
		}
		throw new UnityException("drop category is not character.");
	}

	public void LoadImages()
	{
		// Depends on chara_data having been set by SetDataOnUI.
		this.chara_img_texture.enabled = true;
		string characterTexturePath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, this.chara_data.Id);
		// The loaded icon is instantiated, so this entry holds its own Texture2D copy.
		Texture2D mainTexture = UnityEngine.Object.Instantiate<Texture2D>(ResourceLoader.Load<Texture2D>(characterTexturePath, true, false));
		this.chara_img_texture.mainTexture = mainTexture;
	}
}

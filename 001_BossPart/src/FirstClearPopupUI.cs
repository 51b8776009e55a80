/*
 * Shows the first first-clear reward from a mission result. Category 5 loads a character icon
 * texture; every other category shows a sprite named after the category number, with a caption of
 * a fixed prefix followed by x and the count. An empty reward list leaves the popup untouched.
 */
using UnityEngine;

public class FirstClearPopupUI : MonoBehaviour
{
	public UILabel gained_item_lbl;

	public UILabel item_num_sentence_lbl;

	public UISprite item_image_sp;

	public UITexture chara_image_texture;

	public void SetData(MissionResultModel result_model)
	{
		// Returning before the images are hidden keeps whatever the popup showed before.
		if (result_model.FirstRewards.Count == 0)
		{
			return;
		}
		this.item_image_sp.enabled = false;
		this.chara_image_texture.enabled = false;
		// Only the first reward is displayed; any further rewards are not shown.
		MissionResultModel.FirstRewardData firstRewardData = result_model.FirstRewards[0];
		switch (firstRewardData.Category)
		{
		case 5:
		{
			Texture2D mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, firstRewardData.ItemId), true, false);
			this.chara_image_texture.enabled = true;
			this.chara_image_texture.mainTexture = mainTexture;
			// The caption reads the reward name, x, then the count, e.g. a count of 3 ends in x 3.
			this.item_num_sentence_lbl.text = firstRewardData.Name + " x " + firstRewardData.Count;
			break;
		}
		case 14:
			this.item_image_sp.enabled = true;
			this.item_image_sp.spriteName = firstRewardData.Category.ToString();
			this.item_num_sentence_lbl.text = "クリスタル x " + firstRewardData.Count;
			break;
		case 15:
			this.item_image_sp.enabled = true;
			this.item_image_sp.spriteName = firstRewardData.Category.ToString();
			this.item_num_sentence_lbl.text = "エンブレム x " + firstRewardData.Count;
			break;
		// Categories other than 5, 14 and 15 reach a second switch that gives 11 and 13 their own
		// prefixes and everything else a bare x count.
		default:
			switch (firstRewardData.Category)
			{
			case 11:
				this.item_image_sp.enabled = true;
				this.item_image_sp.spriteName = firstRewardData.Category.ToString();
				this.item_num_sentence_lbl.text = "G x " + firstRewardData.Count;
				break;
			case 13:
				this.item_image_sp.enabled = true;
				this.item_image_sp.spriteName = firstRewardData.Category.ToString();
				this.item_num_sentence_lbl.text = "CP x " + firstRewardData.Count;
				break;
			default:
				this.item_image_sp.enabled = true;
				this.item_image_sp.spriteName = firstRewardData.Category.ToString();
				// Unlisted categories still rely on a sprite named after their number.
				this.item_num_sentence_lbl.text = "x " + firstRewardData.Count;
				break;
			}
			break;
		}
	}
}

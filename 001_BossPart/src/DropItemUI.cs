/*
 * Fills a drop item entry by category. Each known category sets a name and description and shows
 * either a sprite or a texture with a rank star; character drops throw, and unknown categories
 * leave every image hidden.
 */
using UnityEngine;

public class DropItemUI : MonoBehaviour
{
	public UILabel item_name_lbl;

	public UILabel item_desc_lbl;

	public UISprite item_img_sp;

	public UITexture item_img_texture;

	public UISprite rank_sp;

	public void SetDataOnUI(AreaDataModel.DropData data)
	{
		// All images start hidden so that only the one picked by the category shows.
		this.item_img_sp.enabled = false;
		this.item_img_texture.enabled = false;
		this.rank_sp.enabled = false;
		switch (data.DropCategory)
		{
		case (int)ItemCategory.CONSUME_ITEM:
			this.item_name_lbl.text = data.Name;
			this.item_desc_lbl.text = data.Description;
			// Consumables use the item id as the sprite name, with no rank star.
			this.LoadSpImages(data.ItemId.ToString(), 0);
			return;
		case (int)ItemCategory.PARTS:
			this.item_name_lbl.text = data.Parts.Name;
			this.item_desc_lbl.text = data.Parts.PlaceName;
			// Parts load a texture and show a star sprite named from the part's rarity, e.g.
			// star_3.
			this.LaodTextureImage(AssetBundlePath.GetShipPartsTexturePath(data.ItemId), data.Parts.Rarity);
			return;
		case (int)ItemCategory.SHIP_PLAN_PEACE:
			this.item_name_lbl.text = data.ShipPlanPiece.Name;
			this.item_desc_lbl.text = "コンプリートすると飛行挺が入手できます。";
			// Plan pieces use a sprite named 4_ plus the piece number, e.g. 4_2.
			this.LoadSpImages("4_" + data.ShipPlanPiece.PieceNo, 0);
			return;
		case (int)ItemCategory.CHARACTER:
			throw new UnityException("item category is character.");
		case (int)ItemCategory.GOLD:
			this.item_name_lbl.text = "G";
			this.item_desc_lbl.text = "ショップで商品を購入することができます。";
			// Gold, introduce points and CP use the category number itself as the sprite name.
			this.LoadSpImages(data.DropCategory.ToString(), 0);
			return;
		case (int)ItemCategory.INTRODUCE_POINT:
			this.item_name_lbl.text = "紹介Pt";
			this.item_desc_lbl.text = "紹介所で船員を紹介してもらえます。";
			this.LoadSpImages(data.DropCategory.ToString(), 0);
			return;
		case (int)ItemCategory.CP:
			this.item_name_lbl.text = "CP";
			this.item_desc_lbl.text = "船員を強化するのに必要なポイントです。";
			this.LoadSpImages(data.DropCategory.ToString(), 0);
			return;
		default:
			return;
		}
	}

	public void LoadSpImages(string image_name, int rank_num = 0)
	{
		this.item_img_sp.enabled = true;
		this.item_img_sp.spriteName = image_name;
		// A rank of 0 or below hides the star; every call in this class passes 0.
		this.rank_sp.enabled = (rank_num > 0);
		if (rank_num > 0)
		{
			this.rank_sp.spriteName = "star_" + rank_num;
		}
	}

	public void LaodTextureImage(string path, int rank_num)
	{
		Texture2D mainTexture = ResourceLoader.Load<Texture2D>(path, true, false);
		this.item_img_texture.enabled = true;
		this.item_img_texture.mainTexture = mainTexture;
		// Unlike LoadSpImages, this always shows the star, even at rarity 0 (star_0).
		this.rank_sp.enabled = true;
		this.rank_sp.spriteName = "star_" + rank_num;
	}
}

/*
 * Fills one drop slot on the result screen from an IMQuestDrop. SetDataOnUI first hides the
 * sprite, the texture and the number label, and shows the label again for drop categories 11 and
 * 12. LoadImage then turns on the sprite or the texture and picks the image by DropCategory.
 */
using UnityEngine;

public class ResultDopItemUI : MonoBehaviour {
    public UISprite item_img_sp;
    public UITexture item_img_texture;
    public UISprite rare_img;
    public UISprite base_img;
    public UILabel price_num_label;

    public void SetDataOnUI(IMQuestDrop data)
    {
        item_img_sp.enabled = false;
        item_img_texture.enabled = false;
        price_num_label.enabled = false;

        // ContainsTarget checks the category against this array, so only categories 11 and 12 show
        // the number label.
        int[] list = { 11, 12 };

        if (list.ContainsTarget(data.DropCategory))
        {
            price_num_label.enabled = true;
            //価格は設計図ID
            price_num_label.text = data.ItemId.ToString();
        }
        LoadImage(data);
    }

    public void LoadImage(IMQuestDrop data)
    {
        // Category 2 loads a parts texture by ItemId. Category 4 builds the sprite name "4_" plus
        // the piece number, so piece 3 gives "4_3". Any category without its own case uses its
        // number as the sprite name, so category 7 shows sprite "7".
        switch (data.DropCategory)
        {
            case 1:
                item_img_sp.enabled = true;
                item_img_sp.spriteName = "2002";
                break;
            case 2://装備品
                item_img_texture.enabled = true;
                Texture2D img = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetShipPartsTexturePath(data.ItemId));
                item_img_texture.mainTexture = img;
                break;
            case 4://かけら系アイテム
                item_img_sp.enabled = true;
                item_img_sp.spriteName = "4_"+data.ShipPlanPiece.PieceNo;
                break;
            default:
                item_img_sp.enabled = true;
                item_img_sp.spriteName = data.DropCategory.ToString();
                break;
        }
        // The rarity badge shows only for Rank above 1, so ranks 0 and 1 hide it.
        rare_img.enabled = data.Rank > 1 ? true : false;
    }

}

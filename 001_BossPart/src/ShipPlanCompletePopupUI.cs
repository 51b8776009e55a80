/*
 * Shows the item built from a completed ship plan. SetData returns at once when the result has no
 * ShipCompReward; otherwise it hides the notice label first. For a ship, it writes the ship's name
 * into the sentence and loads the ship texture. For parts, it writes the part name, loads the
 * parts texture into the same ship_image, resizes that widget to the texture's pixel size and
 * shows the notice label. Any other category changes nothing apart from hiding the notice.
 */
using UnityEngine;

public class ShipPlanCompletePopupUI : MonoBehaviour {
    public UILabel ship_name_sentence_lbl;
    public UILabel notice_lbl;
    public UITexture ship_image;
    public UISprite ItemSprite;
    public UITexture parts_image;
    public GameObject imageBase;

    public UILabel plan_completed_label;

    public void SetData(MissionResultModel result_model)
    {
        if (result_model.ShipCompReward == null)
            return;

        notice_lbl.enabled = false;

        MissionResultModel.ShipCompRewardData data = result_model.ShipCompReward;
        //船の場合
        if (data.Category == (int)ItemCategory.SHIP)
        {
            ship_name_sentence_lbl.text = "設計図をもとに「"+ data.Ship.Name  +"」を造船しました";
            Texture2D image = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetShipTexturePath(data.ItemId));
            ship_image.mainTexture = image;
        }else if (data.Category == (int)ItemCategory.PARTS)
        {
            ship_name_sentence_lbl.text = "設計図をもとに「"+ data.Parts.Name +"」を造船しました";
            Texture2D image = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetShipPartsTexturePath(data.ItemId));
            ship_image.mainTexture = image;
            ship_image.SetDimensions(image.width,image.height);

            notice_lbl.enabled = true;
        }

    }
}

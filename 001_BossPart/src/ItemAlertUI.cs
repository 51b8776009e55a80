/*
 * Popup shown when a result's limit break is already at its ceiling and an item is given instead.
 * Show fills the message from the result and activates the object. A click hides it and raises
 * OnHide so the caller can carry on.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class ItemAlertUI : MonoBehaviour
{
    public UILabel ItemLabel;
    public UISprite EmblemSprite;
    public UILabel EmblemLable;
    public UILabel AlertLabel;
    private string textTemplate = "※{{name}}は限界突破の上限に達している為\n代わりにアイテムが付与されます。";
    public event Action OnHide;

    public void UpdateInfo(int chara_id, GachaResultModel.GachaResultDetail result)
    {
        string charaName = result.name;
        // Puts the character name in place of the {{name}} placeholder.
        string label = this.textTemplate.Replace ("{{name}}", charaName);
        this.AlertLabel.text = label;
		string item_name = result.item_container.name;
        this.ItemLabel.text = item_name;

        int emblem = result.emblem;
        // The emblem row appears only when the result carries at least one emblem.
        if (emblem > 0) {
			item_name = item_name + "\nエンブレム x " + emblem + " を獲得しました！！\n";
			EmblemLable.gameObject.SetActive (true);
			EmblemSprite.gameObject.SetActive (true);
            EmblemLable.text = "エンブレム x " + emblem;
        } else {
			EmblemLable.gameObject.SetActive (false);
			EmblemSprite.gameObject.SetActive (false);
        }
    }

    void OnClick()
    {
        this.gameObject.SetActive (false);
        // OnHide fires after the object is deactivated; with no subscribers, the click just hides
        // the popup.
        if(this.OnHide != null) {
            this.OnHide();
        }
    }
    
    public void Show(int chara_id, GachaResultModel.GachaResultDetail result)
    {
        this.UpdateInfo (chara_id, result);
        this.gameObject.SetActive (true);
    }
    
    public void Show(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> item)
    {
        this.Show (item.Item1, item.Item2);
    }

}

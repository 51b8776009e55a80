/*
 * Popup announcing a limit break. UpdateInfo writes the character name and the new max level from
 * after_limit_break into the template, shows the emblem row when the result qualifies and moves
 * the text to fit. Show fills and activates the popup, and a click hides it and raises OnHide.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class LimitBreakAlertUI : MonoBehaviour
{
    public UILabel TextLabel;
    public UISprite EmblemSprite;
    public UILabel EmblemLable;
    private string textTemplate = "{{name}}の最大Lvが[ffde00]{{lv}}[-]に上がりました！！";
    public event Action OnHide;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void UpdateInfo(int chara_id, GachaResultModel.GachaResultDetail result)
    {
        string name = result.name;
        int emblem = result.emblem;
		// The [ffde00] and [-] tags are NGUI color markup, so only the level number is colored.
		string label = this.textTemplate.Replace ("{{name}}", name).Replace("{{lv}}", result.after_limit_break.max_lv.ToString());
        this.TextLabel.text = label;

        // The emblem row needs an emblem count above zero and rarity 3 or more. With the row, the
        // text sits at y -20; without it, at -40. For example, emblem 2 at rarity 2 hides the row
        // and uses -40.
        if (emblem > 0 && result.rarity >= 3) {
			EmblemSprite.gameObject.SetActive (true);
			EmblemLable.gameObject.SetActive (true);
            EmblemLable.text = "エンブレム × " + emblem  + "を獲得しました！！";
            var pos = TextLabel.transform.localPosition;
            pos.y = -20f;
            TextLabel.transform.localPosition = pos;
        } else {
			EmblemSprite.gameObject.SetActive (false);
			EmblemLable.gameObject.SetActive (false);
            var pos = TextLabel.transform.localPosition;
            pos.y = -40f;
            TextLabel.transform.localPosition = pos;
        }
    }
    
    void OnClick()
    {
        this.gameObject.SetActive (false);
        if(this.OnHide != null) {
            this.OnHide();
        }
    }

    public void Show(int Chara, GachaResultModel.GachaResultDetail result)
    {
        this.UpdateInfo (Chara, result);
        this.gameObject.SetActive (true);
    }
    
    public void Show(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> item)
    {
        this.Show (item.Item1, item.Item2);
    }
}

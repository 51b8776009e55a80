/*
 * Shows one modal pop-up for an item, limit-break or bonus result. Each show method fills its
 * alert's content, records it as alertObject and calls showPopUp. showPopUp turns on the backdrop
 * and the input collider, stores the open and close callbacks, and plays the open animation.
 * onPopUpCollider plays the close animation, after which the alert and backdrop are hidden and the
 * close callback runs.
 */
using System;
using UnityEngine;
using GachaCharaUtil;

public class GachaResultPopUpManager : MonoBehaviour {
    private enum GachaPopUpType {
        ITEM,
        LVUP,
        BONUS
    }
    public GameObject itemAlertObj, lvUpAlertObj, bonusAlertObj;
    public GameObject popUpBG, popUpCollider;

    public ItemAlertUI itemAlertUI;
    public LimitBreakAlertUI limitBreakAlertUI;
    public UISprite bonusSprite;
    public UILabel bonusLabel;

    /// <summary>
    /// onPopUpCollider and the close completion act on the alert set by the latest show call, so a
    /// show call must come before a close.
    /// </summary>
    private GameObject alertObject;

    private Action onCompleteOpen;
    private Action onCompleteClose;

    void OnEnable() {

    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }

    private void showPopUp(Action onCompleteOpen = null, Action onCompleteClose = null) {
        popUpBG.SetActive(true);
        popUpCollider.SetActive(true);
        // Callbacks from an earlier pop-up are replaced, not queued.
        this.onCompleteOpen = onCompleteOpen;
        this.onCompleteClose = onCompleteClose;

        StartCoroutine(alertObject.animation.PlayWithOptions(GachaManager.GACHA_WINDOW_OPEN, onCompleteOpenAnimation));
    }

    public void showItem(Pair<int, GachaResultModel.GachaResultDetail> item, Action onCompleteOpen = null, Action onCompleteClose = null) {
        alertObject = itemAlertObj;
        itemAlertUI.Show(item);
        showPopUp(onCompleteOpen, onCompleteClose);
    }

    public void showLvUp(Pair<int, GachaResultModel.GachaResultDetail> item, Action onCompleteOpen = null, Action onCompleteClose = null) {
        alertObject = lvUpAlertObj;
        limitBreakAlertUI.Show(item);
        showPopUp(onCompleteOpen, onCompleteClose);
    }

    public void showBonus(GachaResultModel.GachaBonus bonus, Action onCompleteOpen = null, Action onCompleteClose = null) {
        // Categories 11 to 19 take their sprite from the category. Without a unit, the label is
        // the name, with " × " and object_id added when object_id exceeds 1. With a unit, the
        // label is object_id followed by the unit. Other categories take their sprite from
        // object_id and add num when it exceeds 1. Every label ends with a fixed suffix.
        if(bonus.object_category >= 11 && bonus.object_category < 20) {
            bonusSprite.spriteName = string.Format("{0}", bonus.object_category);
            if(string.IsNullOrEmpty(bonus.unit)) {
                bonusLabel.text = bonus.name;
                if(bonus.object_id > 1) {
                    bonusLabel.text += " × " + bonus.object_id;
                }
            } else {
                bonusLabel.text = string.Format("{0}{1}", bonus.object_id, bonus.unit);
            }
        } else {
            bonusSprite.spriteName = bonus.object_id.ToString();
            bonusLabel.text = bonus.name;
            if(bonus.num > 1) {
                bonusLabel.text += " × " + bonus.num;
            }
        }
        bonusLabel.text += "を獲得しました！";
        bonusAlertObj.SetActive(true);
        alertObject = bonusAlertObj;
        showPopUp(onCompleteOpen, onCompleteClose);
    }

    private void onCompleteOpenAnimation() {
        if(onCompleteOpen != null) {
            onCompleteOpen();
        }
    }

    private void onCompleteCloseAnimation() {
        alertObject.SetActive(false);
        popUpBG.SetActive(false);
        if(onCompleteClose != null) {
            onCompleteClose();
        }
    }

    public void onPopUpCollider() {
        // The collider is turned off before the close animation starts, so another tap cannot
        // start a second close. The backdrop stays until the animation completes.
        popUpCollider.SetActive(false);
        StartCoroutine(alertObject.animation.PlayWithOptions(GachaManager.GACHA_WINDOW_CLOSE, onCompleteCloseAnimation));
    }
}

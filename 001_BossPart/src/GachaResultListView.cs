/*
 * Shows one gacha result row. UpdateInfo fills the labels from a (character id, detail) pair and
 * switches between a plain stats layout and a before/after limit-break layout. It also starts a
 * coroutine that loads the character icon and then runs the caller's callback. Tapping the row
 * records its index in static fields and re-activates the single-result scene. When
 * GachaDebugController's static debug flag is on, its rarity replaces the shown one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class GachaResultListView : MonoBehaviour
{
    public UISprite Element;
    public UITexture Icon;
	public UISprite Rarity;
	public UILabel Name;
	public UILabel MaxLv;
	public UILabel HP;
	public UILabel Cost;
	public UILabel Atk;
	public UISprite MaxIcon;
	public UISprite NewIcon;

    public UILabel LvArrow;
    public UILabel HPArrow;
    public UILabel AtkArrow;
    
    public UILabel MaxLv_After;
    public UILabel HP_After;
    public UILabel Atk_After;
    
    public int index;
    protected bool isClickable;

    GachaCharaUtil.Iterator<int, GachaResultModel.GachaResultDetail> CharaData = GachaResult.Instance.CharaIter;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public virtual void UpdateInfo(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> result, Action loadComplete)
    {
        // Rows become tappable once they are filled; OnClick ignores taps before that.
        this.isClickable = true;
        int charaId = result.Item1;
        GachaResultModel.GachaResultDetail data = result.Item2;
        // The icon loads in the background. loadComplete runs only after the texture is set and
        // unused assets are freed.
        StartCoroutine(this.LoadCharaImage(charaId, loadComplete));

        // A limit-break result first shows both columns through updateNewStatus: before values in
        // the main labels, after values in the _After labels. At plus 99 or more, the arrows and
        // after columns are hidden again except the max level pair, and HP, attack and name show
        // the current values, e.g. "name(+99)".
        if (data.IsBreak) {
            bool isMaxPlus = data.plus >= 99;
            this.ChangeNowLabels(true);
            this.ChangeAfterLabels(true);
            this.updateNewStatus(result.Item1, result.Item2);
            if (isMaxPlus) {
                this.ChangeNowLabels(false);
                this.ChangeAfterLabels(false);
                this.MaxLv_After.gameObject.SetActive(true);
                this.LvArrow.gameObject.SetActive (true);
                HP.text = data.hp.ToString();
                Atk.text = data.attack.ToString();
                Name.text = data.name + "(+" + data.plus + ")";
            }
        } else {
            // An ordinary result hides every arrow and after label and shows only the current
            // stats.
            this.ChangeNowLabels(false);
            this.ChangeAfterLabels(false);
            MaxLv.text = data.max_lv.ToString();
            HP.text = data.hp.ToString();
            Atk.text = data.attack.ToString();
            Name.text = data.name + "(+" + data.plus + ")";
        }
        Cost.text = data.cost.ToString();

        int rarity = data.rarity;
        if (GachaDebugController.is_slot_debug) {
            rarity = GachaDebugController.slot_rarity;
        }
        // The sprite name is built from the rarity number; for example, rarity 3 gives
        // "chara_rank03".
        this.Rarity.spriteName = "chara_rank0" + rarity;


        int element = data.element;
        // Indexed by element. Elements 0 and 1 both map to the red icon, 2 to green and 3 to blue,
        // so element must be 0 to 3.
        string[] elementImages = { "type_icon_r", "type_icon_r", "type_icon_g", "type_icon_b" };
        string imageName = elementImages[element];
        this.Element.spriteName = imageName;

        // These icons are only switched on here. NewIcon may be left unassigned, hence the null
        // check.
        if (data.is_max) {
            this.MaxIcon.gameObject.SetActive (true);
        }
        if (data.is_new && this.NewIcon != null) {
            this.NewIcon.gameObject.SetActive (true);
        }
    }
    
    /// <summary>
    /// Overload for callers with nothing to wait for; it passes a null callback.
    /// </summary>
    public virtual void UpdateInfo(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> result)
    {
        this.UpdateInfo (result, null);
    }

    public void ChangeAfterLabels(bool isDraw)
    {
        this.MaxLv_After.gameObject.SetActive(isDraw);
        this.HP_After.gameObject.SetActive(isDraw);
        this.Atk_After.gameObject.SetActive(isDraw);
    }
    
    public void ChangeNowLabels(bool isDraw)
    {
        this.LvArrow.gameObject.SetActive(isDraw);
        this.HPArrow.gameObject.SetActive(isDraw);
        this.AtkArrow.gameObject.SetActive(isDraw);
    }
    
    /// <summary>
    /// Shows the arrows and after columns. The result's new max level, HP and attack go in the
    /// _After labels, and the pre-break values from after_limit_break go in the main labels. The
    /// name reads like "name(+2)→[ffef00](+3)", where the NGUI tag colors the new plus.
    /// </summary>
    public void updateNewStatus(int charaId, GachaResultModel.GachaResultDetail data)
    {
        var LvArrow = this.LvArrow.gameObject;
        LvArrow.SetActive(true);
        var HPArrow = this.HPArrow.gameObject;
        HPArrow.SetActive(true);
        var AtkArrow = this.AtkArrow.gameObject;
        AtkArrow.SetActive(true);
        var MaxLv_After = this.MaxLv_After.gameObject;
        MaxLv_After.SetActive(true);
        var HP_After = this.HP_After.gameObject;
        HP_After.SetActive(true);
        var Atk_After = this.Atk_After.gameObject;
        Atk_After.SetActive(true);
        var limitBreak = data.after_limit_break;
		MaxLv_After.GetComponent<UILabel>().text = data.max_lv.ToString();
        HP_After.GetComponent<UILabel>().text = data.hp.ToString();
        Atk_After.GetComponent<UILabel>().text = data.attack.ToString();
        
        MaxLv.text = limitBreak.before_max_lv.ToString();
        HP.text = limitBreak.before_hp.ToString();
        Atk.text = limitBreak.before_attack.ToString();
        Name.text = data.name + "(+" + limitBreak.before_plus + ")" + "→[ffef00](+" + data.plus + ")";
    }
    public void OnClick()
    {
        // Ignored until UpdateInfo has run.
        if (this.isClickable) {
            GachaResultListController.DestroyFlg = false;
            GachaResultOnceController.view_index = index;
            // Hides scenes_obj_list[2]. Scene [3] is switched off and back on so its OnEnable runs
            // again even if it was already active, which lets it pick up the new view_index.
            GachaManager.instance.scenes_obj_list [2].SetActive (false);
            var obj = GachaManager.instance.scenes_obj_list [3];
            obj.SetActive(false);
            obj.SetActive(true);
        }
    }
    
    
    public IEnumerator LoadCharaImage(int CharId, Action callback = null)
    {
        // Waits for the end of the frame before loading, so the load happens after the frame that
        // called UpdateInfo.
        yield return new WaitForEndOfFrame();
        string path = ImagePathDefine.CHARA_ICON + CharId;
        Texture2D texture = BundleResource.Load(path) as Texture2D;
        this.Icon.mainTexture = texture as Texture;
        
        yield return new WaitForEndOfFrame();
        // After the texture swap, pending finalizers run and a collection is forced so that
        // Resources.UnloadUnusedAssets can release textures that are no longer referenced. Only
        // then is the callback invoked.
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        if (callback != null) {
            callback();
        }

    }
}

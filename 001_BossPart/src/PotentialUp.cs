/*
 * Drives the screen where items are chosen to add potential experience. SetCurrentData snapshots
 * the character's level, experience and the experience needed for that level. InitAfterData copies
 * that snapshot into the after fields, which are exposed through public properties, and
 * UpdateUseItem redraws the sliders and next-level label from them. The item list is built once
 * from master items of type 8, sorted by id and matched one-to-one with the item slots; a size
 * mismatch opens an error popup that returns to the Top scene. The use button is enabled only
 * while the total experience is above zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class PotentialUp : PotentialUIBase
{
    /// <summary>
    /// The master item Type value that selects the items collected by SetPotentialUpItemIdList.
    /// </summary>
    private const int POTENTIAL_UP_ITEM_TYPE = 8;
    private List<int> potentialUpItemIdList;
    private int totalExp;
    private int currentLv;
    private int currentExp;
    private int currentNecessaryExp;
    private int afterLv;
    private int afterExp;
    private int afterNecessaryExp;

    /// <summary>
    /// One panel per potential level up to the cap, filled by SetPotentialBubble.
    /// </summary>
    [SerializeField] private PanelPotentialSkill[] panelPotential = new PanelPotentialSkill[BaseDefine.MAX_POTENTIAL_LV];
    [SerializeField] private UILabel labelCharaLv;
    [SerializeField] private UILabel labelPotentialLv;
    [SerializeField] private UILabel labelNextPotentialLv;
    [SerializeField] private UISlider sliderCurrentExp;
    [SerializeField] private UISlider sliderPlusExp;
    /// <summary>
    /// Not serialized: it must be assigned through the PotentialUpItem property with one entry per
    /// item id before SetPotentialUpItem runs.
    /// </summary>
    private PotentialUpItem[] potentialUpItem;
    [SerializeField] private UIButton useButton;
    [SerializeField] private HoldPressButton infoButton;
    [SerializeField] private Animator popupAnim;
    [SerializeField] private UISprite awakeningFrame;
    [SerializeField] private UILabel labelAwakeningSkillName;
    [SerializeField] private UILabel labelAwakeningSkillLv;
    [SerializeField] private UILabel labelAwakeningSkillCaction;

    public int TotalExp
    {
        get { return totalExp; }
        set 
        {
            // Negative totals are clamped to 0, which also leaves the use button disabled.
            if (value < 0)
            {
                totalExp = 0;
            }
            else
            {
                totalExp = value;
            }
        }
    }

    public int AfterLv
    {
        get { return afterLv; }
        set 
        {
            // Never set below the level captured by SetCurrentData, so with currentLv 2, assigning
            // 1 stores 2.
            if (value < this.currentLv)
            {
                afterLv = this.currentLv;
            }
            else
            { 
                afterLv = value;
            }
        }
    }

    public int AfterExp
    {
        get { return afterExp; }
        set { afterExp = value; }
    }

    public int AfterNecessaryExp
    {
        get { return afterNecessaryExp; }
        set { afterNecessaryExp = value; }
    }

    public PotentialUpItem[] PotentialUpItem
    {
        get { return potentialUpItem; }
        set { potentialUpItem = value; }
    }

    public List<int> PotentialUpItemIdList
    {
        get { return potentialUpItemIdList; }
    }

    private void OnEnable()
    {
        // Each activation discards the earlier selection and restarts from the snapshot, so
        // SetCurrentData must have run first.
        InitAfterData();
        SetSlider();
        // Also resets every slot's selected count to 0.
        SetPotentialUpItem();
        SetButtonState(this.useButton);
    }

    public void SetCurrentData(TUserChar charaInfo)
    {
        this.totalExp = 0;
        this.currentLv = charaInfo.PotentialLv;
        this.currentExp = charaInfo.PotentialExp;
        this.currentNecessaryExp = charaInfo.GetNecessaryExpPotentialLv(charaInfo.PotentialLv);
    }

    private void InitAfterData()
    {
        this.totalExp = 0;
        this.afterLv = this.currentLv;
        this.afterExp = this.currentExp;
        this.afterNecessaryExp = this.currentNecessaryExp;
    }

    public override void InitPage(TUserChar charaInfo, string path)
    {
        SetCurrentData(charaInfo);
        SetChara(charaInfo, path);
        SetSlider();
        SetPotentialUpItem();
        SetButtonState(this.useButton);
        // Forces the use button's idle color to opaque white after its enabled state is set.
        UIButton button = this.useButton.GetComponent<UIButton>();
        button.defaultColor = new Color(1, 1, 1);
        SetActionInfoButton();
        SetPotentialBubble(charaInfo);
    }

    public override void UpdatePage(TUserChar charaInfo)
    {
        SetCurrentData(charaInfo);
        SetChara(charaInfo);
        SetSlider();
        SetPotentialUpItem();
        SetPotentialBubble(charaInfo);
    }

    protected override void SetChara(TUserChar charaInfo, string path)
    {
        base.SetChara(charaInfo, path);

        string typeId = charaInfo.ElementInitial;

        switch (typeId)
        {
            case "r":
                this.chara.spriteBackground.color = ColorDefine.MissionPartyFormationElementRed;
                break;
            case "g":
                this.chara.spriteBackground.color = ColorDefine.MissionPartyFormationElementGreen;
                break;
            case "b":
                this.chara.spriteBackground.color = ColorDefine.MissionPartyFormationElementBlue;
                break;
        }

        this.labelCharaLv.text = charaInfo.Lv.ToString() + "/" + charaInfo.NowMaxLv.ToString();
        // Only this overload adds the current Rank as the release limit; the pathless one used by
        // UpdatePage writes the label without it.
        this.labelPotentialLv.text = charaInfo.PotentialLv.ToString() + "/" + BaseDefine.MAX_POTENTIAL_LV.ToString() + "（現在の解放上限LV" + charaInfo.Rank.ToString() + "）";
    }

    protected override void SetChara(TUserChar charaInfo)
    {
        base.SetChara(charaInfo);
        this.labelPotentialLv.text = charaInfo.PotentialLv.ToString() + "/" + BaseDefine.MAX_POTENTIAL_LV.ToString();
    }
    private void SetSlider()
    {
        this.sliderCurrentExp.gameObject.SetActive(true);
        // Both sliders start at the current fraction, so 40 of 100 gives 0.4; UpdateUseItem later
        // moves only the plus slider.
        this.sliderCurrentExp.value = (float)this.currentExp / (float)this.currentNecessaryExp;
        this.sliderPlusExp.value = (float)this.currentExp / (float)this.currentNecessaryExp;
        this.labelNextPotentialLv.text = "潜在能力LV" + (this.currentLv + 1) + "まで";
    }

    private void SetPotentialUpItemIdList()
    {
        // Built only while the list is null, so master data is scanned once per instance.
        potentialUpItemIdList = new List<int>();

        foreach (MItem mItem in MasterDataManager.Instance.MItemList.Data)
        {
            if (mItem.Type != POTENTIAL_UP_ITEM_TYPE)
            {
                continue;
            }

            // Ids already added are skipped, so duplicate master rows yield one slot.
            if (potentialUpItemIdList.Contains(mItem.Id) != false)
            {
                continue;
            }

            potentialUpItemIdList.Add(mItem.Id);
        }

        // Ascending id order decides slot assignment, with the smallest id going to the first
        // slot.
        potentialUpItemIdList.Sort();
    }

    private void SetPotentialUpItem()
    {
        if (this.potentialUpItemIdList == null)
        {
            SetPotentialUpItemIdList();
        }

        // If the slot count and the id count differ, the popup callback loads Top and no slot is
        // filled.
        if (this.potentialUpItem.Length != potentialUpItemIdList.Count)
        {
            ApiErrorPopupManager.OpenPopup(ApiErrorPopupManager.CommonApiError.Parse, "データ取得に失敗した為\nトップページに戻ります", (string error) =>
            {
                TFSceneManager.LoadScene("Top");
            });
            return;
        }

        for (int i = 0; i < this.potentialUpItem.Length; i++)
        {
            // Slot names are Item_0 plus the 1-based index, so i = 0 finds Item/Item_01.
            this.potentialUpItem[i] = this.transform.Find("Item/" + "Item_0" + (i + 1).ToString()).GetComponent<PotentialUpItem>();
            this.potentialUpItem[i].Id = this.potentialUpItemIdList[i];
            this.potentialUpItem[i].SelectedCount = 0;

            // Unowned items get 0 experience and a count of 0 but still occupy their slot.
            if (BaseSingleton<UserDataManager>.Instance.UserItems.ContainsKey(this.potentialUpItemIdList[i]) != false)
            {
                // 経験値
                this.potentialUpItem[i].CalculateExp = BaseSingleton<UserDataManager>.Instance.UserItems[this.potentialUpItemIdList[i]].Item.Value;
                // 所持数
                this.potentialUpItem[i].PossessionCount = BaseSingleton<UserDataManager>.Instance.UserItems[this.potentialUpItemIdList[i]].Count;
            }
            else
            {
                this.potentialUpItem[i].CalculateExp = 0;
                this.potentialUpItem[i].PossessionCount = 0;
            }

            this.potentialUpItem[i].LabelSelected.text = this.potentialUpItem[i].SelectedCount.ToString();
            this.potentialUpItem[i].LabelPossession.text = this.potentialUpItem[i].PossessionCount.ToString();
        }
    }

    public void UpdateUseItem(TUserChar charaInfo)
    {
        SetButtonState(this.useButton);

        // The current-experience slider stays visible only while the preview remains at the
        // character's level.
        if (this.afterLv == charaInfo.PotentialLv)
        {
            this.sliderCurrentExp.gameObject.SetActive(true);
        }
        else
        {
            this.sliderCurrentExp.gameObject.SetActive(false);
        }

        // The fill uses the requirement of the previewed level, so 30 of 60 gives 0.5; at the cap
        // it is overwritten to 1.
        this.sliderPlusExp.value = (float)this.afterExp / (float)charaInfo.GetNecessaryExpPotentialLv(afterLv);

        // The cap is checked first, so a maxed preview shows the max text.
        if (this.afterLv >= BaseDefine.MAX_POTENTIAL_LV)
        {
            this.labelNextPotentialLv.text = "潜在能力LV MAX";
            this.sliderPlusExp.value = 1;
        }
        else if (this.afterLv >= charaInfo.Rank && this.afterNecessaryExp - this.afterExp <= 0)
        {
            this.labelNextPotentialLv.text = "潜在能力LV" + (this.afterLv + 1) + "まで";
        }
        else
        {
            this.labelNextPotentialLv.text = "潜在能力LV" + (this.afterLv + 1) + "まで";
        }
    }

    /// <summary>
    /// Enabled only when some experience is selected, meaning the total is above 0.
    /// </summary>
    private void SetButtonState(UIButton button)
    {
        if (this.totalExp > 0)
        {
            button.isEnabled = true;
        }
        else
        {
            button.isEnabled = false;
        }
    }

    /// <summary>
    /// Holding the info button sets the animator flag that shows the popup, and releasing clears
    /// it.
    /// </summary>
    private void SetActionInfoButton()
    {
        this.infoButton.SetActionHoldPress(HoldPressInfoButton);
        this.infoButton.SetActionRelease(ReleseInfoButton);
    }

    private void HoldPressInfoButton()
    {
        this.popupAnim.SetBool("buttonPotentialLV_Release", true);
    }

    private void ReleseInfoButton()
    {
        this.popupAnim.SetBool("buttonPotentialLV_Release", false);
    }

    private void SetPotentialBubble(TUserChar charaInfo)
    {
        Color transparent = new Color(1, 1, 1, 0.588f);

        // Every panel is first reset to dimmed silver, then indices below PotentialLv turn gold at
        // full alpha, so PotentialLv 2 gilds panels 0 and 1.
        for (int i = 0; i < this.panelPotential.Length; ++i)
        {
            this.panelPotential[i].SpriteBackground.spriteName = "Frame_Potential_W02";
            this.panelPotential[i].SpriteBackground.color = transparent;
            this.panelPotential[i].SpriteLvText.spriteName = "Text_PotentialLV" + FormatValue(i + 1) + "_Silver";
            // Descriptions are fetched with the 1-based level, i + 1.
            this.panelPotential[i].LabelDescription.text = charaInfo.CharPotential(i + 1).Description;

            if (i < charaInfo.PotentialLv)
            {
                this.panelPotential[i].SpriteBackground.spriteName = "Frame_Potential_G02";
                this.panelPotential[i].SpriteBackground.color = new Color(1, 1, 1);
                this.panelPotential[i].SpriteLvText.spriteName = "Text_PotentialLV" + FormatValue(i + 1) + "_Gold";
            }
        }

        // With an awakening skill, the frame is gold and the level is PotentialLv + 1; without
        // one, the frame is white and only the fallback name is shown.
        if (charaInfo.HasGvgAwakeningSkill == true)
        {
            this.awakeningFrame.spriteName = "Frame_Potential_G02";
            this.labelAwakeningSkillName.text = charaInfo.GvgAwakeningSkill.Name;
            this.labelAwakeningSkillLv.text = "LV" + (charaInfo.PotentialLv + 1).ToString();
            this.labelAwakeningSkillCaction.text = charaInfo.GvgAwakeningSkill.Description;
        }
        else
        {
            this.awakeningFrame.spriteName = "Frame_Potential_W02";
            this.labelAwakeningSkillName.text = "秘奥義を所持してません";
            this.labelAwakeningSkillLv.text = string.Empty;
            this.labelAwakeningSkillCaction.text = string.Empty;
        }
    }
    /// <summary>
    /// Two-digit zero padding for sprite names, so 3 becomes 03.
    /// </summary>
    private string FormatValue(int value)
    {
        return string.Format("{0:D" + 2 + "}", value);
    }
}

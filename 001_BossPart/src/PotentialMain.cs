/*
 * Builds the main potential screen: the character card with level texts, the experience bar toward
 * the next potential level, the awakening-skill block, and four ability rows found by path under
 * the scroll area. InitPage locates the rows, fills everything and resets the scroll. UpdatePage
 * reuses the rows located by InitPage, so InitPage must run first. The build-up button and the
 * notice sprite both follow the comparison of Rank with PotentialLv.
 */
using UnityEngine;

public class PotentialMain : PotentialUIBase
{
    /// <summary>
    /// Sets the row count and the denominator shown in the potential level label.
    /// </summary>
    private const int POTENTIAL_ABILITY_COUNT = 4;

    [SerializeField] private UILabel labelCharaLv;
    [SerializeField] private UISlider sliderCurrentExp;
    [SerializeField] private UILabel labelPotentialLv;
    [SerializeField] private UILabel labelSkillName;
    [SerializeField] private UILabel labelSkillExecuteTime;
    [SerializeField] private UILabel labelSkillEffectedTime;
    [SerializeField] private UILabel labelSkillDescription;
    [SerializeField] private UILabel labelSkillDescription2;
    [SerializeField] private UILabel labelSkillLv;
    [SerializeField] private PotentialAbility[] potentialAbility;
    [SerializeField] private UIButton buildUpButton;
    [SerializeField] private UIButton awakeningInfoButton;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UISprite spriteNotice;

    public override void InitPage(TUserChar charaInfo, string path)
    {
        // Any serialized array is replaced; the slots are filled by the lookups below.
        potentialAbility = new PotentialAbility[POTENTIAL_ABILITY_COUNT];

        for (int i = 0; i < potentialAbility.Length; i++)
        {
            string serial = "Potential_LV" + FormatValue(i + 1);
            // Children are found by name, Potential_LV01 to Potential_LV04, so renaming them in
            // the hierarchy breaks this lookup.
            this.potentialAbility[i] = this.transform.Find("PotentialList/ScrollView/ScrollArea/" + serial).GetComponent<PotentialAbility>();
            this.potentialAbility[i].SetPotentialAbilityList(charaInfo, i);
        }

        SetChara(charaInfo, path);
        SetSlider(charaInfo);
        SetAwakeningSkill(charaInfo);
        SetButtonState(this.buildUpButton, charaInfo);
        UIButton button = this.buildUpButton.GetComponent<UIButton>();
        button.defaultColor = new Color(1, 1, 1);
        SetTextNotice(charaInfo);
        // Moves the list back to drag amount 0,0, so a newly opened page starts at the first row.
        this.scrollView.SetDragAmount(0, 0, false);
    }

    public override void UpdatePage(TUserChar charaInfo)
    {
        // Uses the overload without a path, so the icon, element tint and character level label
        // keep their InitPage values.
        SetChara(charaInfo);
        SetSlider(charaInfo);
        SetAwakeningSkill(charaInfo);

        for (int i = 0; i < potentialAbility.Length; i++)
        {
            this.potentialAbility[i].SetPotentialAbilityList(charaInfo, i);
        }
        SetButtonState(this.buildUpButton, charaInfo);
        SetTextNotice(charaInfo);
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
        // Shows PotentialLv over the four rows, for example 2/4.
        this.labelPotentialLv.text = charaInfo.PotentialLv.ToString() + "/" + POTENTIAL_ABILITY_COUNT.ToString();
    }

    protected override void SetChara(TUserChar charaInfo)
    {
        base.SetChara(charaInfo);
        this.labelPotentialLv.text = charaInfo.PotentialLv.ToString() + "/" + POTENTIAL_ABILITY_COUNT.ToString();
    }

    private void SetSlider(TUserChar charaInfo)
    {
        // Below the cap, the fill is PotentialExp over the experience needed at the current level,
        // so 50 of 200 gives 0.25; at the cap it is full.
        if (charaInfo.PotentialLv < BaseDefine.MAX_POTENTIAL_LV)
        {
            this.sliderCurrentExp.value = (float)charaInfo.PotentialExp / (float)charaInfo.GetNecessaryExpPotentialLv(charaInfo.PotentialLv);
        }
        else
        {
            this.sliderCurrentExp.value = 1;
        }
    }

    private void SetAwakeningSkill(TUserChar charaInfo)
    {
        if (charaInfo.HasGvgAwakeningSkill == true)
        {
            ShowAwakeningSkill(true);

            // The skill level is one above the potential level, so potential 0 looks up the times
            // for skill level 1.
            int skillLv = charaInfo.PotentialLv + 1;

            this.labelSkillName.text = charaInfo.GvgAwakeningSkill.Name;
            this.labelSkillLv.text = skillLv.ToString();
            this.labelSkillExecuteTime.text = charaInfo.GetGvgAwakeningSkillExecuteTime(skillLv).ToString() + "秒";

            // 引数が0の場合は無効
            if (charaInfo.GetGvgAwakeningSkillEffectedTime(skillLv) == 0)
            {
                // An effect time of 0 is shown as -- instead of 0 seconds.
                this.labelSkillEffectedTime.text = "--";
            }
            else
            { 
                this.labelSkillEffectedTime.text = charaInfo.GetGvgAwakeningSkillEffectedTime(skillLv).ToString() + "秒";
            }

            this.labelSkillDescription.text = charaInfo.GvgAwakeningSkill.Description;
        }
        else
        {
            ShowAwakeningSkill(false);
        }
    }

    private void ShowAwakeningSkill(bool active)
    {
        this.labelSkillName.gameObject.SetActive(active);
        this.labelSkillLv.transform.parent.gameObject.SetActive(active);
        this.labelSkillExecuteTime.transform.parent.gameObject.SetActive(active);
        this.labelSkillEffectedTime.transform.parent.gameObject.SetActive(active);
        this.labelSkillDescription.gameObject.SetActive(active);
        this.awakeningInfoButton.gameObject.SetActive(active);
        // The alternate description is the inverse of the skill block and is visible only when the
        // character has no awakening skill.
        this.labelSkillDescription2.gameObject.SetActive(!active);
    }

    public void SetButtonState(UIButton button, TUserChar charaInfo)
    {
        // Enabled only while Rank exceeds PotentialLv, meaning a rank-unlocked level is still
        // unreleased; equal values disable it.
        if (charaInfo.Rank > charaInfo.PotentialLv)
        {
            button.isEnabled = true;
        }
        else
        {
            button.isEnabled = false;
        }
    }

    private void SetTextNotice(TUserChar charaInfo)
    {
        // Max level is checked first, so a maxed character shows the max text even though Rank no
        // longer exceeds PotentialLv.
        if (charaInfo.PotentialLv >= BaseDefine.MAX_POTENTIAL_LV)
        {
            this.spriteNotice.spriteName = "Text_LVMax";
            this.spriteNotice.gameObject.SetActive(true);
        }
        else if (charaInfo.Rank <= charaInfo.PotentialLv)
        {
            this.spriteNotice.spriteName = "Text_NeedLM";
            this.spriteNotice.gameObject.SetActive(true);
        }
        else
        {
            this.spriteNotice.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Two-digit zero padding, so 1 becomes 01 for the row object names.
    /// </summary>
    private string FormatValue(int value)
    {
        return string.Format("{0:D" + 2 + "}", value);
    }
}

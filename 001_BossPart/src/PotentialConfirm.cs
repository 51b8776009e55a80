/*
 * Shows a before-and-after preview of a potential level-up. A caller stores the numbers through
 * SetData, and they are written to the labels and the experience slider when the object is
 * enabled. Because OnEnable reads only the stored fields, SetData has to run before the panel is
 * activated; otherwise the previous or default values appear. InitPage and UpdatePage refresh the
 * shared character card, and only InitPage also loads the icon, tints by element and sets the
 * cost.
 */
using UnityEngine;

public class PotentialConfirm : PotentialUIBase
{
    private int totalExp;
    private int currentPotentialExp;
    private int currentPotentialLv;
    private int afterPotentialExp;
    private int afterPotentialLv;
    private int afterNecessaryExp;
    private bool hasAwakeningSkill;

    [SerializeField] private UILabel labelCharaCost;
    [SerializeField] private UILabel labelTotalExp;
    [SerializeField] private UISlider sliderExp;
    [SerializeField] private BodyElement currentBody;
    [SerializeField] private BodyElement afterBody;

    private void OnEnable()
    {
        // Runs on every activation, so showing the panel again re-renders from whatever SetData
        // last stored.
        SetConfirm();
    }

    public void SetData(int totalExp, int currentExp, int currentLv, int afterExp, int afterLv, int necessaryExp, bool hasAwakeningSkill)
    {
        this.totalExp = totalExp;
        this.currentPotentialExp = currentExp;
        this.currentPotentialLv = currentLv;
        this.afterPotentialExp = afterExp;
        this.afterPotentialLv = afterLv;
        this.afterNecessaryExp = necessaryExp;
        this.hasAwakeningSkill = hasAwakeningSkill;
    }

    public override void InitPage(TUserChar charaInfo, string path)
    {
        SetChara(charaInfo, path);
    }

    public override void UpdatePage(TUserChar charaInfo)
    {
        SetChara(charaInfo);
    }

    protected override void SetChara(TUserChar charaInfo, string path)
    {
        base.SetChara(charaInfo, path);

        // Only r, g and b change the background; any other initial leaves the current color.
        string typeId = charaInfo.ElementInitial;

        switch(typeId)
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

        this.labelCharaCost.text = charaInfo.Cost.ToString();
    }

    protected override void SetChara(TUserChar charaInfo)
    {
        base.SetChara(charaInfo);
    }

    private void SetConfirm()
    {
        this.labelTotalExp.text = this.totalExp.ToString();

        this.currentBody.labelExpText.text = "経験値";
        this.currentBody.labelExpValue.text = this.currentPotentialExp.ToString();
        this.currentBody.labelPotentialLv.text = this.currentPotentialLv.ToString();
        // The awakening skill level is shown as potential level plus one, so potential 2 shows
        // skill 3.
        this.currentBody.labelAwakeningSkillLv.text = (this.currentPotentialLv + 1).ToString();

        // At or above the cap, the slider is pinned full and the experience value is blanked.
        if (this.afterPotentialLv >= BaseDefine.MAX_POTENTIAL_LV)
        {
            this.afterBody.labelExpText.text = "LV MAX";
            this.afterBody.labelExpValue.text = string.Empty;
            this.sliderExp.value = 1;
        }
        else
        {
            this.afterBody.labelExpText.text = "経験値";
            this.afterBody.labelExpValue.text = this.afterPotentialExp.ToString();
            // The fill is the fraction toward the next level, so 30 of 120 gives 0.25.
            this.sliderExp.value = (float)this.afterPotentialExp / (float)this.afterNecessaryExp;
        }
            
        this.afterBody.labelPotentialLv.text = this.afterPotentialLv.ToString();
        // The after skill level is derived the same way as the current one, from after potential
        // level plus one.
        this.afterBody.labelAwakeningSkillLv.text = (this.afterPotentialLv + 1).ToString();

        if (this.hasAwakeningSkill == true)
        {
            ShowAwakeningSkill(true);
        }
        else
        {
            ShowAwakeningSkill(false);
        }
    }

    private void ShowAwakeningSkill(bool active)
    {
        // Toggling the parent objects hides each label together with its surrounding row.
        this.currentBody.labelAwakeningSkillLv.transform.parent.gameObject.SetActive(active);
        this.afterBody.labelAwakeningSkillLv.transform.parent.gameObject.SetActive(active);
    }

    [System.Serializable]
    public class BodyElement
    {
        public UILabel labelExpText;
        public UILabel labelExpValue;
        public UILabel labelPotentialLv;
        public UILabel labelAwakeningSkillLv;
    }
}

/*
 * Shows the outcome of a potential level-up as current and after columns. Callers store values
 * through SetCurrentData and SetAfterData. SetResult, reached from UpdatePage or called directly,
 * copies them into the labels and hides the awakening-skill level rows when the character has
 * none. Unlike the confirm panel, skill levels are passed in rather than derived, and InitPage
 * only sets up the character card.
 */
using UnityEngine;

public class PotentialResult : PotentialUIBase
{
    private int totalExp;
    private int currentPotentialExp;
    private int afterPotentialExp;
    private int currentPotentialLv;
    private int afterPotentialLv;
    private int currentAwakeningSkillLv;
    private int afterAwakeningSkillLv;

    [SerializeField] private UILabel labelCharaCost;
    [SerializeField] private UILabel labelTotalExp;
    [SerializeField] private BodyElement currentBodyElement;
    [SerializeField] private BodyElement afterBodyElement;

    public override void InitPage(TUserChar charaInfo, string path)
    {
        // No result values are drawn here; they appear only after UpdatePage or SetResult.
        SetChara(charaInfo, path);
    }

    public override void UpdatePage(TUserChar charaInfo)
    {
        SetChara(charaInfo);
        // SetChara runs first, so the card and the result columns reflect the same call.
        SetResult(charaInfo);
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

        this.labelCharaCost.text = charaInfo.Cost.ToString();
    }

    protected override void SetChara(TUserChar charaInfo)
    {
        base.SetChara(charaInfo);
    }

    public void SetResult(TUserChar charaInfo)
    {
        this.labelTotalExp.text = this.totalExp.ToString();

        this.currentBodyElement.labelExpText.text = "経験値";
        this.currentBodyElement.labelExpValue.text = this.currentPotentialExp.ToString();
        this.currentBodyElement.labelPotentialLv.text = this.currentPotentialLv.ToString();
        this.currentBodyElement.labelAwakeningSkillLv.text = this.currentAwakeningSkillLv.ToString();
        

        // At or above the cap, the after column shows the max text with no experience value; the
        // current column always shows its stored experience.
        if (this.afterPotentialLv >= BaseDefine.MAX_POTENTIAL_LV)
        {
            this.afterBodyElement.labelExpText.text = "LV MAX";
            this.afterBodyElement.labelExpValue.text = string.Empty;
        }
        else
        {
            this.afterBodyElement.labelExpText.text = "経験値";
            this.afterBodyElement.labelExpValue.text = this.afterPotentialExp.ToString();
        }

        this.afterBodyElement.labelPotentialLv.text = this.afterPotentialLv.ToString();
        // The stored skill level is shown as given, with no offset from the potential level.
        this.afterBodyElement.labelAwakeningSkillLv.text = this.afterAwakeningSkillLv.ToString();

        if (charaInfo.HasGvgAwakeningSkill == true)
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
        this.currentBodyElement.labelAwakeningSkillLv.transform.parent.gameObject.SetActive(active);
        this.afterBodyElement.labelAwakeningSkillLv.transform.parent.gameObject.SetActive(active);
    }

    /// <summary>
    /// Stores the before-state only; nothing changes on screen until SetResult.
    /// </summary>
    public void SetCurrentData(int currentExp, int currentLv, int currentSkillLv)
    {
        this.currentPotentialExp = currentExp;
        this.currentPotentialLv = currentLv;
        this.currentAwakeningSkillLv = currentSkillLv;
    }

    /// <summary>
    /// Also stores the total experience shown at the top; it takes effect on the next SetResult.
    /// </summary>
    public void SetAfterData(int totalExp, int afterExp, int afterLv, int afterSkillLv)
    {
        this.totalExp = totalExp;
        this.afterPotentialExp = afterExp;
        this.afterPotentialLv = afterLv;
        this.afterAwakeningSkillLv = afterSkillLv;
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

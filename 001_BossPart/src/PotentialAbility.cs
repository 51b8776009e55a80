/*
 * Fills one row of the potential list from a character and a zero-based row index. The row's state
 * comes from comparing the index with Rank and PotentialLv: rows at or beyond Rank are dimmed and
 * show a limit-break condition, rows within Rank get full alpha, and rows below PotentialLv also
 * get gold styling and the released marker. PotentialMain calls SetPotentialAbilityList for each
 * of its rows.
 */
using UnityEngine;

public class PotentialAbility : MonoBehaviour
{
    [SerializeField] private UILabel labelAbilityDescription;
    [SerializeField] private UILabel labelSkillLvUp;
    [SerializeField] private UILabel labelReleaseCondition;
    [SerializeField] private UISprite spritePotentialLv;
    [SerializeField] private UISprite spriteAbilityDot;
    [SerializeField] private UISprite spriteSkillLvDot;
    [SerializeField] private UISprite spriteReleased;
    [SerializeField] private UISprite background;

    public UILabel LabelAbilityDescription
    {
        get { return this.labelAbilityDescription; }
    }

    public UILabel LabelSkillLvUp
    {
        get { return labelSkillLvUp; }
    }

    public UILabel LabelReleaseCondition
    {
        get { return labelReleaseCondition; }
    }

    public UISprite SpritePotentialLv
    {
        get { return spritePotentialLv; }
    }

    public UISprite SpriteAbilityDot
    {
        get { return spriteAbilityDot; }
    }

    public UISprite SpriteSkillLvDot
    {
        get { return spriteSkillLvDot; }
    }

    public UISprite SpriteReleased
    {
        get { return spriteReleased; }
    }

    public UISprite Background
    {
        get { return background; }
    }

    public void SetPotentialAbilityList(TUserChar charaInfo, int index)
    {
        // Alpha 0.588 dims rows the character has not reached by rank; PotentialUp uses the same
        // value for its panels.
        Color transparent = new Color(1, 1, 1, 0.588f);

        // Rows are displayed 1-based, so index 2 is level 3 and the awakening text reads LV3 →
        // LV4.
        int lv = index + 1;

        this.LabelAbilityDescription.text = charaInfo.CharPotential(lv).Description;

        if (charaInfo.HasGvgAwakeningSkill == true)
        {
            this.LabelSkillLvUp.text = "秘奥義LV" + lv.ToString() + " → 秘奥義LV" + (lv + 1).ToString();
        }
        else
        {
            this.LabelSkillLvUp.text = "--";
        }

        // Silver and white defaults are written first, so a row refreshed after an update does not
        // keep gold sprites from an earlier state.
        this.Background.spriteName = "Frame_Potential_W01";
        this.SpritePotentialLv.spriteName = "Text_PotentialLV" + FormatValue(lv) + "_Silver";
        this.SpriteAbilityDot.spriteName = "ListDot_White";
        this.SpriteSkillLvDot.spriteName = "ListDot_White";

        // rankUp済み
        if (index < charaInfo.Rank)
        {
            // With Rank 3, indices 0 to 2 take this branch; the condition text is replaced below
            // if the row is also released.
            this.Background.color = new Color(1, 1, 1, 1);
            this.LabelReleaseCondition.text = "経験値MAXで解放";
            this.SpriteReleased.gameObject.SetActive(false);

            // 解放済み
            if (index < charaInfo.PotentialLv)
            {
                // With PotentialLv 2, indices 0 and 1 are released, and gold sprites replace the
                // silver defaults.
                this.Background.spriteName = "Frame_Potential_G01";
                this.SpritePotentialLv.spriteName = "Text_PotentialLV" + FormatValue(lv) + "_Gold";
                this.SpriteAbilityDot.spriteName = "ListDot_Blue";
                this.SpriteSkillLvDot.spriteName = "ListDot_Blue";
                this.SpriteReleased.gameObject.SetActive(true);
                this.LabelReleaseCondition.text = "解放済み";
            }
        }
        // 未解放
        else
        {
            // These rows keep the silver defaults and are only dimmed; the condition text includes
            // lv, so index 3 shows 4.
            this.Background.color = transparent;
            this.SpriteReleased.gameObject.SetActive(false);
            this.LabelReleaseCondition.text = "限界突破" + lv.ToString() + "回で解放可能";
        }
    }

    private string FormatValue(int value)
    {
        // Zero-pads to at least two digits, so 1 becomes 01 and 12 stays 12, as in
        // Text_PotentialLV01_Silver.
        return string.Format("{0:D" + 2 + "}", value);
    }
}

/*
 * Fills a character status view with a character's master data and, when the player owns that
 * character, with skill levels from the player's own record. Label and sprite references are
 * assigned in the Unity inspector and exposed through read-only properties, and SetCharStatus is
 * the only method that writes to them. Each section is skipped when its leading label or sprite is
 * not assigned, so one prefab can show only some of the fields. Calling SetCharStatus again
 * overwrites the sections it fills, but any text it does not touch on that call stays as it was.
 */
using UnityEngine;

public class CharStatusViewInfo : MonoBehaviour
{
    /// <summary>
    /// Read-only accessors over the serialized fields below; they return the inspector-assigned
    /// components and never create them.
    /// </summary>
    public UISprite ElementSprite {
        get {
            return this.elemntSprite;
        }
    }
    public UISprite RareStartSprite {
        get {
            return this.rareStartSprite;
        }
    }
    public UILabel CostLabel {
        get {
            return this.costLabel;
        }
    }
    public UILabel NameLabel {
        get {
            return this.nameLabel;
        }
    }
    public UILabel DescriptionLabel {
        get {
            return this.descriptionLabel;
        }
    }
    public UILabel MaxHpLabel {
        get {
            return this.maxHpLabel;
        }
    }
    public UILabel MaxAtkLabel {
        get {
            return this.maxAtkLabel;
        }
    }
    public UILabel MissionSkillNameLabel {
        get {
            return this.missionSkillNameLabel;
        }
    }
    public UILabel MissionSkillDescriptionLabel {
        get {
            return this.missionSkillDescriptionLabel;
        }
    }
    public UILabel RegularSkillNameLabel {
        get {
            return this.regularSkillNameLabel;
        }
    }

    public UILabel RegularSkillTpLabel {
        get {
            return this.regularSkillTpLabel;
        }
    }

    public UILabel RegularSkillDescriptionLabel {
        get {
            return this.regularSkillDescriptionLabel;
        }
    }

    public UILabel SupportSkillNameLabel {
        get {
            return this.supportSkillNameLabel;
        }
    }

    public UILabel SupportSkillTpLabel {
        get {
            return this.supportSkillTpLabel;
        }
    }

    public UILabel SupportSkillDescriptionLabel {
        get {
            return this.supportSkillDescriptionLabel;
        }
    }
    public UILabel[] PotentialDescriptionLabels {
        get {
            return this.potentialDescriptionLabels;
        }
    }

    public UILabel AwakeningSkillNameLabels {
        get {
            return this.awakeningSkillNameLabels;
        }
    }

    public UILabel AwakeningSkillDescriptionLabels {
        get {
            return this.awakeningSkillDescriptionLabels;
        }
    }

    /// <summary>
    /// Width of one rarity step: the star sprite's width is set to this value times the rarity.
    /// </summary>
    private const int RARE_START_WIDTH = 48;
    /// <summary>
    /// Text placed in a skill or potential slot when the master data has nothing there.
    /// </summary>
    private static readonly string SKILL_NONE = "なし";
    /// <summary>
    /// Prefix of the rarity sprite name; the rarity, padded to two digits, is appended to it.
    /// </summary>
    private static readonly string RARE_ICON_SPRITE_NAME = "icon_star";

    [SerializeField] private UISprite elemntSprite;
    [SerializeField] private UISprite rareStartSprite;
    [SerializeField] private UILabel costLabel;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel maxHpLabel;
    [SerializeField] private UILabel maxAtkLabel;
    [SerializeField] private UILabel missionSkillNameLabel;
    [SerializeField] private UILabel missionSkillDescriptionLabel;
    [SerializeField] private UILabel regularSkillNameLabel;
    [SerializeField] private UILabel regularSkillTpLabel;
    [SerializeField] private UILabel regularSkillDescriptionLabel;
    [SerializeField] private UILabel supportSkillNameLabel;
    [SerializeField] private UILabel supportSkillTpLabel;
    [SerializeField] private UILabel supportSkillDescriptionLabel;
    [SerializeField] private UILabel[] potentialDescriptionLabels;
    [SerializeField] private UILabel awakeningSkillNameLabels;
    [SerializeField] private UILabel awakeningSkillDescriptionLabels;

    /// <summary>
    /// Builds the view for one character id. The owned-character record is optional and only
    /// supplies skill levels. The master record is required: without it an error is logged and
    /// nothing on the view changes.
    /// </summary>
    public void SetCharStatus(int charId)
    {
        // Stays null for a character the player does not own; the TP lines then fall back to skill
        // level 1.
        TUserChar userChar = null;
        if (BaseSingleton<UserDataManager>.Instance.UserChars.ContainsKey(charId))
        {
            userChar = BaseSingleton<UserDataManager>.Instance.UserChars[charId];
        }

        MChar mChar = MasterDataManager.Instance.MCharList.Get(charId);
        if (mChar == null)
        {
            Debug.LogError("Not found character : id = " + charId);
            return;
        }

        if (this.NameLabel != null) 
            this.NameLabel.text = mChar.Name;
        if (this.DescriptionLabel != null) 
            this.DescriptionLabel.text = mChar.Description;
        if (this.MaxAtkLabel != null) 
            this.MaxAtkLabel.text = mChar.MaxAttack.ToString();
        if (this.MaxHpLabel != null) 
            this.MaxHpLabel.text = mChar.MaxHp.ToString();
        if (this.CostLabel != null) 
            this.CostLabel.text = mChar.Cost.ToString();
        if (this.RareStartSprite != null)
        {
            // Example: rarity 3 gives width 3 × 48 = 144 and, through the D2 format, sprite name
            // "icon_star03".
            this.RareStartSprite.width = mChar.Rarity * RARE_START_WIDTH;
            this.RareStartSprite.spriteName = RARE_ICON_SPRITE_NAME + mChar.Rarity.ToString("D2");
        }

        if (this.ElementSprite != null)
        {
            // Any element other than these three leaves the previous sprite name in place.
            switch (mChar.Element) {
                case TUserChar.Elements.Red:
                    this.ElementSprite.spriteName = "type_icon_r2";
                    break;
                case TUserChar.Elements.Blue:
                    this.ElementSprite.spriteName = "type_icon_b2";
                    break;
                case TUserChar.Elements.Green:
                    this.ElementSprite.spriteName = "type_icon_g2";
                    break;
            }
        }

        // Only the name label is checked, but the description label is written in the same branch,
        // so both must be assigned together.
        if (this.MissionSkillNameLabel != null)
        {
            if (mChar.QuestSkill != null)
            {
                this.MissionSkillNameLabel.text = mChar.QuestSkill.Name;
                this.MissionSkillDescriptionLabel.text = mChar.QuestSkill.Description;
            }
            else
            {
                // With no skill, the name shows the none text and the description is cleared, so
                // text from an earlier character does not remain.
                this.MissionSkillNameLabel.text = SKILL_NONE;
                this.MissionSkillDescriptionLabel.text = string.Empty;
            }
        }

        if (this.RegularSkillNameLabel != null)
        {
            if (mChar.GvGRegularSkill != null)
            {
                this.RegularSkillNameLabel.text = mChar.GvGRegularSkill.Name;
                this.RegularSkillDescriptionLabel.text = mChar.GvGRegularSkill.Description;
            } 
            else
            {
                RegularSkillNameLabel.text = SKILL_NONE;
                RegularSkillDescriptionLabel.text = string.Empty;
            }

            // The TP line is written only when the skill exists; otherwise it keeps whatever text
            // it already had.
            if (this.RegularSkillTpLabel != null && mChar.GvGRegularSkill != null)
            {
                // Owned characters use their own regular skill level, and unowned ones show level
                // 1. GetUseTP and GetMaxUseNum both receive this same level, so the cost and the
                // use count always describe one level.
                int lvRS = userChar != null ? userChar.GvGRegularSkillLv : 1;
                int useTPRS = mChar.GvGRegularSkill.GetUseTP(lvRS);
                int maxUseRSNum = mChar.GvGRegularSkill.GetMaxUseNum(lvRS);
                RegularSkillTpLabel.text = "消費TP: " + useTPRS + " 使用回数:" + maxUseRSNum;
            }
        }

        if (this.SupportSkillNameLabel != null)
        {
            if (mChar.GvGSupportSkill != null)
            {
                this.SupportSkillNameLabel.text = mChar.GvGSupportSkill.Name;
                this.SupportSkillDescriptionLabel.text = mChar.GvGSupportSkill.Description;
            } 
            else
            {
                this.SupportSkillNameLabel.text = SKILL_NONE;
                this.SupportSkillDescriptionLabel.text = string.Empty;
            }
            
            if (this.SupportSkillTpLabel != null && mChar.GvGSupportSkill != null)
            {
                // Same level rule as the regular skill, using the support skill level instead.
                int lvSS = userChar != null ? userChar.GvGSupportSkillLv : 1;
                int useTPSS = mChar.GvGSupportSkill.GetUseTP(lvSS);
                int maxUseSSNum = mChar.GvGSupportSkill.GetMaxUseNum(lvSS);
                SupportSkillTpLabel.text = "消費TP: " + useTPSS + " 使用回数:" + maxUseSSNum;

            }
        }

        if (this.PotentialDescriptionLabels != null)
        {
            // Runs to the shorter of the two arrays. With 3 potentials and 5 labels, labels 3 and
            // 4 are not touched; with 5 potentials and 3 labels, the last two potentials are not
            // shown.
            for (int index = 0; index < mChar.CharPotentials.Length && index < this.PotentialDescriptionLabels.Length; index++)
            {
                // A null entry in the potentials array shows the none text instead of a
                // description.
                if (mChar.CharPotentials[index] != null)
                {
                    this.PotentialDescriptionLabels[index].text = mChar.CharPotentials[index].Description;
                } 
                else
                {
                    this.PotentialDescriptionLabels[index].text = SKILL_NONE;
                }
            }
        }

        // The check goes through the property, but the writes go through the backing fields; both
        // refer to the same components.
        if (this.AwakeningSkillNameLabels != null)
        {
            if (mChar.GvgAwakeningSkill != null)
            {
                this.awakeningSkillNameLabels.text = mChar.GvgAwakeningSkill.Name;
                this.awakeningSkillDescriptionLabels.text = mChar.GvgAwakeningSkill.Description;
            }
            else
            {
                this.awakeningSkillNameLabels.text = SKILL_NONE;
                this.awakeningSkillDescriptionLabels.text = string.Empty;
            }
        }

    }
}

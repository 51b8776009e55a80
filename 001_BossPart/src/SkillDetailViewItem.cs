/*
 * Fills the skill detail pane that the skill window shows next to its grid. Awake looks up the
 * name, description, TP cost, remaining-count and level labels and the icon sprites under this
 * object. SetSkillData writes a skill into them, and SetNoSkillData hides or blanks each of them.
 * Each numeric part follows one rule: a negative value, or for level also zero, hides the value
 * together with its title label.
 */
using UnityEngine;

public class SkillDetailViewItem : MonoBehaviour
{
	private static readonly Color CanUseColor = Color.white;
	private static readonly Color CannotUseColor = Color.gray;

	UILabel nameLabel           = null;
	UILabel descLabel           = null;
	UILabel useTPTitleLabel     = null;
	UILabel useTPLabel          = null;
	UILabel restCountTitleLabel = null;
	UILabel restCountLabel      = null;

	UISprite elementSprite      = null;
	UISprite iconBaseSprite     = null;
	UISprite iconSprite         = null;
	UILabel levelTitleLabel     = null;
	UILabel levelLabel          = null;

	#region "Method"

	private void Awake()
	{
		// Label
		nameLabel           = transform.FindChild("SkillNameLabel").GetComponent<UILabel>();
		descLabel           = transform.FindChild("text_skill").GetComponent<UILabel>();
		useTPTitleLabel     = transform.FindChild("TP/UseTPTitleLabel").GetComponent<UILabel>();
		useTPTitleLabel     = transform.FindChild("TP/UseTPTitleLabel").GetComponent<UILabel>();
		useTPLabel          = transform.FindChild("TP/UseTPLabel").GetComponent<UILabel>();
		restCountTitleLabel = transform.FindChild("RestCount/RestCountTitleLabel").GetComponent<UILabel>();
		restCountLabel      = transform.FindChild("RestCount/RestCountLabel").GetComponent<UILabel>();

		// Icon
		iconBaseSprite      = transform.FindChild("Icon/IconBaseSprite").GetComponent<UISprite>();
		iconSprite          = transform.FindChild("Icon/IconSprite").GetComponent<UISprite>();
		levelTitleLabel     = transform.FindChild("Level/LevelTitleLabel").GetComponent<UILabel>();
		levelLabel          = transform.FindChild("Level/LevelLabel").GetComponent<UILabel>();
	}

	/// <summary>
	/// Each -1 hides its part; passing true to SetCharaIcon makes the character picture fully
	/// transparent, and the null skill gives the "no_skill" icon.
	/// </summary>
	public void SetNoSkillData()
	{
		SetGameObjectName(null, false);

		var currentColor = CannotUseColor;
		SetName(GvGStrings.DontHaveSkill, currentColor);
		SetDescription(null, currentColor);
		SetUseTP(-1, currentColor);
		SetRestCount(-1, currentColor);

		SetIconBase(-1);
		SetIcon(null);
		SetLevel(-1, currentColor);
		SetCharaIcon(-1, true);
	}

	/// <summary>
	/// Always uses the usable color; whether the skill can be used is shown by the window's use
	/// button, not here.
	/// </summary>
	public void SetSkillData(SkillData skillData)
	{
		Color currentColor = CanUseColor;

		SetName(skillData.name, currentColor);
		SetDescription(skillData.description, currentColor);
		SetUseTP(skillData.tp, currentColor);
		SetRestCount(skillData.GetRestUseNum(), currentColor);

		SetIconBase(skillData.element);
		SetIcon(skillData);
		SetLevel(skillData.skillLevel, currentColor);
		SetCharaIcon(skillData.characterID, skillData.IsSpecialSkill());
	}

	/// <summary>
	/// Only called here with null, which names the object "0". For a skill, the name is ID,
	/// three-digit level and character ID, e.g. skill 120 level 5 character 7 gives "120_005_7",
	/// prefixed with "disalbe_" when unusable.
	/// </summary>
	void SetGameObjectName(SkillData skillData, bool usable)
	{
		if (skillData == null)
		{
			name = "0";
		}
		else
		{
			var objectName = skillData.skillID.ToString() + "_" + string.Format("{0:D3}", skillData.skillLevel) + "_" + skillData.characterID;
			if (usable)
			{
				name = objectName;
			}
			else
			{
				name = "disalbe_" + objectName;
			}
		}
	}

	void SetName(string name, Color color)
	{
		nameLabel.text = name;
		nameLabel.color = color;
	}

	void SetDescription(string description, Color color)
	{
		bool visible;
		if( descLabel == null ) {
			visible = false;
		} else {
			visible = true;
			descLabel.text = description;
			descLabel.color = color;
		}
		// The label object is toggled only when descLabel exists.
		if( descLabel != null ) {
			NGUITools.SetActive(descLabel.gameObject, visible);
		}
	}

	// 使用TP
	void SetUseTP(int tp, Color color)
	{
		bool visible;
		// Only a negative TP hides the cost and its title, so a cost of 0 is still shown as "0".
		if (tp < 0)
		{
			visible = false;
		}
		else
		{
			visible = true;
			useTPLabel.text = tp.ToString();
			useTPLabel.color = color;
		}

		NGUITools.SetActive(useTPLabel.gameObject, visible);
		NGUITools.SetActive(useTPTitleLabel.gameObject, visible);
	}

	// 残り回数
	void SetRestCount(int count, Color color)
	{
		bool visible;

		if (count < 0)
		{
			visible = false;
		}
		else
		{
			visible = true;

			// int.MaxValue is shown as the unlimited text instead of the number.
			if (count == int.MaxValue)
			{
				restCountLabel.text = GvGStrings.Unlimited + GvGStrings.RestCountSuffix;
			}
			else
			{
				restCountLabel.text = count.ToString() + GvGStrings.RestCountSuffix;
			}
			restCountLabel.color = color;
		}

		NGUITools.SetActive(restCountLabel.gameObject, visible);
		NGUITools.SetActive(restCountTitleLabel.gameObject, visible);
	}

	void SetIconBase(int elementID)
	{
		// Element IDs outside 0 to 3 fall back to 0, so the base sprite name is always one of
		// "bg_0" to "bg_3".
		if (elementID < 0 || 3 < elementID)
		{
			elementID = 0;  // 属性なし
		}

		iconBaseSprite.spriteName = "bg_" + elementID;
	}

	void SetIcon(SkillData skillData)
	{
		// The tint comes from the skill itself; the empty state resets it to opaque white so a
		// previous skill's tint does not linger.
		if (skillData != null && 0 <= skillData.iconID)
		{
			iconSprite.color = skillData.GetIconColor();
			iconSprite.spriteName = "skill_" + skillData.iconID;
		}
		else
		{
			iconSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			iconSprite.spriteName = "no_skill";
		}
	}

	void SetLevel(int level, Color color)
	{
		bool visible;

		// Unlike the other parts, zero also hides the level, so only levels of 1 and up are shown.
		if (level <= 0)
		{
			visible = false;
		}
		else
		{
			visible = true;
			levelLabel.text = level.ToString();
			levelLabel.color = color;
		}

		NGUITools.SetActive(levelTitleLabel.gameObject, visible);
		NGUITools.SetActive(levelLabel.gameObject, visible);
	}

	/// <summary>
	/// Looks up the "chara" child on every call. A charaId of -1 leaves whatever texture was last
	/// loaded, and the alpha alone decides visibility: 0 for special skills, 1 otherwise, so a
	/// special skill's texture is loaded but not seen.
	/// </summary>
	void SetCharaIcon(int charaId, bool IsSpecialSkill)
	{
		GameObject charaIconObj = transform.FindChild("chara").gameObject;
		UITexture charaIconTex = charaIconObj.GetComponent<UITexture>();

		if (charaId != -1)
		{
			string texturePath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.GvgSkill, charaId);
			// The path is built from the character ID for the GvgSkill texture type, and the
			// texture is loaded each time the pane is filled.
			Texture mainTexture = ResourceLoader.Load<Texture>(texturePath, true, false);
			charaIconTex.mainTexture = mainTexture;
		}

		charaIconTex.alpha = (IsSpecialSkill) ? 0f : 1f;
	}

	#endregion

}

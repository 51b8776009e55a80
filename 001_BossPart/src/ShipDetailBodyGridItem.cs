/*
 * Fills the ship detail body view: Awake finds the labels and rank sprite under the child
 * "1_GridShipDetailBodyItem", SetShipData writes the name, rarity, level, experience text, stat
 * corrections and two skill descriptions, and the open and close methods swap the clip on the root
 * Animation. Awake has to run before SetShipData.
 */
using UnityEngine;

public class ShipDetailBodyGridItem : MonoBehaviour
{
	UILabel shipNameLabel;
	UISprite starSprite;
	UILabel levelLabel;
	UILabel expLabel;
	UILabel skillHpLabel;
	UILabel skillAtkLabel;

	Animation detailAnim;

	UILabel missionSkillLabel;
	UILabel gvgSkillLabel;

	// MonoBehaviour method

	void Awake()
	{
		// Find animation component

		this.detailAnim = base.gameObject.GetComponent<Animation>();
		Transform shipDetailBodyItem = base.transform.FindChild ("1_GridShipDetailBodyItem");
		this.shipNameLabel = shipDetailBodyItem.FindChild ("ShipNameLabel").GetComponent<UILabel> ();
		this.levelLabel = shipDetailBodyItem.FindChild ("LevelLabel").GetComponent<UILabel> ();
		this.expLabel = shipDetailBodyItem.FindChild ("EXPLabel").GetComponent<UILabel> ();
		this.skillHpLabel = shipDetailBodyItem.FindChild ("SkillHPLabel").GetComponent<UILabel> ();
		this.skillAtkLabel = shipDetailBodyItem.FindChild ("SkillATKLabel").GetComponent<UILabel> ();
		this.missionSkillLabel = shipDetailBodyItem.FindChild ("MissionSkillLabel").GetComponent<UILabel> ();
		this.gvgSkillLabel = shipDetailBodyItem.FindChild ("GvGSkillLabel").GetComponent<UILabel> ();

		this.starSprite = shipDetailBodyItem.FindChild ("Rank").GetComponent<UISprite> ();
	}

	public void SetShipData(DockShipData shipData)
	{
		// Set ship name

		this.SetShipName(shipData.shipName);

		// Set ship rarity

		this.SetRarity(shipData.rarity);

		// Set ship level

		this.SetLevel(shipData.level, shipData.maxLevel);

		// Set ship experience

		this.SetEXPOrg(shipData.GetEXPOriginal());

		// Set ship skill

		this.SetSkill(shipData.hpCorrection, shipData.bonusHPCorrection, shipData.attackCorrection, shipData.bonusAttackCorrection);

		// Set ship special skill

		this.SetMissionSkill(shipData.missionSkill);
		this.SetGvGSkill(shipData.gvgSkill);
	}

	void SetShipName(string shipName)
	{
		shipNameLabel.text = shipName;

		Vector3 position = shipNameLabel.transform.localPosition;
		// Places the star to the right of the freshly printed name: a name at x 10, printed 120
		// wide, with a 30-wide star puts the star at 10 + 120 + 15 = 145.
		position.x += (shipNameLabel.printedSize.x + starSprite.width / 2.0f);
		starSprite.transform.localPosition = position;
	}

	void SetRarity(int rarity)
	{
		// A rarity of 0 or less keeps the previous sprite; rarity 3 selects "star_3".
		if (0 < rarity && starSprite != null)
		{
			starSprite.spriteName = "star_" + rarity;
		}
	}

	void SetLevel(int current, int max)
	{
		levelLabel.text = current + "/" + max;
	}

	void SetEXPOrg(string val) {
		expLabel.text = val;
	}

	/// <summary>
	/// Truncates toward zero, so 57.9 shows as "57%"; SetShipData uses SetEXPOrg with the string
	/// from GetEXPOriginal instead.
	/// </summary>
	void SetEXP(float percentage)
	{
		expLabel.text = ((int) percentage).ToString() + "%";
	}

	void SetSkill(float hpCorrection, float hpBonusCorrection, float attackCorrection, float attackBonusCorrection)
	{
		// The leading string.Empty forces string concatenation: 10 and 5 give "10%(+5%)".
		skillHpLabel.text = string.Empty + hpCorrection + "%(+" + hpBonusCorrection + "%)";
		skillAtkLabel.text = string.Empty + attackCorrection + "%(+" + attackBonusCorrection + "%)";
	}

	void SetMissionSkill(DockShipData.MissionSkillData skillData)
	{
		// A null skill, a null description and an empty description all show
		// DockStrings.NoEquipment.
		if (skillData == null || skillData.description == null || skillData.description == string.Empty)
		{
			// Default ship

			missionSkillLabel.text = DockStrings.NoEquipment;
		}
		else
		{
			// Equipped special parts

			missionSkillLabel.text = skillData.description;
		}
	}

	void SetGvGSkill(DockShipData.GvGSkillData skillData)
	{
		if (skillData == null || skillData.description == null || skillData.description == string.Empty)
		{
			// Default ship

			gvgSkillLabel.text = DockStrings.NoEquipment;
		}
		else
		{
			// Equipped special parts

			gvgSkillLabel.text = skillData.description;
		}
	}

	/// <summary>
	/// Open and close each replace the current clip before playing it, so a close started during
	/// the open clip takes over immediately.
	/// </summary>
	public void SetOpenAnim() {
		detailAnim.clip = detailAnim.GetClip ("ShipDetailList_Open");
		detailAnim.Play ();
	}

	public void SetCloseAnim() {
		detailAnim.clip = detailAnim.GetClip ("ShipDetailList_Close");
		detailAnim.Play ();
	}

	void OnDestroy()
	{
		this.starSprite = null;
		this.detailAnim = null;
	}
}

/*
 * Fills a confirmation panel that shows an equipped part next to its replacement. Awake looks up
 * the two child panels, BeforePartsInfo and AfterPartsInfo. SetPartsData must be called after
 * Awake, because it wraps each of those panels in a fresh PartsChangeView and pushes one
 * DockPartsData into each. Each PartsChangeView looks up its own labels and sprites once in its
 * constructor. Its SetPartsData then sets the name, rarity star, the two skill rows and the
 * condition row in turn, hiding a skill or condition row when its data is missing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パーツ変更確認ビュー
/// </summary>
public class PartsChangeConfirmView : MonoBehaviour
{
	GameObject beforePartsInfoObject;	// 元の装備品情報オブジェクト
	GameObject afterPartsInfoObject;	// 変更後の装備品情報オブジェクト

	/// <summary>
	/// Wrappers rebuilt on every SetPartsData call; PartsChangeView is a plain helper class that
	/// only holds references to the widgets found under one panel.
	/// </summary>
	PartsChangeView beforePartsView;	// 元の艦娘装備品情報ビュー
	PartsChangeView afterPartsView;		// 変更後の艦娘装備品情報ビュー

	// 変更情報ビュー
	private class PartsChangeView
	{
		UILabel partsNameLabel;				// 艤装の名称表示用
		UISprite starSprite;				// レア度表示用
		UISprite missionSkillTitleSprite;	// 遠征技能名表示用（項目名称
		UILabel missionSkillLabel;			// 遠征技能名表示用（技能名称）
		UISprite gvgSkillTitleSprite;		// 母港・海戦技能名表示用（項目名称）
		UILabel gvgSkillLabel;				// 母港・海戦技能表示用（技能名称）
		UILabel skillConditionTitleLabel;	// 条件項目表示用
		UILabel skillConditionLabel;		// 条件の艦種名称表示用

		//<View生成>
		public PartsChangeView(GameObject parentObject)
		{
			// Each lookup expects a child with exactly this name and widget type under
			// parentObject, so these names must match the prefab.
			partsNameLabel = parentObject.transform.FindChild("PartsNameLabel").GetComponent<UILabel>();
			starSprite = parentObject.transform.FindChild("StarSprite").GetComponent<UISprite>();
			missionSkillTitleSprite = parentObject.transform.FindChild("MissionSkillTitleSprite").GetComponent<UISprite>();
			missionSkillLabel = parentObject.transform.FindChild("MissionSkillLabel").GetComponent<UILabel>();
			gvgSkillTitleSprite = parentObject.transform.FindChild("GvGSkillTitleSprite").GetComponent<UISprite>();
			gvgSkillLabel = parentObject.transform.FindChild("GvGSkillLabel").GetComponent<UILabel>();
			skillConditionTitleLabel = parentObject.transform.FindChild("SkillConditionTitleLabel").GetComponent<UILabel>();
			skillConditionLabel = parentObject.transform.FindChild("SkillConditionLabel").GetComponent<UILabel>();
		}
		// パーツ情報をセット
		public void SetPartsData(DockPartsData partsData)
		{
			SetPartsName(partsData.name);
			SetRarity(partsData.rarity);
			SetMissionSkill(partsData.missionSkill);
			SetGvGSkill(partsData.gvgSkill);
			SetSkillCondition(partsData.skillCondition);
		}

		// パーツ名をセットする
		private void SetPartsName(string partsName)
		{
			// A null name marks an empty slot: the label shows DockStrings.Empty in grey (equal
			// RGB components) instead of white.
			if(partsName == null)
			{
				partsNameLabel.color = new Color(0.7058824f, 0.7058824f, 0.7058824f);
				partsNameLabel.text = DockStrings.Empty;
			}
			else
			{
				partsNameLabel.color = Color.white;
				partsNameLabel.text = partsName;
			}
		}

		// レア度をセットする
		private void SetRarity(int rarity)
		{
			// 空の場合はレア度を表示しない
			if(rarity == 0)
			{
				NGUITools.SetActive(starSprite.gameObject, false);
				return;
			}

			// Any nonzero value, negatives included, picks the sprite by name, so rarity 3 selects
			// "star_3", which the atlas must contain.
			NGUITools.SetActive(starSprite.gameObject, true);
			starSprite.spriteName = "star_" + rarity;
		}

		// 母港遠征技能の表示非表示を切り替える
		private void SetVisibilityMissionSkill(bool visibility)
		{
			NGUITools.SetActive(missionSkillTitleSprite.gameObject, visibility);
			NGUITools.SetActive(missionSkillLabel.gameObject, visibility);
		}
		// 母港遠征技能名を設定する
		private void SetMissionSkill(DockShipData.MissionSkillData skillData)
		{
			// A missing skill object, a null name or an empty name all hide both the title sprite
			// and the label; the label text is left as it was while hidden.
			if (skillData == null || skillData.name == null || skillData.name == string.Empty)
			{
				SetVisibilityMissionSkill(false);
				return;
			}
			else
			{
				SetVisibilityMissionSkill(true);
			}

			missionSkillLabel.text = skillData.name;
		}

		// 母港・海戦技能の表示非表示を切り替える
		private void SetVisibilityGvGSkill(bool visibility)
		{
			NGUITools.SetActive(gvgSkillTitleSprite.gameObject, visibility);
			NGUITools.SetActive(gvgSkillLabel.gameObject, visibility);
		}
		// 母港・海戦技能名を設定する
		private void SetGvGSkill(DockShipData.GvGSkillData skillData)
		{
			if (skillData == null || skillData.name == null || skillData.name == string.Empty)
			{
				SetVisibilityGvGSkill(false);
				return;
			}
			else
			{
				SetVisibilityGvGSkill(true);
			}

			gvgSkillLabel.text = skillData.name;
		}

		// 条件項目の表示非表示を切り替える
		private void SetVisibilitySkillCondition(bool visibility)
		{
			NGUITools.SetActive(skillConditionTitleLabel.gameObject, visibility);
			NGUITools.SetActive(skillConditionLabel.gameObject, visibility);
		}
		// 条件艦種を設定する
		private void SetSkillCondition(List<string> conditon)
		{
			// Only null hides the row; an empty list keeps the title visible and gives an empty
			// label.
			if(conditon == null)
			{
				SetVisibilitySkillCondition(false);
				return;
			}
			else
			{
				SetVisibilitySkillCondition(true);
			}

			// Names are joined with commas and no spaces, so a list of "A" and "B" shows "A,B".
			skillConditionLabel.text = string.Join(",", conditon.ToArray());
		}
	};


	//==========================================
	// 内部変数初期化
	//------------------------------------------
	private void Awake()
	{
		// Both panels must be direct children with these exact names; the references are reused by
		// every later SetPartsData call.
		beforePartsInfoObject = transform.FindChild("BeforePartsInfo").gameObject;
		afterPartsInfoObject = transform.FindChild("AfterPartsInfo").gameObject;
	}




	//============================================================
	// ビューの情報を設定する
	//============================================================

	// パーツ情報をセットする
	public void SetPartsData(DockPartsData beforePartsData, DockPartsData afterPartsData)
	{
		// A new view is built on each call, so all child lookups run again every time data is set.
		beforePartsView = new PartsChangeView(beforePartsInfoObject);
		beforePartsView.SetPartsData(beforePartsData);

		afterPartsView = new PartsChangeView(afterPartsInfoObject);
		afterPartsView.SetPartsData(afterPartsData);
	}
};

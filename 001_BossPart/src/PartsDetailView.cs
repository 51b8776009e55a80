/*
 * Shows the details of one part on the part selection screen and sets up the decide and cancel
 * buttons for it. Awake finds the first Animation under the object, records its position and binds
 * every label, sprite and button beneath it. It adds a DockPartsSelectButtonMessage to each button
 * and hides the cancel button. SetPartsData fills the widgets and stores the slot location, index
 * and part data in both button messages. It then offers the decide button or the equipped label by
 * comparing the part with the one the current ship has in that slot. SetCloseAnim queues the close
 * clip, Update plays it once the animated object is active, and SetOpenAnim cancels any queued
 * clip and restores position and alpha.
 */
using UnityEngine;

/// <summary>
/// 位置パーツ情報表示(パーツ選択画面用)
/// </summary>
public class PartsDetailView : MonoBehaviour
{
	UILabel partsNameLabel;					// 艤装の名称表示用
	UISprite starSprite;					// レア度表示用
	UISprite missionSkillTitleSprite;		// 遠征技能名表示用（項目名称
	UILabel missionSkillLabel;				// 遠征技能名表示用（技能名称）
	UISprite gvgSkillTitleSprite;			// 母港・海戦技能名表示用（項目名称）
	UILabel gvgSkillLabel;					// 母港・海戦技能表示用（技能名称）
	UISprite skillConditionTitleSprite;		// 条件項目表示用
	UISprite skillConditionColon;			// 条件項目表示用
	UILabel skillConditionLabel;			// 条件の艦種名称表示用
	UILabel partsSettedLabel;				// 装備済みの艤装を示す表示
	UISprite arrowSprite;					// 矢印表示用

	GameObject emptyMessage;				// パーツなし時の表示

	/// <summary>
	/// Found on the first child that has an Animation; its transform is the parent used for every
	/// widget lookup in Awake.
	/// </summary>
	Animation detailAnim;

	public DockPartsSelectButtonMessage decisionButtonMessage;
	public DockPartsSelectButtonMessage cancelButtonMessage;

	/// <summary>
	/// Captured in Awake so that SetOpenAnim can put the animated panel back where it started.
	/// </summary>
	Vector3 defoultPosition;

	/// <summary>
	/// Set by SetCloseAnim; cleared once Update starts the clip, or by SetOpenAnim.
	/// </summary>
	bool waitAnimation = false;

	private void Awake()
	{
		Transform parent = GetComponentInChildren<Animation>().transform;

		defoultPosition = parent.localPosition;
		detailAnim = parent.GetComponent<Animation>();
		// Keeps the clip from starting on its own; playback is started only from Update.
		detailAnim.playAutomatically = false;

		partsNameLabel = parent.FindChild ("PartsNameLabel").GetComponent<UILabel>();
		starSprite = parent.FindChild ("Rank").GetComponent<UISprite>();
		missionSkillTitleSprite = parent.FindChild("MissionSkillTitleSprite").GetComponent<UISprite>();
		missionSkillLabel = parent.FindChild("MissionSkillLabel").GetComponent<UILabel>();
		gvgSkillLabel = parent.FindChild("GvGSkillLabel").GetComponent<UILabel>();
		gvgSkillTitleSprite = parent.FindChild("GvGSkillTitleSprite").GetComponent<UISprite>();
		skillConditionTitleSprite = parent.FindChild("SkillConditionTitle").GetComponent<UISprite>();
		skillConditionColon = parent.FindChild("Text_colon").GetComponent<UISprite>();
		skillConditionLabel = parent.FindChild("SkillConditionLabel").GetComponent<UILabel>();
		partsSettedLabel = parent.FindChild ("PartsSettedLabel").GetComponent<UILabel>();
		partsSettedLabel.color = Color.yellow;
		arrowSprite = parent.FindChild ("Sprite (arrow)").GetComponent<UISprite>();

		emptyMessage = parent.FindChild("Empty_message").gameObject;

		GameObject decisionButton = parent.FindChild("LeftButton").gameObject;
		decisionButtonMessage = decisionButton.AddComponent<DockPartsSelectButtonMessage>();

		GameObject cancelButton = parent.FindChild("RightButton").gameObject;
		cancelButtonMessage = cancelButton.AddComponent<DockPartsSelectButtonMessage>();
		// The cancel button starts hidden, and nothing in this class shows it again.
		NGUITools.SetActive(cancelButton, false);

		waitAnimation = false;
	}

	private void Update()
	{
		// Playback waits while the animated object is inactive and is retried every frame until
		// that object is active.
		if(waitAnimation && detailAnim.gameObject.activeSelf)
		{
			detailAnim.Play();
			waitAnimation = false;
		}
	}

	// 表示データの設定
	public void SetPartsData(DockPartsData.PartsLocation location, int index, DockPartsData partsData, bool showArrow = false)
	{
		// パーツが選択されていない場合は空状態と同義
		if (partsData.name == null)
		{
			// A null name counts as an empty slot: the empty message appears only when showArrow
			// is true, the texts and rarity are cleared, the skill and condition rows are hidden,
			// and the decide label switches to the removal text.
			emptyMessage.SetActive(showArrow);
			SetPartsName      ( DockStrings.Empty );
			SetRarity         ( 0 );
			SetMissionSkill   ( null );
			SetVisibilityMissionSkill( false );
			SetGvGSkill       ( null );
			SetVisibilityGvGSkill( false );
			SetSkillCondition ( null );
			decisionButtonMessage.transform.FindChild( "Label" ).GetComponent<UILabel>().text = DockStrings.SetRemoveEquipment;
		}
		else
		{
			emptyMessage.SetActive(false);
			SetPartsName      ( partsData.name );
			SetRarity         ( partsData.rarity );
			SetMissionSkill   ( partsData.missionSkill );
			SetVisibilityMissionSkill( true );
			SetGvGSkill       ( partsData.gvgSkill );
			SetVisibilityGvGSkill( true );
			SetSkillCondition ( partsData.skillCondition );
			decisionButtonMessage.transform.FindChild( "Label" ).GetComponent<UILabel>().text = DockStrings.SetPartsEquipment;
		}

		// 矢印の表示切り替え
		NGUITools.SetActive( arrowSprite.gameObject, showArrow );

		// メッセージに埋め込み用にデータをセット
		decisionButtonMessage.location	= location;
		// Both buttons carry the same slot location, index and part, so their handlers know what
		// to apply.
		decisionButtonMessage.index		= index;
		decisionButtonMessage.partsData = partsData;

		cancelButtonMessage.location	= location;
		cancelButtonMessage.index		= index;
		cancelButtonMessage.partsData = partsData;

		// 決定ボタン
		DockPartsData work = DockShipPartsManager.instance.currentShipData.GetPartsData(location, index);
		// Worked cases, where work is the part the current ship has in this slot. A named part
		// with rest 0 hides decide and shows the equipped label. With rest 2 and either a
		// different dbCode in the slot or no part there, decide is shown and the label hidden. A
		// matching dbCode hides decide and shows the label, except for an empty entry, where the
		// label keeps its previous state.
		if(partsData.name == null || 0 < partsData.rest)
		{
			if(work != null)
			{
				if(work.dbCode == partsData.dbCode)
				{
					NGUITools.SetActive( decisionButtonMessage.gameObject, false );
					if(partsData.name != null)
					{
						NGUITools.SetActive( partsSettedLabel.gameObject, true );
					}
				}
				else
				{
					NGUITools.SetActive( decisionButtonMessage.gameObject, true );
					NGUITools.SetActive( partsSettedLabel.gameObject, false );
				}
			}
			else
			{
				NGUITools.SetActive( decisionButtonMessage.gameObject, true );
				NGUITools.SetActive( partsSettedLabel.gameObject, false );
			}
		}
		else
		{
			NGUITools.SetActive( decisionButtonMessage.gameObject, false );
			NGUITools.SetActive( partsSettedLabel.gameObject, true );
		}
	}

	// パーツ名を設定する
	private void SetPartsName(string partsName)
	{
		partsNameLabel.text = partsName;
	}

	// 母港遠征技能の表示非表示を切り替える
	private void SetVisibilityMissionSkill(bool visibility)
	{
		NGUITools.SetActive(missionSkillTitleSprite.gameObject, visibility);
		NGUITools.SetActive(missionSkillLabel.gameObject, visibility);
	}
	// 母港遠征技能名を設定する
	private void SetMissionSkill(DockPartsData.MissionSkillData skillData)
	{
		// Unlike the change view, a missing skill does not hide the row here: the label shows
		// DockStrings.NoEquipment instead.
		if(skillData == null || skillData.name == null || skillData.name == string.Empty)
		{
			missionSkillLabel.text = DockStrings.NoEquipment;
		}
		else
		{
			missionSkillLabel.text = skillData.name;
		}
	}
	// 母港・海戦技能の表示非表示を切り替える
	private void SetVisibilityGvGSkill(bool visibility)
	{
		NGUITools.SetActive(gvgSkillTitleSprite.gameObject, visibility);
		NGUITools.SetActive(gvgSkillLabel.gameObject, visibility);
	}
	// 母港・海戦技能名を設定する
	private void SetGvGSkill(DockPartsData.GvGSkillData skillData)
	{
		if (skillData == null || skillData.name == null || skillData.name == string.Empty)
		{
			gvgSkillLabel.text = DockStrings.NoEquipment;
		}
		else
		{
			gvgSkillLabel.text = skillData.name;
		}
	}

	// 条件項目の表示非表示を切り替える
	private void SetVisibilitySkillCondition(bool visibility)
	{
		NGUITools.SetActive(skillConditionTitleSprite.gameObject, visibility);
		NGUITools.SetActive(skillConditionLabel.gameObject, visibility);
		NGUITools.SetActive(skillConditionColon.gameObject, visibility);
	}
	// 条件艦種を設定する
	private void SetSkillCondition(System.Collections.Generic.List<string> conditon)
	{
		if (conditon == null)
		{
			SetVisibilitySkillCondition(false);
			return;
		}
		else
		{
			SetVisibilitySkillCondition(true);
		}

		skillConditionLabel.text = string.Join(",", conditon.ToArray());
	}

	// レア度のセット(０ならば表示しない)
	private void SetRarity(int rarity)
	{
		// Zero and negative values both hide the star; rarity 2 selects "star_2".
		if(0 < rarity)
		{
			NGUITools.SetActive( starSprite.gameObject, true );
			starSprite.spriteName = "star_" + rarity;
		}
		else
		{
			NGUITools.SetActive( starSprite.gameObject, false );
		}
	}

	/// <summary>
	/// 開くAnimまでの初期化.
	/// </summary>
	public void SetOpenAnim()
	{
		waitAnimation = false;

		detailAnim.transform.localPosition = defoultPosition;

		// Resets the first AnimatedAlpha found beneath this object to alpha 1.
		gameObject.GetComponentInChildren<AnimatedAlpha>().alpha = 1f;
	}

	/// <summary>
	/// 外す時のAnim.
	/// </summary>
	public void SetCloseAnim()
	{
		// Only picks the clip and sets the flag; Update starts it on the next frame in which the
		// animated object is active.
		detailAnim.clip = detailAnim.GetClip("CurrentParts_Close");
		waitAnimation = true;
	}
};

/*
 * Fills one owned-part cell of the selection grid with the part's name, rarity, owned count and
 * equipped count. Awake extends the base lookup with widgets under the first Animation child.
 * SetPartsData then writes every field, and marks the cell with a frame and a yellow name when it
 * holds the current part.
 */
using UnityEngine;

/// <summary>
/// 所持パーツ選択ボタン
/// </summary>
public class PartsHaveSelectGridItem : PartsSelectGridItem
{
	public const int MAXIMUM_NUMBER = 10;
	GameObject selectFrame;				// 選択中の装備品に表示する枠
	UILabel partsNameLabel;				// 艤装の名称表示用
	UISprite starSprite;				// レア度表示用
	UILabel partsCountLabel;			// パーツ所持数
	UILabel partsEquipmentCountLabel;	// パーツ装備数
	public string displayPartsName;		// 表示中の名前
	
	public override void Awake()
	{
		base.Awake();

		Transform parent = GetComponentInChildren<Animation>().transform;
		selectFrame					= parent.FindChild ("SelectFrame"			).gameObject;
		partsNameLabel				= parent.FindChild ("PartsNameLabel"		).GetComponent<UILabel>();
		starSprite					= parent.FindChild ("StarSprite"			).GetComponent<UISprite>();
		partsCountLabel				= parent.FindChild ("PartsCountLabel"		).GetComponent<UILabel>();
		partsEquipmentCountLabel	= parent.FindChild ("PartsEquipmentCountLabel").GetComponent<UILabel>();
	}

	// パーツ情報をセット
	public void SetPartsData(DockPartsData partsData, bool isCurrentParts = false)
	{
		SetPartsName(partsData.name);
		SetRarity(partsData.rarity);
		SetPartsCount(partsData.count);
		SetEquipmentCount(partsData.count, partsData.rest);
		if(isCurrentParts)
		{
			selectFrame.SetActive(true);
			partsNameLabel.color = Color.yellow;
		}
		else
		{
			selectFrame.SetActive(false);
			partsNameLabel.color = Color.white;
		}

		// 本体チュートリアル処理
		if(BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			// In the tutorial, the first scene object named PartsCountLabel gets the text "1";
			// that object is not necessarily this cell's label.
			GameObject.Find("PartsCountLabel").GetComponent<UILabel>().text = "1";
		}
	}

	// 艤装名をセットする
	private void SetPartsName(string partsName) 
	{
		displayPartsName = partsName;

		// Expects a non-null name. With MAXIMUM_NUMBER 10, a 12-character name keeps its first 10
		// characters plus "...", while displayPartsName keeps the full text.
		if(partsName.Length > MAXIMUM_NUMBER)
		{
			partsNameLabel.text = partsName.Substring(0, MAXIMUM_NUMBER) + "...";
		}
		else
		{
			partsNameLabel.text = partsName;
		}
	}
	// レアリティをセット
	private void SetRarity(int rarity)
	{
		if(rarity == 0)
		{ 
			NGUITools.SetActive(starSprite.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(starSprite.gameObject, true);
			starSprite.spriteName = "star_" + rarity;
		}
	}
	// パーツ所持数をセット
	private void SetPartsCount(int count)
	{
		partsCountLabel.text = count.ToString();
	}
	// パーツ装備数をセット
	private void SetEquipmentCount(int count, int rest)
	{
		// Equipped count is owned minus remaining, clamped to 0..count: count 5 and rest 2 give 3,
		// rest 7 gives 0, and rest -1 would give 6, which is capped to 5.
		int equipCount = count - rest;
		if (equipCount < 0)
		{
			equipCount = 0;
		}
		else if (count < equipCount)
		{
			equipCount = count;
		}
		partsEquipmentCountLabel.text = equipCount.ToString();
	}
};

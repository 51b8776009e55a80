/*
 * Fills the gacha top bonus-sheet panel from a server dictionary. SetData builds a
 * GachaPage_TopBonusSheetModel, writes the start and end labels, replaces the user's sheet view,
 * and rebuilds the master sheet rows from prefabs chosen by item count. It then resizes the list
 * panel and loads the ad image asynchronously. The button and badge are disabled on enable, and
 * only a SetData call whose data contains "sheet_name" turns them on again. The info popups are
 * opened by the button handlers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャトップのボーナスシート
/// </summary>
public class GachaPage_TopBonusSheet : MonoBehaviour
{
	[SerializeField]
	private UIButton bonusSheetButton = null;

	[SerializeField]
	private GameObject badge = null;

	[SerializeField]
	private UILabel badgeLabel = null;

	[SerializeField]
	private UILabel sheetNameLabel = null;

	[SerializeField]
	private GameObject bonusSheetObject = null;

	[SerializeField]
	private UITexture adspaceTexture = null;

	[SerializeField]
	private UILabel startDateDayLabel = null;

	[SerializeField]
	private UILabel startDateTimeLabel = null;

	[SerializeField]
	private UILabel endDateDayLabel = null;

	[SerializeField]
	private UILabel endDateTimeLabel = null;

	[SerializeField]
	private GameObject userSheetParent = null;

	[SerializeField]
	private GameObject itemSheetInfo = null;

	[SerializeField]
	private GameObject itemMasterSheetInfo = null;

	[SerializeField]
	private UITable itemMasterSheetParent = null;

	/// <summary>
	/// Sheet view created by the last SetData; it is destroyed and replaced on the next call so
	/// only one exists.
	/// </summary>
	private GachaBonusSheet currentUserSheet;

	public void SetData(Dictionary<string, object> data)
	{
		// With no data or no "sheet_name" key, the button is disabled and the labels and rows keep
		// their earlier contents.
		if (data == null || !data.ContainsKey("sheet_name"))
		{
			SetEnableBonusSheetButton(false);
			return;
		}

		GachaPage_TopBonusSheetModel model = new GachaPage_TopBonusSheetModel(data);

		// Parsed with DateTime.Parse; "M/d" gives month and day without leading zeros, and "HH:mm"
		// gives 24-hour time.
		var date = System.DateTime.Parse(model.StartDateTime);
		startDateDayLabel.text = date.ToString("M/d");
		startDateTimeLabel.text = date.ToString("HH:mm");
		date = System.DateTime.Parse(model.EndDateTime);
		endDateDayLabel.text = date.ToString("M/d");
		endDateTimeLabel.text = date.ToString("HH:mm");

		if (currentUserSheet != null)
		{
			Destroy(currentUserSheet.gameObject);
			currentUserSheet = null;
		}
		currentUserSheet = GachaBonusSheet.CreateItemSheet(userSheetParent, model.UserSheet);
		// The badge shows items not yet obtained; an ItemCount of 10 with ItemGetCount 4 displays
		// 6.
		badgeLabel.text = (model.UserSheet.ItemCount - model.UserSheet.ItemGetCount).ToString();
		sheetNameLabel.text = model.UserSheet.SheetName;

		// 債権枠アイテムの生成
		NGUITools.DestroyChildren(itemMasterSheetParent.transform);
		for (int i = 0; i < model.MasterSheetList.Count; i++)
		{
			// The prefab name ends in the row's item count: a 3-item row loads
			// "Prefabs/Gacha/SheetList3", which must contain Label_Item01 to Label_Item03.
			var prefab = ResourceLoader.Load<GameObject>("Prefabs/Gacha/SheetList" + model.MasterSheetList[i].itemList.Count);
			prefab = Instantiate(prefab);
			prefab.transform.SetParent(itemMasterSheetParent.transform);
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;

			var sheetIndexLabel = prefab.transform.Find("Header/Label_Header").GetComponent<UILabel>();
			// Rows before index MaxSheetCount - 1 are numbered from 1 and the rest are labelled
			// EX; with MaxSheetCount 4, rows read シート1 to シート3, then EXシート.
			if (i < model.MaxSheetCount - 1)
			{
				sheetIndexLabel.text = "シート" + (i+1);
			}
			else
			{
				sheetIndexLabel.text = "EXシート";
			}

			for (int j = 0; j < model.MasterSheetList[i].itemList.Count; j++)
			{
				var itemInfo = model.MasterSheetList[i].itemList[j];
				// Children use two-digit numbers, so j = 0 finds "Grid/Label_Item01".
				var itemObject = prefab.transform.Find("Grid/Label_Item" + (j + 1).ToString().PadLeft(2, '0')).gameObject;
				var itemNameLabel = itemObject.transform.Find("Label_ItemName").GetComponent<UILabel>();
				itemNameLabel.text = itemInfo.itemName;
				itemNameLabel = itemObject.transform.Find("Label_ItemInfo").GetComponent<UILabel>();
				itemNameLabel.text = itemInfo.description;

				// The number label under the item name is hidden on every master row.
				itemObject.transform.Find("Label_ItemName/Label_Number").gameObject.SetActive(false);

				// アイテムアイコンの設定

				var icon = itemObject.transform.Find("ItemIcon").GetComponent<UITexture>();
				icon.mainTexture = ItemUtility.GetTexture(itemInfo.category, itemInfo.id);
			}
		}

		var itemSheetListPanel = itemMasterSheetInfo.transform.Find("ScrollView/List_OmakeSheet").GetComponent<UIWidget>();
		var heightSizeChecker = itemSheetListPanel.transform.Find("HeightSize_Checker").GetComponent<UIWidget>();
		UITable itemSheetListTable = itemSheetListPanel.transform.Find("Table").GetComponent<UITable>();

		int childCount = itemSheetListTable.transform.childCount;
		float height = 0;
		// Content height is the sum of the BoxCollider heights of the Table's children; children
		// without a collider add nothing.
		for (int i = 0; i < childCount; i++)
		{
			BoxCollider itemBoxCollider = itemSheetListTable.transform.GetChild(i).GetComponent<BoxCollider>();
			if (itemBoxCollider == null)
			{
				continue;
			}

			height += itemBoxCollider.size.y;
		}

		// The table's negative local y adds to the height: colliders totalling 300 with the table
		// at y -40 give 340, before the checker height and the Background offset are added.
		itemSheetListPanel.height = (int)(height - itemSheetListTable.transform.localPosition.y);
		itemSheetListPanel.height += heightSizeChecker.height;
		itemSheetListPanel.height += (int)itemSheetListPanel.transform.Find("Background").localPosition.y;


		// Makes the UITable lay out the new rows on its next update.
		itemMasterSheetParent.repositionNow = true;

		//adspaceTexture
		CacheTextureManager.LoadTexture(model.AdspaceImagePath, model.AdspaceImagePath,
			(Texture2D texture) =>
			{
				adspaceTexture.mainTexture = texture;
			});

		// Enabled only after the panel has been filled.
		SetEnableBonusSheetButton(true);
	}

	public void SetActiveBonusSheet(bool active)
	{
		bonusSheetObject.SetActive(active);
	}

	public void OnBonusSheetInfoButton()
	{
		itemSheetInfo.SetActive(true);
	}

	public void OnMasterItemSheetButton()
	{
		itemMasterSheetInfo.SetActive(true);
	}

	private void SetEnableBonusSheetButton(bool isEnable)
	{
		badge.SetActive(isEnable);
		bonusSheetButton.isEnabled = isEnable;
	}

	private void OnEnable()
	{
		// Cleared on each enable; the button stays disabled until SetData succeeds.
		sheetNameLabel.text = null;
		SetEnableBonusSheetButton(false);
	}

	private void OnDisable()
	{
		UISprite sprite = bonusSheetButton.GetComponent<UISprite>();
		// The disabled colour is applied to the sprite when the panel is turned off.
		sprite.color = bonusSheetButton.disabledColor;
	}

	private void Awake()
	{
		// The sheet panel starts hidden until SetActiveBonusSheet(true).
		SetActiveBonusSheet(false);
	}
}

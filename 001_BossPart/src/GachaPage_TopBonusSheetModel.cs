/*
 * Turns the bonus-sheet dictionary into typed values. The whole dictionary is passed to
 * GachaOmakeSheetModel for the user's own sheet. The start and end strings, the max sheet count
 * and the host-prefixed ad path are read directly. Each entry under "master" becomes one SheetInfo
 * row of items.
 */
using System.Collections.Generic;

public class GachaPage_TopBonusSheetModel
{
	public class ItemInfo
	{
		public int id;
		public string itemName;
		public string description;
		/// <summary>
		/// Default used only until the parser assigns object_category.
		/// </summary>
		public ItemCategory category = ItemCategory.CONSUME_ITEM;
	}

	public class SheetInfo
	{
		public List<ItemInfo> itemList = new List<ItemInfo>();
	}

	private GachaOmakeSheetModel userSheet;
	private List<SheetInfo> masterSheetList;
	private string startDateTime;
	private string endDateTime;
	private string adspaceImagePath;

	/// <summary>
	/// Read by the view to decide which rows get a number and which get the EX label.
	/// </summary>
	private int maxSheetCount;

	public GachaOmakeSheetModel UserSheet { get { return this.userSheet; } }
	public List<SheetInfo> MasterSheetList { get { return this.masterSheetList; } }

	public string StartDateTime { get { return this.startDateTime; } }
	public string EndDateTime { get { return this.endDateTime; } }
	public string AdspaceImagePath { get { return this.adspaceImagePath; } }

	public int MaxSheetCount { get { return this.maxSheetCount; } }

	public GachaPage_TopBonusSheetModel(Dictionary<string, object> sheet)
	{
		this.masterSheetList = new List<SheetInfo>();
		MasterSheetList.Clear();

		userSheet = new GachaOmakeSheetModel(sheet);
		this.startDateTime = sheet.GetObject<string>("start_at");
		this.endDateTime = sheet.GetObject<string>("end_at");
		this.maxSheetCount = sheet.GetObject<int>("max_sheet_count");

		// The relative path from the server is joined to EnvironmentConfig.ImageHostURL with a
		// slash.
		this.adspaceImagePath = EnvironmentConfig.ImageHostURL + "/" + (sheet.GetObject<string>("adspace_image_path"));

		// アイテムマスターリストのセット
		if (sheet.ContainsKey("master"))
		{
			var masterList = sheet.GetObject<Dictionary<string, object>>("master");
			// One SheetInfo per "master" key, in dictionary enumeration order. The keys themselves
			// are dropped, and each value must be a List<object> of dictionaries or the cast
			// throws.
			foreach (KeyValuePair<string, object> entry in masterList)
			{
				SheetInfo sheetInfo = new SheetInfo();
				sheetInfo.itemList = new List<ItemInfo>();
				List<object> itemList = (List<object>)entry.Value;
				for (int i = 0; i < itemList.Count; i++)
				{
					var item = ((Dictionary<string, object>)itemList[i]);
					ItemInfo itemInfo = new ItemInfo();
					itemInfo.itemName = item.GetObject<string>("nameNum");
					itemInfo.description = item.GetObject<string>("description");
					// The integer object_category is cast directly to ItemCategory.
					itemInfo.category = (ItemCategory)item.GetObject<int>("object_category");
					itemInfo.id = item.GetObject<int>("object_id");
					sheetInfo.itemList.Add(itemInfo);
				}
				MasterSheetList.Add(sheetInfo);
			}
		}
	}
}

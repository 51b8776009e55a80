/*
 * Parses one bonus sheet from a string-keyed dictionary into a sheet number, a title sprite and a
 * list of SheetData entries. While parsing, it counts the entries already obtained or just won.
 * GachaBonusSheet and the bonus page read that list by index and compare ItemCount with
 * ItemGetCount to tell whether anything is left to win.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaOmakeSheetModel
{
    string sheetName;
    string sheetTitleSpriteName;
    int sheetNo = -1;
    int maxSheetCount;
    int itemCount;
    int itemGetCount;

    public List<SheetData> itemSheetList = new List<SheetData>();

    public class SheetData
    {
        public int categoryId;
        public int itemId;
        public bool getFlag;
        public bool isAlready;
        public int amount;
        public int isRecommended;
        public string description;
        public string itemName;
    }

    public GachaOmakeSheetModel(Dictionary<string, object> data)
    {
        sheetName = data.GetObject<string>("sheet_name");

        sheetNo = data.GetObject<int>("sheet_no");
        maxSheetCount = data.GetObject<int>("max_sheet_count");
        // Sheets before the maximum get a numbered title, e.g. sheet 3 of 5 uses
        // "HeaderText_Sheet03". A sheet number at or past the maximum uses the EX title.
        if(SheetNo < MaxSheetCount)
        {
            sheetTitleSpriteName = "HeaderText_Sheet" + SheetNo.ToString().PadLeft(2, '0');
        }
        else
        {
            sheetTitleSpriteName = "HeaderText_SheetEX";
        }

        // Without "sheet_info" the list stays empty and both counts stay 0.
        if(data.ContainsKey("sheet_info"))
        {
            List<object> infoList = data.GetObject<List<object>>("sheet_info");
            itemCount = infoList.Count;
            itemGetCount = 0;
            for(int i = 0; i < itemCount; i++)
            {
                Dictionary<string, object> info = (Dictionary<string, object>)infoList[i];

                var item = new SheetData();
                item.categoryId = info.GetObject<int>("object_category");
                item.itemId = info.GetObject<int>("object_id");
                // Each flag is true only for the value 1 exactly.
                item.getFlag = info.GetObject<int>("get_flag") == 1;
                item.isAlready = info.GetObject<int>("is_already") == 1;
                item.amount = info.GetObject<int>("amount");
                item.isRecommended = info.GetObject<int>("recommended");
                item.itemName = info.GetObject<string>("nameNum");
                item.description = info.GetObject<string>("description");

                itemSheetList.Add(item);

                // An item counts once even when both flags are set.
                if(item.getFlag || item.isAlready) { itemGetCount++; }
            }
        }
    }

    public int SheetNo { get { return sheetNo; } }
    public string SheetName { get { return sheetName; } }
    public string SheetTitleSpriteName { get { return sheetTitleSpriteName; } }
    public int MaxSheetCount { get { return maxSheetCount; } }
    public int ItemCount { get { return itemCount; } }
    public int ItemGetCount { get { return itemGetCount; } }
}

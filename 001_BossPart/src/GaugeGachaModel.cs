/*
 * Parses the gauge gacha result dictionary into a start gauge value, a progress value, a webview
 * URL and a list of items. Each entry of item_list is read as a dictionary whose keys are all
 * optional, and missing keys keep the ItemInfo defaults, such as id -1 and category CHARACTER.
 * ItemList returns the live list. The road view reads FromGaugeValue as its start and ToGaugeValue
 * as the distance to move.
 */
using System;
using System.Collections.Generic;

public class GaugeGachaModel
{

    public class ItemInfo
    {
        public ItemCategory category = ItemCategory.CHARACTER;    // カテゴリ
        public int id = -1; // ID
        public int amount;  // 個数
        public string itemName = string.Empty; // アイテム名
        public string itemNameNum = string.Empty; // アイテム名(プレゼントボックス用)
        /// <summary>
        /// Selects the island sprite drawn for the item.
        /// </summary>
        public int islandType;  // アイテム画像
    }

    private int fromGaugeValue;
    private int toGaugeValue;
    private List<ItemInfo> itemList;
    private string webviewURL;

    public GaugeGachaModel(Dictionary<string, object> data)
    {
        itemList = new List<ItemInfo>();

        if (data.ContainsKey("item_list"))
        {
            var listItem = data.GetObject<List<object>>("item_list");
            for (int i = 0; i < listItem.Count; ++i)
            {
                ItemInfo item = new ItemInfo();
                // Each entry is cast straight to a dictionary, so item_list must hold only
                // dictionaries.
                var dicItem = (Dictionary<string, object>)listItem[i];

                if (dicItem.ContainsKey("object_id"))
                {
                    item.id = dicItem.GetObject<int>("object_id");
                }
                if (dicItem.ContainsKey("object_category"))
                {
                    item.category = (ItemCategory)dicItem.GetObject<int>("object_category");
                }
                if (dicItem.ContainsKey("amount"))
                {
                    item.amount = dicItem.GetObject<int>("amount");
                }
                if (dicItem.ContainsKey("island_type"))
                {
                    item.islandType = dicItem.GetObject<int>("island_type");
                }
                if (dicItem.ContainsKey("name"))
                {
                    item.itemName = dicItem.GetObject<string>("name");
                }
                if (dicItem.ContainsKey("nameNum"))
                {
                    item.itemNameNum = dicItem.GetObject<string>("nameNum");
                }
                // Entries are added in server order, and the islands and pickups follow that order
                // around the loop.
                itemList.Add(item);
            }                                                                    
        }
        int beforeValue = data.GetObject<int>("gauge_value_position");
        // The start is reduced to one lap of the loop: with 4 items, 950 becomes 950 % 400 = 150.
        // An empty item list leaves the start unwrapped.
        fromGaugeValue = ItemList.Count > 0 ? beforeValue % (GachaGaugeGachaItemRoad.GAUGE_OF_ONE_ITEM * ItemList.Count) : beforeValue;
        int nowValue = data.GetObject<int>("gauge_value_progress");
        // The progress value is kept as given, without the wrap applied to the start.
        toGaugeValue =  nowValue;
        webviewURL =data.GetObject<string>("webview_url");
    }

    public int FromGaugeValue { get { return fromGaugeValue; } }
    public int ToGaugeValue { get { return toGaugeValue; } }
    public List<ItemInfo> ItemList { get { return itemList; } }
    public string WebviewURL { get { return webviewURL; } }
}

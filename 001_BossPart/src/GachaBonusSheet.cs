/*
 * Builds a bonus-sheet grid from a GachaOmakeSheetModel. It picks a prefab by item count and fills
 * each numbered slot with the item's texture, amount, stamp state and recommendation highlight. It
 * also records which slot holds the item just won, so the roulette and stamp animation can find it
 * through ItemInfo and GetIndex.
 */
using UnityEngine;
using System;

public class GachaBonusSheet : MonoBehaviour {

    /// <summary>
    /// One slot object per item, in itemSheetList order, so model and slot indices match.
    /// </summary>
    GameObject[] itemInfo;
    /// <summary>
    /// Index of the item with getFlag set. It stays -1 when no item has the flag, and the last one
    /// wins if several do.
    /// </summary>
    int getIndex = -1;

    public static GachaBonusSheet CreateItemSheet(GameObject parent, GachaOmakeSheetModel sheetInfo, bool getStampAnimation = false)
    {
        // The prefab name carries the item count, e.g. 9 items load "Prefabs/Gacha/ItemSheet9".
        var sheetPrefab = ResourceLoader.Load<GameObject>("Prefabs/Gacha/ItemSheet" + sheetInfo.itemSheetList.Count, true, false);
        if(sheetPrefab == null) { throw new System.ArgumentException("[ff3333]おまけシート数が不正です = " + sheetInfo.itemSheetList.Count + "[-]"); }

        var sheet = (Instantiate(sheetPrefab) as GameObject).GetComponent<GachaBonusSheet>();
        sheet.transform.SetParent(parent.transform);
        sheet.transform.localPosition = Vector3.zero;
        sheet.transform.localScale = Vector3.one;
        sheet.itemInfo = new GameObject[sheetInfo.itemSheetList.Count];

        sheet.transform.Find("Header/Sheet_Number").GetComponent<UISprite>().spriteName = sheetInfo.SheetTitleSpriteName;
        for(int i = 0; i < sheetInfo.itemSheetList.Count; i++)
        {
            // Slots are found by a one-based, two-digit name, so i = 0 finds "Gridpanel/01" and i
            // = 11 finds "Gridpanel/12".
            sheet.itemInfo[i] = sheet.transform.Find("Gridpanel/" + (i + 1).ToString().PadLeft(2, '0')).gameObject;
            var itemTexture = sheet.itemInfo[i].transform.Find("ItemSprite").GetComponent<UITexture>();
            itemTexture.mainTexture = ItemUtility.GetTexture(sheetInfo.itemSheetList[i].categoryId, sheetInfo.itemSheetList[i].itemId);
            sheet.itemInfo[i].transform.Find("AmountLabel").GetComponent<UILabel>().text = "x" + sheetInfo.itemSheetList[i].amount;
            var stampObject = sheet.itemInfo[i].transform.Find("GetStamp").gameObject;
            // Items stamped on earlier draws always show the stamp. The item just won is stamped
            // here only when no stamp animation is wanted; otherwise it is left blank for the
            // animation.
            stampObject.SetActive(sheetInfo.itemSheetList[i].isAlready && !sheetInfo.itemSheetList[i].getFlag);
            if(!getStampAnimation && sheetInfo.itemSheetList[i].getFlag) { stampObject.SetActive(true); }

            if(sheetInfo.itemSheetList[i].getFlag) { sheet.getIndex = i; }

            if(sheetInfo.itemSheetList[i].isRecommended > 0)
            {
                var flash = sheet.itemInfo[i].transform.Find("Flash").GetComponent<UISprite>();
                flash.gameObject.SetActive(true);
                // The recommendation level picks the sprite variant, e.g. 9 items at level 2 use
                // "ItemSheet9_Flash2" and "ItemSheet9_Bright2".
                flash.spriteName = "ItemSheet" + sheetInfo.itemSheetList.Count + "_Flash" + sheetInfo.itemSheetList[i].isRecommended;
                var bright = sheet.itemInfo[i].transform.Find("Bright").GetComponent<UISprite>();
                bright.gameObject.SetActive(true);
                bright.spriteName = "ItemSheet" + sheetInfo.itemSheetList.Count + "_Bright" + sheetInfo.itemSheetList[i].isRecommended;
            }
        }

        return sheet;
    }

    public int GetIndex { get { return getIndex; } }
    public GameObject[] ItemInfo { get { return itemInfo; } }
}

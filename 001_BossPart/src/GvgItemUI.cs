/*
 * Drives the direct-use item button. GetAvailableItem picks which item the button stands for, and
 * UpdateGvgItemLabel shows that item's remaining count on either the supply or the general label
 * pair, disabling the button when none remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GvgItemUI : MonoBehaviour {
	[SerializeField]
	private UILabel label_supply_item;

	[SerializeField]
	private UILabel label_supply_item_num;

	[SerializeField]
	private UILabel label_general_item;

	[SerializeField]
	private UILabel label_general_item_count;

	void Start () {
	
	}

	public UIButton GetBtnObj()
	{
		return gameObject.GetComponent<UIButton>();
	}

	public void UpdateGvgItemLabel(List<ItemData> items)
	{
		var avaiableItem = GetAvailableItem(items);
		if(avaiableItem == null) return;

		// This only ever disables the button; nothing here sets it enabled again.
		if(avaiableItem.rest < 1) {
			gameObject.GetComponent<UIButton>().isEnabled = false;
		}

		if(avaiableItem.isFreeItem) {
			label_supply_item_num.text = avaiableItem.rest.ToString();
			label_general_item_count.gameObject.SetActive(false);
			label_general_item.gameObject.SetActive(false);
			label_supply_item.gameObject.SetActive(true);
			label_supply_item_num.gameObject.SetActive(true);
		}
		else {
			label_general_item_count.text = avaiableItem.rest.ToString();
			label_supply_item.gameObject.SetActive(false);
			label_supply_item_num.gameObject.SetActive(false);
			label_general_item_count.gameObject.SetActive(true);
			label_general_item.gameObject.SetActive(true);
		}
	}

	public ItemData GetAvailableItem(List<ItemData> items)
	{
		if(items == null || items.Count <1) return null;

		ItemData freeItem = null;
		// The loop keeps overwriting, so the last free item with rest above zero wins; free items
		// with rest 2 then 3 give the second one. Only when no such item exists is the first
		// non-free item returned, whatever its rest. If every item is free and used up, the result
		// is null.
		foreach (ItemData item in items) {
			if (item.isFreeItem && item.rest > 0) {
				freeItem = item;
			}
		}
		if (freeItem == null) {
			foreach (ItemData item in items) {
				if (!item.isFreeItem) {
					return item;
				}
			}
		}
		return freeItem;
	}
}

/*
 * Fills a detail pane for one item. Awake looks up the name, description and remaining-count
 * labels and the icon sprite under this object. SetItemData or SetNoItemData then writes them, in
 * white for an item and grey for the empty state.
 */
using UnityEngine;

public class ItemDetailViewItem : MonoBehaviour
{
	private static readonly Color CanUseColor = Color.white;
	private static readonly Color CannotUseColor = Color.gray;

	UILabel nameLabel           = null;
	UILabel descLabel           = null;
	UILabel restCountTitleLabel = null;
	UILabel restCountLabel      = null;

	UISprite elementSprite      = null;
	UISprite iconBaseSprite     = null;
	UISprite iconSprite         = null;

	#region "Method"

	private void Awake()
	{
		// Label
		nameLabel           = transform.FindChild("SkillNameLabel").GetComponent<UILabel>();
		descLabel           = transform.FindChild("text_skill").GetComponent<UILabel>();
		restCountTitleLabel = transform.FindChild("RestCount/RestCountTitleLabel").GetComponent<UILabel>();
		restCountLabel      = transform.FindChild("RestCount/RestCountLabel").GetComponent<UILabel>();

		// Icon
		iconSprite          = transform.FindChild("Icon/IconSprite").GetComponent<UISprite>();
	}

	/// <summary>
	/// Empty state: renames the object to "0", shows the no-item text in grey, clears the
	/// description, hides the remaining-count labels by passing -1 and shows the "no_item" icon.
	/// </summary>
	public void SetNoItemData()
	{
		SetGameObjectName(0, null, false);

		var currentColor = CannotUseColor;
		SetName(GvGStrings.DontHaveItem, currentColor);
		SetDescription(null, currentColor);
		SetRestCount(-1, currentColor);

		SetIcon(-1);
	}

	/// <summary>
	/// Unlike SetNoItemData, this leaves the GameObject's name unchanged and always uses the usable
	/// color, even when no uses remain.
	/// </summary>
	public void SetItemData(ItemData itemData)
	{
		Color currentColor = CanUseColor;

		SetName(itemData.name, currentColor);
		SetDescription(itemData.description, currentColor);
		SetRestCount(itemData.GetRestUseNum(), currentColor);

		SetIcon(itemData.iconID);
	}

	/// <summary>
	/// Gives "0" when itemData is null; otherwise index and item ID are joined by an underscore,
	/// prefixed with "disalbe_" when not usable, e.g. index 2, item 15 unusable gives
	/// "disalbe_2_15".
	/// </summary>
	void SetGameObjectName(int index, ItemData itemData, bool usable)
	{
		if (itemData == null)
		{
			name = "0";
		}
		else
		{
			var objectName = index + "_" + itemData.itemID.ToString();
			if (usable)
			{
				name = objectName;
			}
			else
			{
				name = "disalbe_" + objectName;
			}
		}
	}

	void SetName(string name, Color color)
	{
		nameLabel.text  = name;
		nameLabel.color = color;
	}

	void SetDescription(string description, Color color)
	{
		bool visible;
		if( descLabel == null ) {
			visible = false;
		} else {
			visible = true;
			descLabel.text = description;
			descLabel.color = color;
		}
		// The label object is toggled only when descLabel exists.
		if( descLabel != null ) {
			NGUITools.SetActive(descLabel.gameObject, visible);
		}
	}

	void SetRestCount(int count, Color color)
	{
		bool visible;

		// A negative count hides both the count and its title; int.MaxValue is shown as the
		// unlimited text instead of the number.
		if (count < 0)
		{
			visible = false;
		}
		else
		{
			visible = true;

			if (count == int.MaxValue)
			{
				restCountLabel.text = GvGStrings.Unlimited + GvGStrings.RestCountSuffix;
			}
			else
			{
				restCountLabel.text = count.ToString() + GvGStrings.RestCountSuffix;
			}
			restCountLabel.color = color;
		}

		NGUITools.SetActive(restCountLabel.gameObject, visible);
		NGUITools.SetActive(restCountTitleLabel.gameObject, visible);
	}

	void SetIcon(int iconID)
	{
		// Any non-negative ID maps to "item_" plus the ID, e.g. 7 gives "item_7"; a negative ID
		// falls back to "no_item".
		if (0 <= iconID)
		{
			iconSprite.spriteName = "item_" + iconID;
		}
		else
		{
			iconSprite.spriteName = "no_item";
		}
	}

	#endregion

}

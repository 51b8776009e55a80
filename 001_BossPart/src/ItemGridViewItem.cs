/*
 * Draws one entry of an item grid. Awake caches its labels, icon sprites, button and background,
 * along with the icon sprites' starting colors. SetItemData marks the entry usable when uses
 * remain and tints text, icons and button white or grey from that, while SetNoItemData forces the
 * grey empty state. SetSelected swaps the button and background sprites and reapplies the tint,
 * and the grid's owner reads usability through Usable.
 */
using UnityEngine;

public class ItemGridViewItem : MonoBehaviour
{
	private static readonly Color HaveCountColor = Color.white;
	private static readonly Color DontHaveCountColor = Color.gray;

	UILabel nameLabel = null;
	UILabel descLabel = null;
	UILabel restCountTitleLabel = null;
	UILabel restCountLabel = null;

	UISprite iconBaseSprite = null;
	UISprite iconSprite = null;

	/// <summary>
	/// Starting colors of the icon sprites, cached in Awake so dimming is always computed from them
	/// rather than from an already dimmed color.
	/// </summary>
	Color iconBaseColor = Color.white;
	Color iconColor = Color.white;

	UIButton button = null;
	UISprite background = null;

	/// <summary>
	/// Set only by SetNoItemData and SetItemData(int, ItemData); SetSelected reads it to pick the
	/// button tint.
	/// </summary>
	public bool usable = false;

	#region "Method"

	private void Awake()
	{
		// Label
		nameLabel = transform.FindChild("SkillNameLabel").GetComponent<UILabel>();
		restCountTitleLabel = transform.FindChild("RestCount/RestCountTitleLabel").GetComponent<UILabel>();
		restCountLabel = transform.FindChild("RestCount/RestCountLabel").GetComponent<UILabel>();

		// Icon
		iconBaseSprite = transform.FindChild("Icon/IconBaseSprite").GetComponent<UISprite>();
		iconSprite = transform.FindChild("Icon/IconSprite").GetComponent<UISprite>();
		iconBaseColor = iconBaseSprite.color;
		iconColor = iconSprite.color;

		button = gameObject.GetComponent<UIButton>();
		background = transform.FindChild("Background").GetComponent<UISprite>();
	}

	/// <summary>
	/// Normal, hover and pressed all get the same sprite name for each state, so the highlight does
	/// not change while the entry is touched.
	/// </summary>
	public void SetSelected(bool isSelected)
	{
		button.normalSprite = (isSelected ? "skill_bg_on"		: "plate_gvg_select02");
		button.hoverSprite =  (isSelected ? "skill_bg_on"		: "plate_gvg_select02");
		button.pressedSprite = (isSelected ? "skill_bg_on"	: "plate_gvg_select02");
		background.spriteName =  (isSelected ? "skill_bg_on"	: "plate_gvg_select02");
		SetBackground(usable ? HaveCountColor : DontHaveCountColor);
	}

	public void SetNoItemData()
	{
		usable = false;
		SetGameObjectName(0, 0, false);
		SetName(GvGStrings.DontHaveItem, DontHaveCountColor);
		SetDescription(null, DontHaveCountColor);
		SetRestCount(-1, DontHaveCountColor);

		SetIconBase(-1, false);
		SetIcon(-1, false);
		SetBackground(DontHaveCountColor);
	}

	public bool Usable()
	{
		return usable;
	}

	public void SetItemData(int index, ItemData itemData)
	{
		// An item is usable only with at least one use left: 0 remaining makes it grey and
		// prefixes its object name with "disalbe_".
		int restCount = itemData.GetRestUseNum();

		usable = 0 < restCount;

		SetGameObjectName(index, itemData.itemID, usable);
		var color = (usable ? HaveCountColor : DontHaveCountColor);

		SetName(itemData.name, color);
		SetDescription(itemData.description, color);
		SetRestCount(itemData.GetRestUseNum(), color);

		SetIconBase(0, usable);
		SetIcon(itemData.iconID, usable);
		SetBackground(color);
	}

	/// <summary>
	/// Updates only the remaining count and its color; usability, name and icon keep their last
	/// values, and a negative count hides the count labels.
	/// </summary>
	public void SetItemData(int restCount)
	{
		Color color;

		if (restCount < 0)
		{
			color = DontHaveCountColor;
		}
		else
		{
			color = HaveCountColor;
		}

		SetRestCount(restCount, color);
	}

	void SetGameObjectName(int index, int itemID, bool usable)
	{
		// The index is padded to two digits, e.g. index 3 with item ID 12 gives "03_12".
		var objectName = index.ToString("d2") + "_" + itemID.ToString();

		if (usable)
		{
			name = objectName;
		}
		else
		{
			name = "disalbe_" + objectName;
		}
	}

	void SetName(string name, Color color)
	{
		nameLabel.text = name;
		nameLabel.color = color;
	}

	void SetDescription(string description, Color color)
	{
		if (descLabel == null)
		{
			return;
		}

		descLabel.text = description;
		descLabel.color = color;
	}

	// 残り回数
	void SetRestCount(int count, Color color)
	{
		bool visible;

		if (count < 0)
		{
			visible = false;
		}
		else
		{
			visible = true;

			restCountLabel.text = count.ToString() + GvGStrings.RestCountSuffix;
			restCountLabel.color = color;
		}

		NGUITools.SetActive(restCountLabel.gameObject, visible);
		NGUITools.SetActive(restCountTitleLabel.gameObject, visible);
	}

	void SetIconBase(int elementID, bool usable)
	{
		// Element IDs outside 0 to 3 fall back to 0; SetItemData always passes 0 and SetNoItemData
		// passes -1, so item entries always use "bg_0".
		if (elementID < 0 || 3 < elementID)
		{
			elementID = 0;  // 属性なし
		}

		iconBaseSprite.spriteName = "bg_" + elementID;

		var color = iconBaseColor;
		// The original color is multiplied, so an unusable refresh halves it once, e.g. 1.0
		// becomes 0.5; usable calls restore it.
		color.r *= (usable ? 1.0f : 0.5f);
		color.g *= (usable ? 1.0f : 0.5f);
		color.b *= (usable ? 1.0f : 0.5f);

		iconBaseSprite.color = color;
	}

	void SetIcon(int iconID, bool usable)
	{
		if (0 <= iconID)
		{
			iconSprite.spriteName = "item_" + iconID;
		}
		else
		{
			iconSprite.spriteName = "no_item";
		}

		// As with the base sprite, an unusable icon gets half of each cached RGB channel while its
		// alpha is kept.
		var color = iconColor;
		color.r *= (usable ? 1.0f : 0.5f);
		color.g *= (usable ? 1.0f : 0.5f);
		color.b *= (usable ? 1.0f : 0.5f);

		iconSprite.color = color;
	}

	/// <summary>
	/// Sets the button's own tint for normal, hover and pressed alike, so the grey of an unusable
	/// entry holds under touch.
	/// </summary>
	void SetBackground(Color color)
	{
		gameObject.GetComponent<UIButton>().defaultColor = color;
		gameObject.GetComponent<UIButton>().hover		 = color;
		gameObject.GetComponent<UIButton>().pressed		 = color;
	}

	#endregion

}

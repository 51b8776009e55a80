using UnityEngine;

/// <summary>
/// The icon and the shown count of a thing a player receives, by its category.
/// </summary>
public static class ItemUtility
{
	public static Texture GetTexture(int category, int itemId)
	{
		return GetTexture((ItemCategory)category, itemId);
	}

	public static Texture GetTexture(ItemCategory category, int itemId)
	{
		string path;
		switch (category)
		{
		case ItemCategory.PARTS:
			path = AssetBundlePath.GetShipPartsTexturePath(itemId);
			break;
		case ItemCategory.SHIP:
			path = AssetBundlePath.GetShipTexturePath(itemId);
			break;
		case ItemCategory.SHIP_PLAN_PEACE:
			path = "Textures/Mission/Item/4_" + (itemId % 10);
			break;
		case ItemCategory.CHARACTER:
			path = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, itemId);
			break;
		case ItemCategory.CONSUME_ITEM:
			path = "Textures/MyPage/Item/" + itemId;
			break;
		default:
			// Currencies and points have one icon each, named by their category.
			path = "Textures/MyPage/Item/" + (int)category;
			break;
		}
		return ResourceLoader.Load<Texture>(path, true, false);
	}

	/// <summary>
	/// The number shown beside the icon.
	/// </summary>
	public static int GetCount(int category, int itemId, int amount)
	{
		return amount;
	}
}

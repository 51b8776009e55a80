/*
 * Base class for selection-grid cells that keeps the selected state in the name of the background
 * sprite. Awake finds that sprite through a chain of fallbacks. SetSelected swaps between the
 * plain and blue sprite names, and IsSelected reads the state back from the current name.
 */
using UnityEngine;

public class PartsSelectGridItem : MonoBehaviour
{
	private static readonly string BASE_SPRITE_NAME = "WindowFlat_Background";
	private static readonly string BASE_ON_SPRITE_NAME = "WindowFlat_Background_Blue";
	private static readonly string EMPTY_SPRITE_NAME = "WindowFlat_Background";
	private static readonly string EMPTY_ON_SPRITE_NAME = "WindowFlat_Background_Blue";

	UISprite baseSprite;

	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual void Awake()
	{
		// Looks first for a direct child named Base, then for the nested
		// GridItemBase(Clone)/BaseSprite path.
		Transform baseSpriteTransform = transform.FindChild("Base");
		if(baseSpriteTransform == null)
		{
			baseSpriteTransform = transform.FindChild("GridItemBase(Clone)/BaseSprite");
		}
		baseSprite = baseSpriteTransform.GetComponent<UISprite>();
		// A sprite with no atlas is replaced by its inner Base child, or by Base_Blaxk when Base
		// is missing.
		if(baseSprite.atlas == null)
		{
			Transform innerBase = baseSprite.transform.FindChild("Base");
			if(innerBase != null)
			{
				baseSprite = innerBase.GetComponent<UISprite>();
			}
			else
			{
				baseSprite = baseSprite.transform.FindChild("Base_Blaxk").GetComponent<UISprite>();
			}
		}
	}

	/// <summary>
	/// 選択するかどうか.
	/// </summary>
	public void SetSelected(bool selected)
	{
		// The base and empty pairs hold the same names, so selecting always ends on the blue name
		// and deselecting always ends on the plain one.
		if(selected)
		{
			if(baseSprite.spriteName == BASE_SPRITE_NAME)
			{
				baseSprite.spriteName = BASE_ON_SPRITE_NAME;
			}
			else
			{
				baseSprite.spriteName = EMPTY_ON_SPRITE_NAME;
			}
		}
		else
		{
			if(baseSprite.spriteName == BASE_ON_SPRITE_NAME)
			{
				baseSprite.spriteName = BASE_SPRITE_NAME;
			}
			else
			{
				baseSprite.spriteName = EMPTY_SPRITE_NAME;
			}
		}
	}

	/// <summary>
	/// 選択中かどうか.
	/// </summary>
	/// <returns>trueだと選択中.</returns>
	public bool IsSelected()
	{
		// No separate flag is stored, so a sprite name changed anywhere else changes the answer.
		return baseSprite.spriteName == BASE_ON_SPRITE_NAME || baseSprite.spriteName == EMPTY_ON_SPRITE_NAME;
	}
};

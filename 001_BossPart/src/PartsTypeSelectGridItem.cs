/*
 * Fills one parts list entry from a DockPartsData: a location text sprite, a slot number sprite,
 * the part name and a rarity star. Awake looks up the child widgets under the entry's Animation
 * object, so it must run before SetPartsType. An entry whose id is null is shown as empty, with a
 * gray name and no star.
 */
using UnityEngine;

public class PartsTypeSelectGridItem : MonoBehaviour
{
	/// <summary>
	/// Names longer than this many characters are cut and end with ...; for example, a 12-character
	/// name shows its first 10.
	/// </summary>
	public const int MAXIMUM_NUMBER = 10;

	private UISprite baseSprite;
	private UISprite partsTypeSprite;
	private UISprite partsTypeNumSprite;
	private UILabel partsNameLabel;

	private UISprite starSprite;

	void Awake()
	{
		Transform animationCTRL = gameObject.GetComponentInChildren<Animation>().transform;
		partsTypeSprite = animationCTRL.FindChild("Text_Type").GetComponent<UISprite>();
		partsTypeNumSprite = animationCTRL.FindChild("Text_No").GetComponent<UISprite>();
		partsNameLabel = animationCTRL.FindChild("PartsNameLabel").GetComponent<UILabel>();

		starSprite = animationCTRL.FindChild("StarSprite").GetComponent<UISprite>();
	}

	public void SetPartsType(DockPartsData partsData)
	{
		switch (partsData.location)
		{
		case DockPartsData.PartsLocation.HEAD:
			partsTypeSprite.spriteName = "text_head";
			break;
		case DockPartsData.PartsLocation.TOP:
			partsTypeSprite.spriteName = "text_top";
			break;
		case DockPartsData.PartsLocation.BOT:
			partsTypeSprite.spriteName = "text_bottom";
			break;
		case DockPartsData.PartsLocation.TAIL:
			partsTypeSprite.spriteName = "text_tail";
			break;
		case DockPartsData.PartsLocation.SIDE:
			partsTypeSprite.spriteName = "text_side";
			break;
		// Any other location keeps the previous sprite name.
		default:
			break;
		}
		// Slot numbers are 1-based on screen: index 0 uses text_1.
		partsTypeNumSprite.spriteName = "text_" + (partsData.index + 1);
		
		// テキストをサイズ調整
		partsTypeSprite.SetDimensions(partsTypeSprite.GetAtlasSprite().width, partsTypeSprite.GetAtlasSprite().height);
		partsTypeNumSprite.SetDimensions(partsTypeNumSprite.GetAtlasSprite().width, partsTypeNumSprite.GetAtlasSprite().height);
		
		if (partsData.id == null)
		{
			SetPartsName(DockStrings.Empty);
			partsNameLabel.color = new Color(180f / 255f, 180f / 255f, 180f / 255f);
			SetRarity(0);
		}
		else
		{
			SetPartsName(partsData.name);
			partsNameLabel.color = Color.white;
			SetRarity(partsData.rarity);
		}
	}

	private void SetPartsName(string partsName)
	{
		if(partsName.Length > MAXIMUM_NUMBER){
			partsNameLabel.text = partsName.Substring(0, MAXIMUM_NUMBER) + "...";
		}
		else{
			partsNameLabel.text = partsName;
		}
	}
	
	private void SetRarity(int rarity)
	{
		// Rarity 0 hides the star; otherwise rarity 3, for example, uses star_3.
		if (rarity == 0)
		{
			NGUITools.SetActive(starSprite.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(starSprite.gameObject, true);
			starSprite.spriteName = "star_" + rarity;
		}
	}
}

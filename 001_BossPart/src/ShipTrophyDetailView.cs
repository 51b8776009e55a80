/*
 * Displays a ship whose detail view ShowShipDetail picks when trophy data is present. Awake stops
 * the Animation from playing by itself and looks up labels by fixed child names. SetShipTrophyData
 * then fills the ship name, the get-condition message and the trophy description.
 */
using UnityEngine;

public class ShipTrophyDetailView : MonoBehaviour
{
	private UILabel shipNameLabel;

	private UISprite starSprite;

	private UILabel trophyGetConditionLabel;

	private UILabel trophyNeedConditionLabel;

	/// <summary>
	/// ShipNameLabel, TrophyGetConditionLabel and TrophyNeedConditionLabel must exist as children;
	/// StarSprite may be missing.
	/// </summary>
	private void Awake()
	{
		if (base.gameObject.GetComponent<Animation>() != null)
		{
			base.gameObject.GetComponent<Animation>().playAutomatically = false;
		}
		this.shipNameLabel = base.transform.FindChild("ShipNameLabel").GetComponent<UILabel>();
		Transform starTransform = base.transform.FindChild("StarSprite");
		if (starTransform != null)
		{
			this.starSprite = starTransform.GetComponent<UISprite>();
		}
		this.trophyGetConditionLabel = base.transform.FindChild("TrophyGetConditionLabel").GetComponent<UILabel>();
		this.trophyNeedConditionLabel = base.transform.FindChild("TrophyNeedConditionLabel").GetComponent<UILabel>();
	}

	/// <summary>
	/// shipData.trophyData must not be null.
	/// </summary>
	public void SetShipTrophyData(DockShipData shipData)
	{
		this.SetShipName(shipData.shipName);
		this.SetRarity(shipData.rarity);
		this.SetTrophyGetCondition(shipData.message);
		this.SetTrophyNeedCondition(shipData.trophyData.desc);
	}

	private void SetShipName(string shipName)
	{
		this.shipNameLabel.text = shipName;
	}

	/// <summary>
	/// Ignores the rarity value and only hides the star sprite when one exists.
	/// </summary>
	private void SetRarity(int rarity)
	{
		if (this.starSprite == null)
		{
			return;
		}
		NGUITools.SetActive(this.starSprite.gameObject, false);
	}

	private void SetTrophyGetCondition(string condition)
	{
		this.trophyGetConditionLabel.text = condition;
	}

	private void SetTrophyNeedCondition(string condition)
	{
		this.trophyNeedConditionLabel.text = condition;
	}
}

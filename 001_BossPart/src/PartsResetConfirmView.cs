/*
 * Declares a nested helper that binds a name label and a rarity star sprite under a given object
 * and fills them from a DockPartsData. The outer component has no fields or methods of its own.
 */
using UnityEngine;

/// <summary>
/// パーツ解除確認ビュー
/// </summary>
public class PartsResetConfirmView : MonoBehaviour
{
	// 解除情報ビュー
	private class PartsResetView
	{
		UILabel partsNameLabel;				// 艤装の名称表示用
		UISprite starSprite;				// レア度表示用

		//<View生成>
		public PartsResetView(GameObject parentObject)
		{
			partsNameLabel = parentObject.transform.FindChild("PartsNameLabel").GetComponent<UILabel>();
			starSprite = parentObject.transform.FindChild("StarSprite").GetComponent<UISprite>();
		}
		// パーツ情報をセット
		public void SetPartsData(DockPartsData partsData)
		{
			SetPartsName(partsData.name);
			SetRarity(partsData.rarity);
		}

		// パーツ名をセットする
		private void SetPartsName(string partsName)
		{
			// A null name shows DockStrings.Empty in grey; any other name is shown in white.
			if(partsName == null)
			{
				partsNameLabel.text = DockStrings.Empty;
				partsNameLabel.color = new Color(0.7058824f, 0.7058824f, 0.7058824f);
			}
			else
			{
				partsNameLabel.text = partsName;
				partsNameLabel.color = Color.white;
			}
		}

		// レア度をセットする
		private void SetRarity(int rarity)
		{
			// 空の場合はレア度を表示しない
			if(rarity == 0)
			{
				NGUITools.SetActive(starSprite.gameObject, false);
				return;
			}

			NGUITools.SetActive(starSprite.gameObject, true);
			starSprite.spriteName = "star_" + rarity;
		}
	};
}

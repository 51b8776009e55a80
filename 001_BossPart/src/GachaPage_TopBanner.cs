/*
 * A banner that, besides the image handled by its base class, fills a fixed set of inspector-wired
 * gacha buttons from the "gacha_info" list. SetData copies each server entry into the GachaInfo at
 * the same index, then calls the base SetData, which loads the banner texture and invokes
 * onFinish. OnClickButton finds the GachaInfo for the clicked button and opens GachaConfirmPopup
 * with its message, item, price and counts. On confirm, it passes the api type, gacha id, item id
 * and chosen count to GachaManager.OnExecuteGacha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// トップページのバナー
/// </summary>
public class GachaPage_TopBanner : GachaPage_TopBannerBase
{
	#region json
	private static readonly string JSON_BANNER_GACHA_INFO = "gacha_info";
	#endregion // json

	#region リスト

	/// <summary>
	/// ガチャバナーのガチャ情報
	/// </summary>
	[System.Serializable]
	public class GachaInfo
	{
		/// <summary>
		/// Each GachaInfo pairs one button's UI widgets with the values read from one "gacha_info"
		/// entry.
		/// </summary>
		[SerializeField]
		private GameObject button = null;

		[SerializeField]
		private UITexture itemTexture = null;

		[SerializeField]
		private UILabel lblPrice = null;

		[SerializeField]
		private UILabel lblButton = null;

		[SerializeField]
		private UILabel restDays = null;

		#region データ
		/// <summary>
		/// Fields keep their previous values, initially 0, for any key missing from an entry. The
		/// exception is gachaId, which becomes -1.
		/// </summary>
		private int gachaId = 0; //!< ガチャid
		private int gachaApiType = 0; //!< ガチャのapi
		private int gachaMaxCount = 0; //!< ガチャの最大数
		private int itemId = 0; //!< 使用アイテムid
		private int objectCategory = 0; //!< ガチャ対象の所持アイテムカテゴリ
		private int itemHaveCount = 0; //!< ガチャ対象の所持アイテム数
		private int price = 0; //!< 値段
		private string confirmMessage = string.Empty; //!< 確認メッセージ
		#endregion // データ


		#region Get
		/// <summary>
		/// ボタン用オブジェクト
		/// </summary>
		public GameObject Button
		{
			get
			{
				return button;
			}
		}

		/// <summary>
		/// ガチャId
		/// </summary>
		public int GachaId
		{
			get
			{
				return gachaId;
			}
		}

		/// <summary>
		/// ガチャ種別
		/// </summary>
		public int GachaApiType
		{
			get
			{
				return gachaApiType;
			}
		}

		/// <summary>
		/// ガチャ最大回数
		/// </summary>
		public int GachaMaxCount
		{
			get
			{
				return gachaMaxCount;
			}
		}

		/// <summary>
		/// 使用アイテムid
		/// </summary>
		public int ItemId
		{
			get
			{
				return itemId;
			}
		}

		/// <summary>
		/// 使用アイテムカテゴリ
		/// </summary>
		public int ObjectCategory
		{
			get
			{
				return objectCategory;
			}
		}

		/// <summary>
		/// 所持数
		/// </summary>
		public int ItemHaveCount
		{
			get
			{
				return itemHaveCount;
			}
		}

		/// <summary>
		/// 値段、使用量
		/// </summary>
		public int Price
		{
			get
			{
				return price;
			}
		}


		/// <summary>
		/// 確認メッセージ
		/// </summary>
		public string ConfirmMessage
		{
			get
			{
				return confirmMessage;
			}
		}

		#endregion // Get

		#region データ仕込み
		public void SetData(Dictionary<string, object> data)
		{
			// ガチャId
			if (data.ContainsKey("gacha_id"))
			{
				gachaId = data.GetObject<int>("gacha_id");
			}
			else
			{
				// -1 marks a missing id. The error is also reported through GachaManager.OnError.
				gachaId = -1;
				GachaManager.OnError("GachaId Error",GachaErrorType.Exception);
			}

			// アイテム種別
			if (data.ContainsKey("object_category"))
			{
				// object_category is read before item_id because the texture lookup below uses
				// both values. If the key is absent, the previous or default category is used.
				objectCategory = data.GetObject<int>("object_category");
			}

			// アイテムid
			if (data.ContainsKey("item_id"))
			{
				itemId = data.GetObject<int>("item_id");
				// The item icon texture is looked up by the category and item id.
				itemTexture.mainTexture = ItemUtility.GetTexture(objectCategory, itemId);
			}

			// ガチャ種別
			if (data.ContainsKey("api_type"))
			{
				gachaApiType = data.GetObject<int>("api_type");
			}

			// ガチャ最大回数
			if (data.ContainsKey("gacha_max_count"))
			{
				gachaMaxCount = data.GetObject<int>("gacha_max_count");
			}

			// アイテム所持数
			if (data.ContainsKey("item_have_count"))
			{
				itemHaveCount = data.GetObject<int>("item_have_count");
			}
			// 値段
			if (data.ContainsKey("price"))
			{
				price = data.GetObject<int>("price");
			}

			// アイテムラベル
			if (data.ContainsKey("item_use_label"))
			{
				lblPrice.text = data.GetObject<string>("item_use_label");
			}

			// ボタンラベル
			if (data.ContainsKey("button_label"))
			{
				lblButton.text = data.GetObject<string>("button_label");
			}

			// 確認メッセージ
			if (data.ContainsKey("confirm_message"))
			{
				confirmMessage = data.GetObject<string>("confirm_message");
			}

			if (data.ContainsKey("rest_days"))
			{
				// Writes the remaining day count wrapped in NGUI color tags. A count of 3 appears
				// as the number 3, colored, between the surrounding text. A missing key clears the
				// label.
				restDays.text = string.Format("あと[FFD800FF]{0}[FFFFFF]日", data.GetObject<int>("rest_days"));
			}
			else
			{
				restDays.text = null;
			}

			if (data.ContainsKey("is_play"))
			{
				// A true "is_play" disables the button. A missing key leaves the button's current
				// enabled state.
				button.GetComponent<UIButton>().isEnabled = !data.GetObject<bool>("is_play");
			}
		}
		#endregion // データ仕込み

	}

	#endregion // リスト

	/// <summary>
	/// Inspector order must match the server order: entry i of "gacha_info" configures
	/// listGachaInfo[i].
	/// </summary>
	[SerializeField]
	private List<GachaInfo> listGachaInfo = new List<GachaInfo>();

	/// <summary>
	/// データ設定
	/// </summary>
	/// <param name="data">apiから取得したデータ</param>
	/// <param name="onFinish">終了時</param>
	/// <returns></returns>
	protected override IEnumerator SetData(Dictionary<string, object> data, Action<GachaPage_TopBannerBase> onFinish)
	{
		if (data.ContainsKey(JSON_BANNER_GACHA_INFO))
		{
			// ガチャ情報リストの取得
			List<object> gachaInfoList = data.GetObject<List<object>>(JSON_BANNER_GACHA_INFO);

			// A count mismatch is only reported, and the entries are still applied by index.
			if(gachaInfoList.Count != listGachaInfo.Count)
			{
				GachaManager.OnError("GachaPage_TopBanner : JsonError \"" + JSON_BANNER_GACHA_INFO +"\" button count not equal.",GachaErrorType.Exception);
			}

			for (int i = 0; i < gachaInfoList.Count; ++i)
			{
				Dictionary<string, object> gachaInfo = (Dictionary<string, object>)gachaInfoList[i];

				listGachaInfo[i].SetData(gachaInfo);
			}
		}
		else
		{
			GachaManager.OnError("GachaPage_TopBanner : JsonError \"" + JSON_BANNER_GACHA_INFO + "\"",GachaErrorType.Exception);
		}

		// The base SetData runs last, so the buttons are filled before onFinish fires.
		yield return base.SetData(data, onFinish);
	}

	/// <summary>
	/// ガチャ回すボタンが押された
	/// </summary>
	/// <param name="buttonObject"></param>
	public void OnClickButton(GameObject buttonObject)
	{
		// Matches the clicked object by reference against each button. A click from an object not
		// in the list does nothing.
		for (int i = 0; i < listGachaInfo.Count; ++i)
		{
			if (buttonObject == listGachaInfo[i].Button)
			{
				GachaConfirmPopup.Instance.OpenPopup(
					listGachaInfo[i].ConfirmMessage,
					listGachaInfo[i].ObjectCategory,
					listGachaInfo[i].ItemId,
					listGachaInfo[i].Price,
					listGachaInfo[i].ItemHaveCount,
					listGachaInfo[i].GachaMaxCount,
					confirm =>
					{
						// confirm.GachaCount carries the number of draws chosen in the popup.
						GachaManager.Instance.OnExecuteGacha(
								listGachaInfo[i].GachaApiType,
								listGachaInfo[i].GachaId,
								listGachaInfo[i].ItemId,
								confirm.GachaCount
							);
					});
				break;
			}
		}
			
	}
}

/*
 * Shows a queue of gift and message entries one at a time, using a message popup for entries of
 * type 1 and a gift window for every other type. SetGiftDataList stores the queue, picks the
 * window for the first entry and sets a flag. Update then waits for the loading screen to
 * deactivate before it shows that window. After that, Update reopens and resets the active window
 * whenever both windows are hidden. CheckNextDataList moves to the next non-null entry and
 * switches windows through PlayMaker reset and close events. When the queue runs out, it fires the
 * end callback once, clears the queue and opens the campaign login bonus window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static MainMenuModel;

/// <summary>
/// メニューのウィンドウ、プレゼント情報を表示するスクリプト
/// </summary>
public class MenuGiftData : MonoBehaviour
{
	/// <summary>
	/// Height limit in pixels for the item image; LoadServerTexture scales taller textures down
	/// proportionally to this height.
	/// </summary>
	private const int MAX_ITEM_HEIGHT = 96;
	
	#region PlayMakerから使うもの

	// playmakerから使う
	GameObject activeWindow;
	GameObject inActiveWindow;

	public GameObject gift_window;
	public GameObject message_window;

	public UILabel		detailLabel;
	public UITexture	itemTexture;    

	public UILabel			 popup_detailLabel;

	#endregion

	/// <summary>
	/// The caller's own list is stored here, not a copy, so CheckNextDataList's Clear empties the
	/// caller's list too.
	/// </summary>
	List<GiftData> giftDataList;
	
	/// <summary>
	/// Index of the entry currently on screen.
	/// </summary>
	int listIndex;
	Action endEvent;
	/// <summary>
	/// Raised by SetGiftDataList so that the first window appears only once the loading screen is
	/// gone.
	/// </summary>
	bool isStartOpenWindow = false;

	/// <summary>
	/// Fills any inspector references left empty by finding child objects by name: the two windows
	/// under this object, the detail label and item texture under the gift window, and the message
	/// label under the popup.
	/// </summary>
	void Awake()
	{
		if(gift_window == null) {
			gift_window = transform.FindChild("MenuGiftWindow").gameObject;
		}

		if(message_window == null) {
			message_window = transform.FindChild("PopUpWindow_ForMyPage").gameObject;
		}


		if(detailLabel == null) {
			detailLabel = gift_window.transform.FindChild("Label").GetComponent< UILabel >();
		}
		if(itemTexture == null) {
			itemTexture = gift_window.transform.FindChild("itemTexture").GetComponent< UITexture >();
		}

		if(popup_detailLabel == null) {
			popup_detailLabel = message_window.transform.FindChild("Label_message").GetComponent< UILabel >();
		}

	}
	
	void Update()
	{
		// The queue is finished or was never set. Each frame, open the login bonus window if it is
		// not open, the loading screen's Container child is inactive and no stamp card instance
		// exists.
		if(giftDataList == null || giftDataList.Count == listIndex ) {
			//任意のメッセージも終了したらログインボーナス
			if(CampaignLoginBonusWindow.instance != null){ 
				if(!CampaignLoginBonusWindow.instance.isOpen && !BaseSingleton< Loading >.Instance.transform.FindChild("Container").gameObject.activeInHierarchy && Bonus_StampCard.Instance == null){  //ログボがまだ開いていない時に開く
								CampaignLoginBonusWindow.instance.OpenWindow();
				}
			}
			return;
		}

		// The first window is shown without a reset event; it only waits for Loading to
		// deactivate.
		if(isStartOpenWindow) {
			if(!BaseSingleton< Loading >.Instance.activeSelf) {
				//ローディングが閉じればダイアログを出す
				activeWindow.SetActive(true);
				isStartOpenWindow = false;
			}
			return;
		}

		// When switching window types, CheckNextDataList closes the old window. Once it is hidden,
		// this path opens the new window and sends it a reset.
		if(activeWindow.activeSelf || inActiveWindow.activeSelf) {
			return;
		}

		// windowを開く
		activeWindow.SetActive(true);
		activeWindow.GetComponent< PlayMakerFSM >().SendEvent("GoResetWindow");

	}

	/// <summary>
	/// 次のリストを持ったウィンドウを開く
	/// </summary>
	public void CheckNextDataList()
	{
		// Null entries are skipped. For example, [A, null, B] at index 0 advances to index 2.
		listIndex += 1;

		while(listIndex < giftDataList.Count) {
			//データが無かったら処理をスルー
			if(giftDataList[listIndex] == null) {
				listIndex += 1;
				continue;
			}

			var prevWindow = activeWindow;

			if(giftDataList[listIndex].type == 1) {
				activeWindow = message_window;
				inActiveWindow = gift_window;
			}
			else {
				activeWindow = gift_window;
				inActiveWindow = message_window;
			}


			// 同じウィンドウだったら、リセットイベントを起こす
			if(prevWindow.name == activeWindow.name) {
				activeWindow.GetComponent< PlayMakerFSM >().SendEvent("GoResetWindow");
			}
			else if(inActiveWindow.activeSelf) {
				// 非表示にする
				inActiveWindow.GetComponent< PlayMakerFSM >().SendEvent("GoCloseWindow");
			}

			return;
		}

		// 終了時に実行するコールバックがあるなら実行
		if(endEvent != null) {
			endEvent();
			endEvent = null;
		}

		// Clearing makes Count equal 0; with listIndex back at 0, Update treats the queue as finished.
		giftDataList.Clear();
		listIndex = 0;

		// The last window is closed here, and the login bonus window is opened directly.
		if(activeWindow.activeSelf) {
			activeWindow.GetComponent< PlayMakerFSM >().SendEvent("GoCloseWindow");
		}
		if(CampaignLoginBonusWindow.instance != null) {
			CampaignLoginBonusWindow.instance.OpenWindow();
		}

	}

	/// <summary>
	/// ウィンドウに表示するプレゼント情報データをセットする
	/// </summary>
	/// <param name="giftDataList">プレゼント情報データのリスト</param>
	public void SetGiftDataList(List<GiftData> giftDataList, Action endEvent = null)
	{
		// Index 0 is read directly below, so the list must be non-empty and its first entry
		// non-null.
		this.giftDataList = giftDataList;
		this.endEvent = endEvent;
		
		listIndex = 0;

		if(giftDataList[listIndex].type == 1) {
			activeWindow = message_window;
			inActiveWindow = gift_window;
		}
		else {
			activeWindow = gift_window;
			inActiveWindow = message_window;
		}
		
		// ウィンドウを非アクティブにしておく
		inActiveWindow.SetActive(false);
		
		// ウィンドウを開くトリガーで情報を読みこめるように、フラグを立てておく
		isStartOpenWindow = true;
	}

	/// <summary>
	/// ポップアップ下のウィンドウを表示する
	/// </summary>
	public void SetGiftWindow()
	{
		// Fills the active window from the entry at listIndex. A type 1 entry only sets the popup
		// text.
		if(giftDataList == null || giftDataList.Count <= 0) {
			// データが無いのでウィンドウを閉じる
			activeWindow.SetActive(false);
			return;
		}
		
		var data = giftDataList[listIndex];

		if(data.type == 1) {
			popup_detailLabel.text = data.detail_message;
			return;
		}


		// プレゼント内容
		this.detailLabel.text = data.detail_message;

		// アイテムの有無に関わらずアイテム欄を表示しておく
		itemTexture.transform.parent.gameObject.SetActive(true);

		// The item frame is shown at once; the image itself stays hidden until the download
		// succeeds.
		StartCoroutine(LoadServerTexture(data, itemTexture));
	}

	/// <summary>
	/// テクスチャの読み込みと設定を行うコルーチン
	/// </summary>
	/// <param name="giftData">プレゼント情報データ.</param>
	/// <param name="setTex">設定先のUITexture.</param>
	private IEnumerator LoadServerTexture(GiftData giftData, UITexture setTex )
	{
		// Hidden first so that the previous item's image does not stay visible while the new one
		// downloads.
		setTex.gameObject.SetActive(false);
		
		// The URL is the image host plus "/" plus image_path. If the download fails, nothing below
		// runs and the image stays hidden.
		using(var www = new WWW(EnvironmentConfig.ImageHostURL + "/" + giftData.image_path)) {
			yield return www;
			
			if(string.IsNullOrEmpty(www.error)) {
				// 取得に成功
				setTex.mainTexture = www.texture;
				setTex.mainTexture.wrapMode = TextureWrapMode.Clamp;
				setTex.width  = setTex.mainTexture.width;
				setTex.height = setTex.mainTexture.height;

				// ウィンドウに入らないくらいの大きさだったら96pxに縮小する
				if(setTex.height > MAX_ITEM_HEIGHT) {
					// Example: a 200x192 texture gives a scale of 96/192 = 0.5, which becomes
					// 100x96.
					var size = (float)MAX_ITEM_HEIGHT / (float)setTex.height;
					setTex.width  = (int)((float)setTex.width  * size);
					setTex.height = (int)((float)setTex.height * size);
				}
				
				// ウィンドウのサイズをいい感じに変更する
				var itemWindow = setTex.parent.gameObject.GetComponent< UISprite >();
				// The frame adds 24 pixels in each dimension, for example 100x96 becomes 124x120.
				itemWindow.width  = setTex.width  + 24;
				itemWindow.height = setTex.height + 24;
				// テクスチャが読み込めなかったら
				if(setTex.mainTexture == null) {
					detailLabel.transform.localPosition = Vector3.zero;
				}
				else {
					// テクスチャが読み込めたら表示
					setTex.gameObject.SetActive(true);
				}
			}
		}
	}
}

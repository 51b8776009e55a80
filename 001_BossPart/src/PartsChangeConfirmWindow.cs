/*
 * Shows the part-change confirmation as a MessageWindow with a cancel button and a decide button.
 * CreateWindow adds this component to a parent object, and its Awake instantiates the view prefab.
 * Open then attaches a PartsChangeConfirmView to that instance, fills it with the before and after
 * parts, and opens the base window with the two button handlers. After opening, CreateWindow moves
 * the window to the dock UI layer and enables the back board sprite. The decide handler closes the
 * window and runs the caller's callback, the cancel handler is ignored during the dock tutorial,
 * and the closed callback destroys the component.
 */
using UnityEngine;

/// <summary>
/// 艦装変更確認ウィンドウ
/// </summary>
public class PartsChangeConfirmWindow : MessageWindow
{
	public delegate void CallbackButton();

	GameObject partsChangeConfirmView;		// パーツ変更確認ビュー(毎回新規で コンポーネントを貼り直すため紐足させない

	CallbackButton cb_btn_decide;			// 決定ボタンが押されたときのコールバック
	CallbackButton cb_btn_cancel;			// キャンセルボタンが押されたときのコールバック

	//==========================================
	// ウィンドウ生成関数
	//------------------------------------------
	public static PartsChangeConfirmWindow CreateWindow(GameObject parentGameObject, DockPartsData beforePartsData, DockPartsData afterPartsData, CallbackButton decideCallback, CallbackButton cancelCallback)
	{
		PartsChangeConfirmWindow retWindow = parentGameObject.AddComponent<PartsChangeConfirmWindow>();

		// Open relies on partsChangeConfirmView having been created by Awake during AddComponent.
		retWindow.Open(beforePartsData, afterPartsData, decideCallback, cancelCallback);

		// メッセージウィンドウのレイヤーを書き換え
		NGUITools.SetLayer(retWindow.message_window, DockUIManager.NGUI_LAYER_ID);
		retWindow.back_board.GetComponent<UISprite>().enabled = true;

		return retWindow;
	}

	//==========================================
	// 内部変数初期化
	//------------------------------------------
	public override void Awake()
	{
		base.Awake();

		var t = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/PartsChangeConfirmView", false, false);
		partsChangeConfirmView = Object.Instantiate(t);
		t = null;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}




	//==========================================
	// 開く
	//------------------------------------------
	public void Open(DockPartsData beforePartsData, DockPartsData afterPartsData, CallbackButton decideCallback, CallbackButton cancelCallback)
	{
		// コールバック登録
		cb_btn_decide = decideCallback;
		cb_btn_cancel = cancelCallback;

		// ビューの準備
		var partsChangeConfirmView_script = partsChangeConfirmView.AddComponent<PartsChangeConfirmView>();
		partsChangeConfirmView_script.transform.localPosition = new Vector3(0, 0, 0);
		// Must follow AddComponent, since the view's Awake is what finds the two info panels that
		// SetPartsData writes into.
		partsChangeConfirmView_script.SetPartsData(beforePartsData, afterPartsData);

		// ウィンドウ設定登録
		MessageWindow.OpenParam openParam = new MessageWindow.OpenParam();
		openParam.Init(
			partsChangeConfirmView,
			DockStrings.Cancel,				// 上段：中央のメッセージ
			string.Empty,							// 上段：右側のメッセージ
			DockStrings.PartsChangeConfirmDecision,	// 下段：左側のメッセージ
			string.Empty,							// 下段：中央のメッセージ
			OnClickNoButton,						// 下段：左ボタン コールバック	NULLでボタンを消す
			null,									// 下段：中央ボタン コールバック	NULLでボタンを消す
			OnClickYesButton,						// 下段：右ボタン コールバック	NULLでボタンを消す
			null,									// 上段の×ボタン コールバック	NULLでボタンを消す
			CallbackClosed,							// ウィンドウ用のコールバック	NULLで強制非表示しない
			800,									// 横幅 ※0でデザイン上の指定値を使用
			480,									// 縦幅 ※0でデザイン上の指定値を使用
			false,									// サウンドON/OFF
			null									// サウンド序数
		);

		// ウィンドウを開く
		base.Open(openParam);
	}




	//==========================================
	// ボタンが押された
	//------------------------------------------
	private void OnClickYesButton()
	{
		Close();
		cb_btn_decide();

		// In the tutorial, a decide press also moves the tutorial to step 15, after the caller's
		// callback has run.
		if(BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			DockTutorialManager.Instance().SetTotorialStep(DockTutorialManager.STEP.TUTORIAL_STEP15);
		}
	}
	private void OnClickNoButton()
	{
		// During the tutorial a cancel press does nothing, so decide is the only way out.
		if (BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			return;
		}

		Close();
		cb_btn_cancel();
	}

	// ウィンドウコールバック登録
	private void CallbackClosed()
	{
		// Removes this component only, not the GameObject it was added to.
		Object.Destroy(this);
	}
};

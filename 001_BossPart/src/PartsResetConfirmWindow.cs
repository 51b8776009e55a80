/*
 * Shows the part-removal confirmation as a MessageWindow in one of two layouts. CreateWindow adds
 * this component, and its Awake instantiates the view prefab. CreateWindow then opens the yes/no
 * layout, or, when isReset is false, retitles the view with DockStrings.NotReset and opens a
 * layout with a single return button. In both cases it moves the window to the dock UI layer and
 * enables the back board sprite. Button handlers close the window before calling back. The closed
 * callback runs the caller's close delegate and then destroys the component, so each delegate must
 * be non-null by the time its handler runs.
 */
using UnityEngine;

/// <summary>
/// 艦装解除確認ウィンドウ
/// </summary>
public class PartsResetConfirmWindow : MessageWindow
{
	public delegate void CallbackButton();

	GameObject partsChangeConfirmView;		// パーツ変更確認ビュー(毎回新規で コンポーネントを貼り直すため紐足させない

	CallbackButton cb_btn_decide;			// 決定ボタンが押されたときのコールバック
	CallbackButton cb_btn_cancel;			// キャンセルボタンが押されたときのコールバック
	/// <summary>
	/// Invoked from CallbackClosed just before this component is destroyed.
	/// </summary>
	CallbackButton cb_btn_close;			// 閉じるを押されたときのコールバック

	//==========================================
	// ウィンドウ生成関数
	//------------------------------------------
	public static PartsResetConfirmWindow CreateWindow(bool isReset, GameObject parentGameObject, CallbackButton decideCallback, CallbackButton cancelCallback, CallbackButton cb_btn_close)
	{
		PartsResetConfirmWindow retWindow = parentGameObject.AddComponent<PartsResetConfirmWindow>();
		if(isReset == false)
		{
			// Relies on Awake having already instantiated the view during AddComponent, so the
			// title child can be found here.
			GameObject title = retWindow.partsChangeConfirmView.transform.FindChild("TitleLabel").gameObject;
			title.GetComponent<UILabel>().text = DockStrings.NotReset;
			retWindow.NotResetOpen(decideCallback, cancelCallback, cb_btn_close);
		}
		else
		{
			retWindow.Open(decideCallback, cancelCallback, cb_btn_close);
		}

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

		var prefab = ResourceLoader.Load<GameObject>("Prefabs/Dock/UI/PartsResetConfirmView", false, false);
		partsChangeConfirmView = Object.Instantiate(prefab);
		prefab = null;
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
	public void Open(CallbackButton decideCallback, CallbackButton cancelCallback, CallbackButton cb_btn_close)
	{
		// コールバック登録
		cb_btn_decide = decideCallback;
		cb_btn_cancel = cancelCallback;
		// The this. prefix is needed because the parameter shares the field's name.
		this.cb_btn_close = cb_btn_close;

		// ウィンドウ設定登録
		MessageWindow.OpenParam openParam = new MessageWindow.OpenParam();
		// The left button goes to OnClickNoButton and the right to OnClickYesButton; the center
		// and close buttons are removed by passing null.
		openParam.Init(
			partsChangeConfirmView,
			DockStrings.No,				// 上段：中央のメッセージ
			string.Empty,							// 上段：右側のメッセージ
			DockStrings.Yes,	// 下段：左側のメッセージ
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

	/// <summary>
	/// Registers callbacks the same way as Open, but wires only the center button, to
	/// OnClickNoButton. The null left and right handlers remove those buttons, so the decide
	/// callback is never reached from this layout.
	/// </summary>
	public void NotResetOpen(CallbackButton decideCallback, CallbackButton cancelCallback, CallbackButton cb_btn_close)
	{
		// コールバック登録
		cb_btn_decide = decideCallback;
		cb_btn_cancel = cancelCallback;
		this.cb_btn_close = cb_btn_close;

		// ウィンドウ設定登録
		MessageWindow.OpenParam openParam = new MessageWindow.OpenParam();
		openParam.Init(
			partsChangeConfirmView,
			string.Empty,                         // 上段：中央のメッセージ
			DockStrings.Return,                   // 上段：右側のメッセージ
			string.Empty,   // 下段：左側のメッセージ
			string.Empty,                         // 下段：中央のメッセージ
			null,                                 // 下段：左ボタン コールバック	NULLでボタンを消す
			OnClickNoButton,                      // 下段：中央ボタン コールバック	NULLでボタンを消す
			null,                                 // 下段：右ボタン コールバック	NULLでボタンを消す
			null,                                 // 上段の×ボタン コールバック	NULLでボタンを消す
			CallbackClosed,                       // ウィンドウ用のコールバック	NULLで強制非表示しない
			800,                                  // 横幅 ※0でデザイン上の指定値を使用
			480,                                  // 縦幅 ※0でデザイン上の指定値を使用
			false,                                // サウンドON/OFF
			null                                  // サウンド序数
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
		// callback.
		if(BaseSingleton<GameWork>.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL)
		{
			DockTutorialManager.Instance().SetTotorialStep(DockTutorialManager.STEP.TUTORIAL_STEP15);
		}
	}
	private void OnClickNoButton()
	{
		// During the tutorial this returns early, which in the NotResetOpen layout leaves the
		// single return button with no effect.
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
		// The caller's close delegate runs first; then only this component is removed, not its
		// GameObject.
		cb_btn_close();
		Object.Destroy(this);
	}
};

/*
 * Sets up the ship dock scene and passes UI requests to the components that do the work. Awake
 * publishes the static instance and hides any loading screen. Start instantiates the dock prefab
 * and reads the ship's starting pose from a marker object. It then adds the parts, UI and touch
 * components to this GameObject, so the touch component can be handed the parts manager's ship
 * info. After each model change, the methods below copy that ship info reference to the touch
 * component again. Escape presses run backAction, with a one-second latch reset by a coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ドック管理
/// </summary>
public class DockManager : MonoBehaviour
{
	/// <summary>パーツ変更関連</summary>
	public DockShipPartsManager partsManager;
	
	/// <summary>UI表示関連</summary>
	public DockUIManager uiManager;
	
	/// <summary>操作関連</summary>
	public DockTouchManager touchManager;
	
	public GlobalMenuViewObject globalMenuViewObject;
	
	/// <summary>チュートリアル用コントローラー</summary>
	public DockTutorialManager tutorialManager;

	/// <summary>戻る</summary>
	public System.Action backAction = null;

	/// <summary>戻る日AndroidとMacのイベントが両方反応するための工夫</summary>
	[HideInInspector]
	private bool isBack = false;

	/// <summary>シングルトンインスタンス</summary>
	public static DockManager instance
	{
		get;
		private set;
	}

	virtual public void Awake()
	{
		Application.targetFrameRate = 60;

		// ロードが有ったら閉じる
		if (Loading.Instance != null)
		{
			Loading.Instance.SetActive(false);
		}

		Initialize.Check();

		// シングルトン設定
		instance = this;

		AtlasUtil.CheckAndSetAllMaterialTexture();
	}

	// Use this for initialization
	virtual public void Start()
	{
		// UIサイズ調整
		NguiSetting.ResizeScreen();
		GameObject uiframe = GameObject.Find(UIManager.UIFRAME_PATH);
		uiframe.transform.localScale = NguiSetting.GetAdjustScreen();
		// ドック生成
		GameObject dockPrefab = ResourceLoader.Load<GameObject>("Prefabs/Dock/dock000/dock000", true, false);
		Instantiate(dockPrefab);
		
		// The marker is looked up by name after the dock prefab is instantiated. Its transform
		// supplies the ship's default position and rotation.
		GameObject dummy = GameObject.Find("dummy000");
		Transform defaultTransform = dummy.transform;
		// Unity defers Destroy until the end of the frame, so the marker's transform can still be
		// read while Init copies its pose below.
		Destroy(dummy);
		
		// パーツ生成
		DockJson dockParam = GameWork.Instance.dock_work.dockJson;
		// AddComponent runs Awake at once, so the parts manager's BattleShipInfo exists before
		// Init and before the touch manager copies it.
		partsManager = gameObject.AddComponent<DockShipPartsManager>();
		partsManager.Init(dockParam, defaultTransform);
		
		uiManager = gameObject.AddComponent<DockUIManager>();
		uiManager.ShowShipSelectPanel();
		
		touchManager = gameObject.AddComponent<DockTouchManager>();
		// The touch manager shares the same ship info object, so swipes and pinches act on the
		// model the parts manager builds.
		touchManager.bsi = partsManager.bsi;
		
		// 背景の画面移動用オブジェクトが残っていたら消しておく
		KillSimpleWebView();
		
		// 戻る
		SetBackAction();
		
		SoundManager.PlayBgm("bgm_1004");
		
		// チュートリアルコントローラ生成
		if(GameWork.Instance.dock_work.tutorial_type == DockWork.TUTORIAL_TYPE.TUTORIAL) {
			// Only the tutorial type gets a tutorial component. Otherwise the field is set to
			// null, so callers can test for it.
			tutorialManager = gameObject.AddComponent<DockTutorialManager>();
		} else {
			tutorialManager = null;
		}
	}
	
	// Update is called once per frame
	virtual public void Update()
	{
		// Further Escape presses are ignored while isBack is set, which lasts until BackEnable
		// clears it one second after the previous back action.
		if (Input.GetKeyDown(KeyCode.Escape) && backAction != null && isBack == false)
		{
			backAction();

			// 1秒間はこの処理が呼ばれないように設定
			isBack = true;
			// Coroutines stop when this object is destroyed or deactivated, and in that case
			// isBack is not cleared.
			StartCoroutine(BackEnable());
		}
	}

	/// <summary>
	/// 戻るボタンをできるように設定する
	/// </summary>
	private IEnumerator BackEnable()
	{
		yield return new WaitForSeconds(1.0f);

		isBack = false;
	}
	
	/// <summary>
	/// 現在の船データを設定する
	/// </summary>
	public void SetCurrentShipData(DockShipData shipData)
	{
		// Replaces the committed data and a cloned visible copy in the parts manager. The model is
		// not rebuilt here.
		partsManager.SetCurrentShipData(shipData);
	}
	
	/// <summary>
	/// 船データを変更する
	/// </summary>
	public void ChangeShipModel(DockShipData shipData, bool preview)
	{
		// With preview true, only the visible data changes, so RevertShipModel can bring back the
		// committed ship. In either case the model is rebuilt.
		partsManager.ChangeShipData(shipData, preview);
		
		touchManager.bsi = partsManager.bsi;
	}
	
	/// <summary>
	/// モデルのタッチを有効にする
	/// </summary>
	public void ChangeEnable(bool enabled)
	{
		// Shows or hides the ship object itself, and touchEnabled gates every touch handler.
		NGUITools.SetActive(partsManager.bsi.obj_ship, enabled);
		// カメラコントローラーの操作も無効にする
		this.touchManager.touchEnabled = enabled;
	}
	
	/// <summary>
	/// 船パーツデータを変更する
	/// </summary>
	public void ChangeShipPartsModel(DockPartsData.PartsLocation location, int index, DockPartsData partsData, bool preview = false)
	{
		// 位置情報を強制して同期させておく
		partsData.location = location;
		partsData.index = index;
		
		// Preview true edits the visible copy. False edits the committed data directly. Both
		// rebuild the model.
		partsManager.ChangeShipPartsData(location, index, partsData, preview);
		
		touchManager.bsi = partsManager.bsi;
	}
	
	// 変更をプレビューしていた表示を直前のモデル状態に戻す
	public void RevertShipModel()
	{
		// Discards previews by recloning the committed data and rebuilding the model from it.
		partsManager.RevertShipData();
		
		touchManager.bsi = partsManager.bsi;
	}
	
	// 変更を反映させる
	public void CommitShipData()
	{
		// Clones the visible data into the committed data and stores it in the owned-ship
		// dictionary when its dbCode is already a key.
		partsManager.CommitShipData();
	}

	/// <summary>
	/// GlobalMenuViewObjectのコールバック
	/// </summary>
	private void GlobalMenuViewCallback(string buttonName) {
	}
	
	private void KillSimpleWebView()
	{
		// The scene must contain an object named SceneObj, because GetComponent is called on the
		// result of Find without a null check.
		SimpleWebView simpleWebView = GameObject.Find("SceneObj").GetComponent<SimpleWebView>();
		if (simpleWebView != null) {
			Destroy(simpleWebView);
		}
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void SetBackAction()
	{
		// Escape and the on-screen back button run the same handler. uiManager must already exist,
		// and Start creates it before this call.
		backAction = uiManager.OnClickBackButton;
	}

	private void OnDestroy()
	{
		// Clears the static instance and all references. The GameWork flags below are reset so the
		// next dock visit starts without the shop model view or a viewed user id.
		instance = null;
		partsManager = null;
		uiManager = null;
		touchManager = null;
		globalMenuViewObject = null;
		tutorialManager = null;
		backAction = null;

		// Warningが出て処理が落ちるので回避
		if (GameWork.Instance == null) {
			// GameWork may already be gone at teardown, in which case the resets below are
			// skipped.
			return;
		}

		if (GameWork.Instance.isShowShopModel) {
			GameWork.Instance.isShowShopModel = false;
		}

		if (!string.IsNullOrEmpty(GameWork.Instance.show_ship_user_id)) {
			GameWork.Instance.show_ship_user_id = null;
		}
	}
}

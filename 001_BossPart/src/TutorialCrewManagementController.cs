/*
 * Drives a tutorial page about mission crew formation whose steps are sequenced through a
 * PlayMaker FSM. Start sends the first GO_NEXT, and GoNext sends further ones while touchEnable
 * allows. The private step methods toggle a black overlay, pointing fingers, message text and a
 * touch blocker. Finger and base objects share one index per step (0 top, 1 formation, 2 party
 * quest, 3 and 4 character list), and SetTransForm moves finger i onto base i before it is shown.
 */
using UnityEngine;

public class TutorialCrewManagementController : MonoBehaviour
{
	// FSM
	public PlayMakerFSM fsm;
	// 背景
	public UITexture bg_texture;
	// 背景
	private readonly string bar_room_img_name = "filter_bg_room_1";

	// 画像フル
	private const string img_base_path = "Textures/bg/";
	// デフォルト基準位置
	public GameObject[] baseObjects;
	// 指
	public GameObject[] fingerObjects;
	// フォーカスするボタン
	public GameObject[] targetAnimObj;
	// 再描画するボタン
	public GameObject[] targetRedrawObj;
	// キャラ吹き出し
	public UISprite charaBackSprite;
	// 文章
	public UILabel message;
	// ナビゲーションキャラ
	public GameObject naviChara;
	// 黒背景
	public GameObject blackBG;
	// ボタンホルダー
	public GameObject touchBG;
	// タイトルラベル
	public UILabel titleLabel;
	/// <summary>
	/// Filled from titleMessages[index] by SetTitleMessage, together with titleLabel.
	/// </summary>
	public UILabel topMessageLabel;
	/// <summary>
	/// hpLabel and atkRLabel are overwritten with fixed values in CharaListTouchFinger2, when the
	/// last message appears.
	/// </summary>
	public UILabel hpLabel;
	public UILabel atkRLabel;
	
	/** ミッション一覧ページ */
	public UITexture[] charIcons_13021;
	/** 部隊編成ページ */
	public UITexture[] charIcons_11004;
	/** パーティクエスト 前衛 */
	public UITexture[] charIcons_12010;
	/** パーティクエスト 後衛 */
	public UITexture[] charIcons_12011;
	/** ミッションリザルトページ */
	public UITexture[] charIcons_31001;
	/** 船のアイコン */
	public UITexture[] shipIcons;
	
	// ボタンを押下不可にするフラグ
	private bool touchEnable = true;

	// メッセージ
	private static readonly string[] messages = {"次に新しく仲間になった船員を選択して、",
												 "[FF4B4B]「入れ替える」[-]をタップして",
												 "これで[FF4B4B]【ミッション部隊編成】[-]は完了！いつでも出撃できるわ！"};
	
	/// <summary>
	/// Indexed by SetTitleMessage: 0 on the formation page, 1 on the party quest page; both entries
	/// carry the same title.
	/// </summary>
	private static readonly string[] titles = new string[]{"ミッション　部隊編成", "ミッション　部隊編成"};
	
	/// <summary>
	/// Paired by index with titles, so both arrays need an entry for every index passed to
	/// SetTitleMessage.
	/// </summary>
	private static readonly string[] titleMessages = new string[] {"ミッションに参加する船を編成します。", "編成する部隊を選択してください。"};

	/// <summary>
	/// 初期化時
	/// </summary>
	void Awake()
	{
		AtlasUtil.CheckAndSetAllMaterialTexture();
		
		MypageNguiSetting.ResizeScreen();
		// Each icon array takes the character id at a fixed slot of
		// TutorialTextureReatacher.CharId (0 through 4), and the ships use ShipId[0], so those
		// arrays need at least five and one entries.
		TutorialTextureReatacher.ReattachCharIconTexture(charIcons_13021, TutorialTextureReatacher.CharId[0]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcons_11004, TutorialTextureReatacher.CharId[1]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcons_12010, TutorialTextureReatacher.CharId[2]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcons_12011, TutorialTextureReatacher.CharId[3]);
		TutorialTextureReatacher.ReattachCharIconTexture(charIcons_31001, TutorialTextureReatacher.CharId[4]);
		TutorialTextureReatacher.ReattachShipTexture(shipIcons, TutorialTextureReatacher.ShipId[0]);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// BGM plays only when a SoundManager exists, so the page still runs without one.
		if (SoundManager.Instance != null)
		{
			SoundManager.PlayBgm("bgm_1003");
		}
		
		// The first GO_NEXT is sent directly rather than through GoNext, so it does not depend on
		// touchEnable.
		fsm.SendEvent("GO_NEXT");
		this.SetAnimFinishedRedraw();
	}

	/**
	 *  矢印を表示する
	 */
	private void TopShowFinger()
	{
		// The finger is moved onto the base's position before the base is hidden, so it appears
		// where the base was.
		SetTransForm(0);
		blackBG.SetActive(true);
		fingerObjects[0].SetActive(true);
		baseObjects[0].SetActive(false);
	}

	/**
	 *  矢印を消す
	 */
	private void TopTouchFinger()
	{
		fingerObjects[0].SetActive(false);
		blackBG.SetActive(false);
	}
	
	/// <summary>
	/// ミッション選択画面
	/// </summary>
	private void FormationSceneOpen()
	{
		bg_texture.mainTexture = ResourceLoader.Load<Texture2D>(img_base_path + bar_room_img_name, true, false);
		this.SetTitleMessage(0);
	}

	/// <summary>
	/// メッセージウィンドウ　ボタン矩形を表示
	/// </summary>
	private void FormationShowMessageWindows()
	{
		touchBG.SetActive(true);
	}

	/// <summary>
	/// メッセージウィンドウ　ボタン矩形を消す
	/// </summary>
	private void FormationTouchMessageWindows()
	{
		touchBG.SetActive(false);
	}

	/// <summary>
	/// 矢印を表示する
	/// </summary>
	private void FormationShowFinger()
	{
		// The navigation character is hidden while the formation finger is shown.
		naviChara.SetActive(false);
		blackBG.SetActive(true);
		SetTransForm(1);
		fingerObjects[1].SetActive(true);
		baseObjects[1].SetActive(false);
	}

	/// <summary>
	/// 矢印を消す
	/// </summary>
	private void FormationTouchFinger()
	{	
		 fingerObjects[1].SetActive(false);
		blackBG.SetActive(false);
	}

	/// <summary>
	/// パーティークエスト画面オープン
	/// </summary>
	private void PartyQuestSceneOpen()
	{
		SetTitleMessage(1);
	}

	/// <summary>
	/// 　船員選択　画像表示
	/// </summary>
	private void PartyQuestShowFinger()
	{
		
		blackBG.SetActive(true);
		SetTransForm(2);
		fingerObjects[2].SetActive(true);
		baseObjects[2].SetActive(false);
		
	}

	/// <summary>
	/// 　船員選択　画像非表示
	/// </summary>
	private void PartyQuestTouchFinger()
	{
		// Restores baseObjects[2], which PartyQuestShowFinger hid.
		blackBG.SetActive(false);
		baseObjects[2].SetActive(true);
		fingerObjects[2].SetActive(false);
	}

	/**
	 *  キャラ一覧画面　メッセージを表示
	 */
	private void CharaListOpen()
	{
		// Switches the speech bubble sprite and shows messages[0], the first of three messages
		// that advance through CharaListTouchFinger and CharaListTouchFinger2.
		charaBackSprite.spriteName = "chara_back_r";
			
		message.text = messages[0];
	}
	
	/**
	 *  キャラ一覧　指の場所を設定
	 */
	private void CharaListShowMessageAndFinger()
	{
		blackBG.SetActive(true);
		SetTransForm(3);
		fingerObjects[3].SetActive(true);
		baseObjects[3].SetActive(false);
		// touchBG is shown along with the finger and hidden again by CharaListTouchMessage1; the
		// later character list steps show and hide it in the same way.
		touchBG.SetActive(true);
	}


	/**
	 *  メッセージ送りインターバルを開ける
	 */
	private void CharaListTouchMessage1()
	{
		touchBG.SetActive(false);
	}

	/**
	 *  指を消す
	 */
	private void CharaListTouchFinger()
	{

		// Advances to messages[1] and brings back base 3 as the step 3 finger is cleared.
		message.text = messages[1];
		fingerObjects[3].SetActive(false);
		baseObjects[3].SetActive(true);
		touchBG.SetActive(true);
	}	
	

	/**
	 *  メッセージ表示したら指を表示
	 */
	private void CharaListShowMessage2()
	{
		// The step 4 finger appears while the black overlay from step 3 is still on;
		// CharaListTouchFinger2 turns the overlay off.
		SetTransForm(4);
		fingerObjects[4].SetActive(true);
		baseObjects[4].SetActive(false);
	}

	/**
	 *  メッセージ下部の非表示ボタンを押したら画像を元に戻す
	 */
	private void CharaListTouchMessage2()
	{
		touchBG.SetActive(false);		
	}

	/**
	 *  指を消して黒背景の表示も消す
	 */
	private void CharaListTouchFinger2()
	{
		// The final text, messages[2], appears together with the fixed hp and attack values
		// written into the labels.
		message.text = messages[2];
		hpLabel.text = "684";
		atkRLabel.text = "437";
		
		blackBG.SetActive(false);
		fingerObjects[4].SetActive(false);
		baseObjects[4].SetActive(true);
	}
	

	private void PartyQuestSceneOpen2()
	{
		touchBG.SetActive(true);
	}

	private void PartyQuestOpenMessageWindow()
	{
	}

	private void PartyQuestTouchMessageWindow()
	{
		// Returns quietly when no TutorialStepManager exists; otherwise hands over to its Check.
		if(BaseSingleton<TutorialStepManager>.Instance == null) return;
		BaseSingleton<TutorialStepManager>.Instance.Check();
		return;
	}

	/// <summary>
	/// 次へ遷移
	/// </summary>
	public void GoNext()
	{
		// Taps are ignored while touchEnable is false; TouchEnable sets the flag.
		if (!this.touchEnable) return;

		this.fsm.SendEvent("GO_NEXT");
	}

	private void TouchEnable(bool value)
	{
		this.touchEnable = value;
	}

	private void SetTransForm(int index)
	{
		// Copies the world position from base to finger with the same index, so both arrays need
		// entries for indices 0 through 4.
		fingerObjects[index].transform.position = baseObjects[index].transform.position;
	}

	private void SetTitleMessage(int index)
	{
		titleLabel.text = titles[index];
		topMessageLabel.text = titleMessages[index];
	}

	private void PlaySelect()
	{
		// Select and decide sounds are skipped when no SoundManager exists.
		if (SoundManager.Instance == null)
		{
			return;
		}
		
		SoundManager.PlaySelectSound();		
	}
	
	private void PlayDecide()
	{
		if (SoundManager.Instance == null)
		{
			return;
		}

		SoundManager.PlayDecideSound();		
	}
    
	private void SetAnimFinishedRedraw()
	{
		// cnt counts only non-null animation objects, so the nth non-null entry of targetAnimObj
		// is paired with targetRedrawObj[n]. For example, {A, null, B} gives A redraw[0] and B
		// redraw[1], and targetRedrawObj needs at least as many entries as there are non-null
		// targets.
		int cnt = 0;
		foreach(var animObj in this.targetAnimObj)
		{
			if(animObj)
			{
				AnimFinishedRedraw animFinishedRedraw = animObj.AddComponent<AnimFinishedRedraw>();
				animFinishedRedraw.AddRedrawTarget(targetRedrawObj[cnt]);
				cnt++;
			}
		}
	}
}

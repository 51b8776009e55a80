/*
 * Runs a tutorial screen about recruiting crew, using a message window, a character face, fingers
 * that point at buttons, dark overlays and switchable scene panels. Start calls the inherited
 * GoNext. MapTouchFlag, ListTouchButton and TouchNext also call it when their part is done, so
 * each step method is a separate stage and none calls another. OnButton records the pressed button
 * that ShowPop later disables. SelectTouchMissionButon leaves the screen by preparing tutorial
 * quest data and switching to the web-view scene.
 */
using UnityEngine;
using System.Collections;

public class TutorialGachaTopManager : BaseFSMEvents
{
	//各ボタン達
	public GameObject[] btns;
	//フィンガーたち
	public GameObject[] fingers;
	//キャラフェイス
	public UISprite   CharaFace;
	//暗幕
	public GameObject backgroundBlack;
	//タッチブロッカー
	public GameObject backgroundTouch;
	//メッセージウィンドウ
	public UISprite   messageWindow;
	public UILabel    messageWindowLabel;

	//奈美さんようカメラ
	public UICamera   body_uicamera;
	public UICamera   tutorial_uicamera;

	//タッチ可能かどうか
	bool touchEnable = false;


	/************ クエストメイン ************/

	//クエストメインシーンの最上位オブジェクト
	public GameObject[] scene;
	//ボタン
	public GameObject[] listBtns;

	//ツールラベルオブジェクト
	public UILabel titleLabel;
	//説明文ラベルオブジェクト
	public UILabel messageLabel;

	//F-SMから呼ぶ
	private GameObject run_button_obj;

	// ===========================================================================

	//ツールラベルの文章リスト
	static readonly string[] titleLabels = new string[] {
		"船員紹介所",
		"船員紹介所",
		"船員紹介所"
	};

	//説明文ラベルの文章リスト
	static readonly string[] messageLabels = new string[] {
		"紹介Ptやクリスタルを使って船員を紹介してもらえます。",
		"紹介Ptやクリスタルを使って船員を紹介してもらえます。",
		"紹介Ptやクリスタルを使って船員を紹介してもらえます。"
	};

	/// <summary>
	/// Runs before Start, so texture and screen setup are done before the first GoNext stage.
	/// </summary>
	private void Awake()
	{
		// iPad用テクスチャに書き換え
		AtlasUtil.CheckAndSetAllMaterialTexture();

		MypageNguiSetting.ResizeScreen();
		Initialize.Check();
	}
	
	// Use this for initialization
	void Start () 
	{
		GoNext();
	}

	//マイページを開く演出開始
	private void MapOpenMessageWindow()
	{
		//メッセージウィンドウ表示
		messageWindowLabel.text = "マップ上のミッションフラグをタップしてみて";
		this.messageWindow.gameObject.SetActive(true);

		//暗幕表示
		backgroundTouch.SetActive(true);
	}
	
	//マイページを開く演出終了
	private void MapCloseMessageWindow()
	{
		//暗幕非表示
		backgroundTouch.SetActive(false);
	}

	IEnumerator MapTouchFlag()
	{
		SetScene(1);
		// Waits for the end of the frame so scene 1 is already active before its buttons start
		// moving.
		yield return new WaitForEndOfFrame();
		foreach (GameObject btn in listBtns) {
			LeanTween.moveLocalX(btn, 0, 0.5f).setEase(LeanTweenType.easeOutExpo);
			yield return new WaitForSeconds(0.05f);
		}
		// With four buttons, the tweens start at 0, 0.05, 0.1 and 0.15 s and the loop ends at 0.2
		// s. GoNext then runs at 0.8 s, after the last 0.5 s tween has ended at 0.65 s.
		yield return new WaitForSeconds(0.6f);
		GoNext();
	}

	//説明ページに移行し、指をマイページボタンの位置に表示 かつ暗幕表示
	private void ListShowFinger()
	{
		SetFingerPosition(0);
		fingers[0].SetActive(true);
		backgroundBlack.SetActive(true);
	}

	//説明ページ演出終了
	private void ListTouchButton()
	{
		fingers[0].SetActive(false);
		
		//マイページに移行し、指をセリフ表示位置に変更
		SetScene(2);
		// Finger 1 is placed now but is shown only later, by SelectShowFinger01.
		SetFingerPosition(1);
		
		GoNext();
	}

	//指表示とキャラ
	private void SelectShowFinger01()
	{
		fingers[1].SetActive(true);
	}

	//指非表示
	private void SelectTouchTroop()
	{
		fingers[1].SetActive(false);
	}

	//指表示ボタン
	private void SelectShowFinger02()
	{
		//指をボタン位置に変更
		SetFingerPosition(2);
		fingers[2].gameObject.SetActive(true);
	}

	//クエスト開始ボタン表示
	private void SelectTouchMissionButon()
	{
		//クエストチュートリアルセットアップ
		BaseSingleton<GameWork>.Get().quest_battle_work.tutorial_type = QuestBattleWork.TUTORIAL_TYPE.SCENE_2;

		// ブレイブ(チュートリアル用のクエスト)
		BaseSingleton<GameWork>.Get().simple_webview_url = EnvironmentConfig.BaseURL + "/quest/connect?stage_id=1001&area_id=10012&party_id=1001&tutorial_type=2";
		// Both GameWork fields are set before ChangeScene, so they already hold the tutorial
		// values when the scene changes.
		TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW, false);
	}

	//それぞれのシーンを切り替える
	private void SetScene(int index)
	{
		// The index must be 0 to 2, since each label array has three entries. Every other panel is
		// turned off: for example, SetScene(2) with three panels hides panels 0 and 1.
		titleLabel.text = titleLabels[index];
		messageLabel.text = messageLabels[index];
		
		for (int i = 0; i < scene.Length; i++) {
			scene[i].SetActive(i == index);
		}
	}
	
	//指の位置をボタンに移動
	private void SetFingerPosition(int index)
	{
		// fingers and btns are paired by index. The world position is copied, so the finger sits
		// on the button even under another parent.
		fingers[index].transform.position = btns[index].transform.position;
	}

	public void TouchNext()
	{
		GoNext();
	}

	void TouchEnable(bool value)
	{
		// A disabled NGUI UICamera stops passing touch events through that camera, so both are
		// switched together.
		body_uicamera.enabled = value;
		tutorial_uicamera.enabled = value;
	}

	void Ready()
	{
		messageWindowLabel.text = string.Empty;
	}

	void Talk1()
	{
		// [ff6464] and [ffffff] are NGUI colour tags; the text after each tag is shown in that
		// colour.
		ChangeMessage(
            "[ff6464]【船員】[ffffff]は[ff6464]【紹介所】[ffffff]で[ff6464]【紹介Pt】[ffffff]や[ff6464]【クリスタル】\n" +
            "【紹介状】[ffffff]なんかを消費して仲間にできるの"
		);
	}

	void Talk2()
	{
		messageWindowLabel.text =
			"[ffffff]今回は、さっきの[ff6464]【ミッション】[ffffff]でもらった\n"+
			"[ff6464]【紹介Pt】[ffffff]を使って紹介をしてもらいましょ！"
			;	

		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
	}

	void OnButton( GameObject button )
	{
		run_button_obj = button;

		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
	}

	void ShowPop()
	{
		// OnButton must have stored a button first; otherwise run_button_obj is null here.
		run_button_obj.GetComponent<UIButton>().isEnabled = false;
		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
	}

	void Slot()
	{

	}

	void OnAnime()
	{

	}

	void Result()
	{
		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
	}

	void Talk3()
	{
		messageWindowLabel.text =
            "[ffffff]やったね！\n" +
            "[ff6464]【船員】[ffffff]として[ff6464]【レッカ】[ffffff]が仲間になってくれたわよ！\n" +
            "その子、私の友達だから大切にしてあげてね";
		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
	}

	void Talk4()
	{
		messageWindowLabel.text = 
			"[ff6464]【紹介Pt】[ffffff]の他にも[ff6464]【ショップ】[ffffff]で購入できる\n" +
			"[ff6464]【クリスタル】[ffffff]や、色々な所で手に入る[ff6464]【紹介状】[ffffff]でも\n"+
			"船員を紹介してもらえるわよ";

		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
	}


	void ChangeMessage( string msg )
	{
		messageWindowLabel.text = msg;
	}
	
	/// <summary>
	/// 表情差し替え
	/// </summary>
	void ChangeFace( string spriteName )
	{
		CharaFace.spriteName = spriteName;
	}

	void OnEnd()
	{
		SoundManager.instance.PlaySE( SoundManager.SE_SELECT );
		// The sound is played before TutorialStepManager.Check runs.
		BaseSingleton<TutorialStepManager>.Instance.Check();
	}




}

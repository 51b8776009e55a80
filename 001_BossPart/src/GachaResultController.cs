/*
 * Drives the gacha result screen: on each enable it resets the shared character iterator from
 * GachaResult, fills it from the result data, and shows characters one at a time. Showing a
 * character is a coroutine chain: ShowCharaInfo updates the template UI, and for limit-break
 * results downloads a fullsize image. It then loads the character image and plays sounds, rebuilds
 * the button behaviour, and starts delayContentStatus, which reveals the status panel and plays
 * the stamp animation. CurrentState, set by SetState from the current result, decides whether OK
 * opens an item or level-up pop-up or advances, and after the last character it skips to the next
 * scene or returns to the top. A four-page horizontal scroll is tracked each frame by
 * CheckCurrentPage and moved with iTween, and check_current_page_flag blocks detection and page
 * buttons while a move runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ガチャ結果画面
public class GachaResultController : BaseViewController
{
	/// <summary>
	/// Item and LimitBreak make the next OK press open a pop-up and then fall back to Normal, which
	/// advances to the next character.
	/// </summary>
	private enum State
	{
		Normal,
		LimitBreak,
		Item
	}
	
	public GameObject detail_scroll_obj;
	public GameObject Content;
	public GameObject ContentStatus;
	public GameObject ContentStamp;
	public GameObject OKButton;
	public UIButton ok_uiBtn;
	public GameObject GachaAndSkipButton;
	public EventDelegate onOKButtonClickEvent;
	public UILabel SkipBtnText;
	/// <summary>
	/// 0 makes OnBtnGacha request one more gacha; 1 makes it skip through the remaining characters.
	/// Set by ChangeButtonBehavior.
	/// </summary>
	private int skipBtnType;
	
	public GameObject move_next_page_obj;
	public GameObject move_prev_page_obj;

	public GameObject limitBreakEFF;

	public UITexture limitBreakCharaTexture;
	public GameObject charaStatus;

	// ---------------------------------------------
	//以下キャラ演出用データ
	private GachaCharaUtil.Iterator<int, GachaResultModel.GachaResultDetail> CharaIter
		= GachaResult.Instance.CharaIter;

	public int currentPageNum { get; set; }

	public int maxPageNum { get; set; }

	public UISprite[] scroll_page_lamps = new UISprite[4];
	/// <summary>
	/// While false, page detection and both page buttons are ignored; the page methods clear it and
	/// OnMovingScrollPanelEnd restores it.
	/// </summary>
	private bool check_current_page_flag = true;
	public GachaResultPopUpManager popUpManager;

	public GameObject title_obj;

    /// <summary>
    /// Cleared by the skip path so later characters play no SE or voice; OnEnable sets it back to
    /// true.
    /// </summary>
    bool isPlaySE;
    int gachaAnimState;

	private State CurrentState;
	/// <summary>
	/// One grid cell width equals one page of scroll; scroll_default_pos_x is the x restored on
	/// disable and the origin for page detection.
	/// </summary>
	private float chara_page_width;
	private float scroll_default_pos_x;

    void Start () 
	{
        AnimFinishedRedraw redraw = ContentStatus.AddComponent<AnimFinishedRedraw>();
        redraw.AddRedrawTarget(ContentStatus);
		detail_scroll_obj.GetComponent<UIGrid>().Reposition();
		ok_uiBtn = OKButton.GetComponent<UIButton>();
	}
	
	protected override void OnEnable ()
	{
		// These stay hidden until the first character's image has loaded.
		OKButton.SetActive(false);
		GachaAndSkipButton.SetActive(false);
		GachaManager.instance.isResultListLoaded = false;
        gachaAnimState = 0;
        isPlaySE = true;

		GachaResult.Instance.ResetCharaIter();
		// Read again after ResetCharaIter, so this controller works on the reset iterator rather
		// than the one captured by the field initializer.
		CharaIter = GachaResult.Instance.CharaIter;

		Content.SetActive(false);
		limitBreakEFF.SetActive(false);

		this.Initialize ();
		
		// 2016/04/26 scrollの初期化部分を変更

		// キャラ1人当たりの横幅を取得
		chara_page_width = detail_scroll_obj.GetComponent<UIGrid>().cellWidth;
		// scrollpageの最大数を取得
		maxPageNum = 4;		// 固定値
		// scroll初期のx座標を保存
		scroll_default_pos_x = 250;
		// 現在のページを初期化（２ページを初期値にしておく）
		currentPageNum = 2;		//台位置調整のためdefault値,もとの初期値は１
		// ページ移動中はremoteボタンを押させないようにする
		check_current_page_flag = true;

		// scroll内のobjectを一度disableenableして再位置取得させる
		detail_scroll_obj.SetActive(true);
		detail_scroll_obj.SetActive(false);
		detail_scroll_obj.SetActive(true);

		// 現在ページ（今回は2番目）に対応したライトをoff → onにする
		SwitchScrollPageLamp();

		// scrollのxを2ページ目にしておく
		Vector3 scroll_local_pos = detail_scroll_obj.transform.localPosition;
		// Keep this -180 and the clip offset below in step with ResetScrollPosition, which applies
		// the same pair again from the delayed callback.
		detail_scroll_obj.transform.localPosition = new Vector3(-180, scroll_local_pos.y, scroll_local_pos.z);
		// scroll内panelのclipを除く
		var scroll_panel = detail_scroll_obj.GetComponent<UIPanel>();
		Vector2 cli = scroll_panel.clipOffset;
		scroll_panel.clipOffset = new Vector2(chara_page_width, cli.y);

		// The first argument is taken as a result id: the show started by Initialize is stopped,
		// and the iterator is stepped until its Index reaches the id or no entry remains. The
		// entry at CharaIter[id] is shown instead.
		if (page_move_args != null && page_move_args.Length > 0)
		{
			// 引数が渡された場合
			int id = (int)page_move_args[0];

			// 最初のキャラ表示演出を止め、指定idまで進める
			StopAllCoroutines();
			// The value read from Next is discarded; the loop ends when Index reaches id or
			// HasNext is false.
			while (CharaIter.Index < id && CharaIter.HasNext())
			{
				var skipped = CharaIter.Next;
			}

			var pair = CharaIter[id];

			ShowCharaInfo(pair);

			SetState(pair);
		}

		// With currentPageNum 2 and maxPageNum 4, CheckMovePageBtnsState ends with both page
		// buttons active.
		this.WaitThenCallbackRoutine(0,()=>{
			// ページbtnの表示状態を更新
			CheckMovePageBtnsState();

			// scroll panelの位置をリセットする
			ResetScrollPosition();
		});
	}

	void OnDisable()
	{
		// x座標をもとにもどしておく
		Vector3 scroll_local_pos = detail_scroll_obj.transform.localPosition;
		// Restores x to 250, not the -180 set on enable; OnEnable applies -180 again next time.
		detail_scroll_obj.transform.localPosition = new Vector3(scroll_default_pos_x, scroll_local_pos.y, scroll_local_pos.z);
	}

	void Update()
	{
		// ページ位置を計算する
		CheckCurrentPage();
	}

	/// <summary>
	/// The loading indicator stays up until UpdateInfo or the image-loaded callback in
	/// ShowCharaInfo hides it.
	/// </summary>
	public void Initialize()
    {
        Loading.Get().SetActive(true);
		
		GachaResultModel data = GachaResult.Instance.Data;
		
		// Each result detail is added under its id, in list order.
		for (int i = 0, len = data.gachaResultDetail.Count; i < len; ++i)
		{
			GachaResultModel.GachaResultDetail detail
				= data.gachaResultDetail[i];
			int id = detail.id;
			
			// キャラ情報のバッファと今のidのキャラ情報を更新
			CharaIter.Add(id, detail);
		}

		// スキップボタンのかまわずがちゃ表示をするための処理
		ChangeButtonBehavior(data.gachaResultDetail.Count,false);

		// 最初のキャラを表示
		ShowCharaInfo(CharaIter.Current);

		// The first character's state is set so the first OK press knows whether to open a pop-up.
		SetState(CharaIter.Current);
	}

	/// <summary>
	/// Synchronous counterpart of ShowCharaInfo used by the skip loop: it updates the template and
	/// shows the content without image loading, sounds or status animation.
	/// </summary>
	private void UpdateInfo(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> it)
	{
		int id = it.Item1;
		GachaResultModel.GachaResultDetail detail = it.Item2;
		
		// キャラクターを表示
        CharTemplateUI controller;
        // Limit-break results use the GachaCharLimitBreakTemplateUI component on Content and
        // others use GachaCharTemplateUI; both are handled as CharTemplateUI.
        if (detail.IsBreak)
        {
            controller = Content.GetComponent<GachaCharLimitBreakTemplateUI>();
        }
        else
        {
            controller = Content.GetComponent<GachaCharTemplateUI>();
        }

        controller.UpdateCharaInfo(it.Item1, detail);
		
		Loading.Get().SetActive(false);
		Content.SetActive(true);

		OKButton.SetActive(true);
		title_obj.SetActive(true);
	}
	

	public void ShowCharaInfo(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> result)
	{
        // Runs on this MonoBehaviour, so StopAllCoroutines in OnEnable cancels it.
        StartCoroutine(ShowCharaInfo(result.Item1, result.Item2));
    }

    private IEnumerator ShowCharaInfo(int chara_id, GachaResultModel.GachaResultDetail result)
    {
        yield return null;

        // Status and stamp are hidden for each character so delayContentStatus can reveal them
        // again.
        ContentStamp.SetActive(false);
        ContentStatus.SetActive(false);

        CharTemplateUI chara_view_ui;
        if (result.IsBreak)
        {
            chara_view_ui = Content.GetComponent<GachaCharLimitBreakTemplateUI>();
        }
        else
        {
            chara_view_ui = Content.GetComponent<GachaCharTemplateUI>();
        }
        chara_view_ui.UpdateCharaInfo(chara_id, result);

        yield return null;

        if (result.IsBreak)
        {
            // limit break character image ------------------------
            string path = string.Concat(EnvironmentConfig.ImageHostURL, "/character/fullsize/", chara_id, ".png");

            // The using block disposes the WWW after the download; a failed download clears the
            // texture instead of keeping the previous character's image.
            using (WWW www = new WWW(path))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    limitBreakCharaTexture.mainTexture = www.texture;
                }
                else
                {
                    limitBreakCharaTexture.mainTexture = null;
                }

                yield return null;
            }
        }


        // 汎用キャラ表示
        StartCoroutine(chara_view_ui.LoadCharaImage(chara_id, () =>
        {
            // 画像読込済

            // SE
            if (isPlaySE)
            {
                // isPlaySE is false after a skip, which silences both this SE and the voice below.
                SoundManager.instance.PlaySE(SoundManager.SELabel.SE_GACHA_APPEARANCE);
            }

            Loading.Get().SetActive(false);
            Content.SetActive(true);

            // Rebuilt for each character, with hasBonus true only when gachaBonus has entries.
            ChangeButtonBehavior(GachaResult.Instance.Data.gachaResultDetail.Count, GachaResult.Instance.Data.gachaBonus != null && GachaResult.Instance.Data.gachaBonus.Count > 0);

            OKButton.SetActive(true);
            title_obj.SetActive(true);

            // ステータス開始演出
            StartCoroutine(delayContentStatus());

            // ボイス再生
            if (isPlaySE)
            {
                SoundManager.instance.PlayVoice("cv_" + chara_id + "_l");
            }
        }));

        yield return null;
    }

	private IEnumerator delayContentStatus()
	{
		// ステータス表示が早すぎるので一部フレーム開けて再生
		yield return new WaitForSeconds(0.215f);

		ContentStatus.SetActive(true);

		// ステータスのレイアウト再演算後のウィジェット再配置を待ち時間は適当に
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
					
		// スタンプ演出開始
		ContentStamp.SetActive(true);

		var anim = ContentStamp.animation;
		
		StartCoroutine(anim.PlayWithOptions(() =>
        {
            // Runs when the stamp animation completes: it shows the limit-break effect, then plays
            // the stamp SE for rarity 3 and above.
            onCompleteLimitBreakAnimation();

            // スタンプ完了時のSE
            if (CharaIter.Current.Item2.rarity >= 3)
			{
				SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0018, 0.05f);
			}
		}));
	}

	private void onCompletePopUpOpen()
	{
		Debug.Log("onCompletePopUpOpen..");
	}

	private void onCompletePopUpClose()
	{
		if (!CharaIter.HasNext())
		{
			GachaResultModel data = GachaResult.Instance.Data;
		}
	}
	public void OnOKButtonPressed()
	{
		SoundManager.instance.PlaySE(SoundManager.SE_SELECT);

		// Item and LimitBreak only open a pop-up and drop to Normal, so a second OK press is
		// needed to advance.
		switch (CurrentState)
		{
			case State.Item:
				popUpManager.showItem(CharaIter.Current,new System.Action(onCompletePopUpOpen),new System.Action(onCompletePopUpClose));
				CurrentState = State.Normal;
				break;
			case State.LimitBreak:
				popUpManager.showLvUp(CharaIter.Current,new System.Action(onCompletePopUpOpen),new System.Action(onCompletePopUpClose));
				CurrentState = State.Normal;
				break;
			case State.Normal:
				// Advancing hides OK, the title and the gacha/skip button and shows loading; the
				// image-loaded callback in ShowCharaInfo brings them back.
				if (CharaIter.HasNext())
				{

					Loading.Get().SetActive(true);
					
					OKButton.SetActive(false);
					
					//次ボタンで誤って再度ガチャをすることはないのでガチャボタンは非表示
					GachaAndSkipButton.SetActive(false);
					
					title_obj.SetActive(false);

					var p = CharaIter.Next;
					SetState(p);
					
					ShowCharaInfo(p);


					limitBreakEFF.SetActive(false);
				}else
				{
					if (CharaIter.Max > 1)
					{
						//複数体の場合は自動的に結果表示
						Skip();
					}else{
						//１体の場合は画面を閉じる
						BackToTop();
					}
				}
				break;
		}
	}


	public void SetState(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> next)
	{
		// Item takes priority: a result that is both an item and a break becomes Item.
		if (next.Item2.item_container.IsItem)
		{
			CurrentState = State.Item;
		}else if (next.Item2.IsBreak)
		{
			CurrentState = State.LimitBreak;
		}else{
			CurrentState = State.Normal;
		}
	}

	public void SetState(int chara_id,GachaResultModel.GachaResultDetail detail)
	{
		SetState(new GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail>(chara_id,detail));
	}

	// 全てのScroll情報をもとにもどす
	public void ResetScrollPosition()
	{
		// scrollのxを2ページ目にしておく
		Vector3 scroll_local_pos = detail_scroll_obj.transform.localPosition;
		detail_scroll_obj.transform.localPosition = new Vector3(-180, scroll_local_pos.y, scroll_local_pos.z);
		detail_scroll_obj.GetComponent<UIPanel>().clipOffset = new Vector2(chara_page_width, 0);		// backのpanelのクリッピングをずらす
	}

	public void ChangeBtnLabelText(string text)
	{
		SkipBtnText.text = text;
	}

	public void Skip()
	{
		// Switches GachaManager's scene objects from index 1 to index 2; BackToTop goes from 1 to
		// 0 instead.
		GachaManager.instance.scenes_obj_list[1].SetActive(false);
		GachaManager.instance.scenes_obj_list[2].SetActive(true);
	}

    public void OnBtnGacha()
	{
        // Otherwise every remaining character is consumed synchronously through UpdateInfo with
        // sounds off before switching scenes, leaving Content on the last one.
        if (skipBtnType == 0)
        {
            GachaManager.instance.ShowOneMoreGacha();
        }
        else
        {//skip
            isPlaySE = false;
            while (CharaIter.HasNext())
            {
                var p = CharaIter.Next;
                SetState(p);
                UpdateInfo(p);
            }
            Skip();
        }
	}

	public void BackToTop()
	{
		GachaManager.instance.SetDispGachaWindow(1);
		
		GachaManager.instance.scenes_obj_list[1].SetActive(false);
		GachaManager.instance.scenes_obj_list[0].SetActive(true);
	}
	
	/// <summary>
	/// 現在のガチャ数と召喚したキャラ数に対する挙動を変更。
	/// はじめからスキップボタンが表示されてるが、スキップボタンがガチャボタン化したりする処理。
	/// </summary>
	private void ChangeButtonBehavior(int Length, bool hasBonus = false)
	{
        // One result with a bonus routes OK to OnBtnGacha with skipBtnType 1 and hides the
        // gacha/skip button. Several results show it labelled SKIP. Otherwise, one result without
        // a bonus or zero, the button shows only when CheckOneMoreGacha allows.
        if (Length == 1 && hasBonus)
        {
            //　召喚数一体
            onOKButtonClickEvent = new EventDelegate(this, "OnBtnGacha");
			GachaAndSkipButton.gameObject.SetActive(false);
			skipBtnType = 1;
		}
		else if (Length > 1)
		{
			//複数キャラ召喚演出時
			ChangeBtnLabelText("SKIP");
            skipBtnType = 1;

			GachaAndSkipButton.gameObject.SetActive(true);
			
			//複数召喚時は次へボタンでスキップするのであえてイベントを変更
			onOKButtonClickEvent = new EventDelegate(this, "OnOKButtonPressed");
		}else
		{
			//召喚数1体
			ChangeBtnLabelText("１人紹介");
            skipBtnType = 0;

			bool CheckShowOneMoreGacha = GachaManager.instance.CheckOneMoreGacha();

			GachaAndSkipButton.gameObject.SetActive(CheckShowOneMoreGacha);
			onOKButtonClickEvent = new EventDelegate(this, "OnOKButtonPressed");
		}
		
		// Fetched again because OnEnable runs before Start on first activation. RemoveAt(0) then
		// Add keeps onClick at one handler across calls; an empty list would make RemoveAt throw.
		ok_uiBtn = OKButton.GetComponent<UIButton>();

		//OKボタンにデフォルトのマウスクリックで発生するイベントを削除
		ok_uiBtn.onClick.RemoveAt(0);

		//現状態に応じたOKボタンイベントを作成
		ok_uiBtn.onClick.Add(onOKButtonClickEvent);

		// This hides the button whichever case ran above.
		if (GachaManager.instance.selectGachaType == GachaManager.GachaType.Begginer)
		{
			//僕には数が足りないガチャ演出時はガチャボタンは非表示
			GachaAndSkipButton.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// scroll下のpagebtnのライトを切り替える処理
	/// </summary>
	private void SwitchScrollPageLamp()
	{
		// Lamp i is lit when i+1 equals currentPageNum, so page 2 lights the second lamp; the
		// array length bounds the loop, not maxPageNum.
		for (int i = 0; i < scroll_page_lamps.Length; i++)
		{
			if (i + 1 == currentPageNum)
			{
				// 点灯
				scroll_page_lamps[i].spriteName = "page_lanp01";
				
			}else{
				// 点灯なし
				scroll_page_lamps[i].spriteName = "page_lanp00";
			}
		}
	}
	/// <summary>
	/// 現在scroll panelが何ページ目にあるか判定する
	/// </summary>
	private void CheckCurrentPage()
	{
		// ページ移動中は判定しない
		if (!check_current_page_flag)
		{
			return;
		}
		
		// scroll panel のx座標
		float panel_pos_x = detail_scroll_obj.transform.localPosition.x;
		
		// 判定の時間幅（キャラ横幅の2/3）
		float panel_time_span = chara_page_width / 3 * 2;
		
		// カードめくりおわり判定
		if (panel_pos_x - scroll_default_pos_x < chara_page_width * (currentPageNum - 1) * -1.0f - panel_time_span && currentPageNum < maxPageNum)
		{
			// With width 300, default 250 and page 2, the page's offset is -300 and the threshold
			// 200. x < -250 moves to page 3 and x > 150 back to page 1; in between the page stays.
			currentPageNum += 1;
			SwitchScrollPageLamp();
			
			// ページ移動btnの表示状態を更新
			CheckMovePageBtnsState();
			
			
		}else if(panel_pos_x - scroll_default_pos_x > chara_page_width * (currentPageNum - 1) * -1.0f + panel_time_span && currentPageNum > 1)
		{
			currentPageNum -= 1;
			SwitchScrollPageLamp();
			
			// ページ移動btnの表示状態を更新
			CheckMovePageBtnsState();
		}
	}
	/// <summary>
	/// ページ移動btnのactive状態を更新する
	/// </summary>
	private void CheckMovePageBtnsState()
	{
		// 現在のページに応じて移動ボタンortamp
		if (maxPageNum == 1)
		{
			move_next_page_obj.SetActive(false);
			move_prev_page_obj.SetActive(false);
			
		}else if (currentPageNum == 1)
		{
			move_next_page_obj.SetActive(true);
			move_prev_page_obj.SetActive(false);
			
		}else if (currentPageNum == maxPageNum)
		{
			move_next_page_obj.SetActive(false);
			move_prev_page_obj.SetActive(true);
			
		}else{
			move_next_page_obj.SetActive(true);
			move_prev_page_obj.SetActive(true);
		}
	}
	/// <summary>
	/// ロールを１つ右にずらす
	/// </summary>
	private void OnNextPage()
	{
		// The select SE plays even when the press is then rejected.
		SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
		// もう移動できないならはじく、ページ移動中なら処理しない
		if (currentPageNum >= maxPageNum || !check_current_page_flag)
			return;
		
		// 一度ボタンを押したらページ移動中は常に処理しないようにする（panel座表のため）
		check_current_page_flag = false;

		// ロール移動処理1
		Vector3 local_pos = detail_scroll_obj.transform.localPosition;
		// Tweens x one page width left over 0.45 s. iTween finds OnMovingScrollPanelPos and
		// OnMovingScrollPanelEnd by name, so renaming either breaks the move.
		iTween.ValueTo(this.gameObject,
		               iTween.Hash("from", local_pos.x,
		            "to", local_pos.x - chara_page_width,
		            "time", 0.45f,
		            "easetype", iTween.EaseType.easeInOutQuart,
		            "onupdate", "OnMovingScrollPanelPos",
		            "oncomplete", "OnMovingScrollPanelEnd"));
	}
	
	/// <summary>
	/// panel移動終わりの処理
	/// </summary>
	private void OnMovingScrollPanelEnd()
	{
		// Re-enables detection; CheckCurrentPage then updates currentPageNum and the lamps from
		// the new x.
		check_current_page_flag = true;
	}
	/// <summary>
	/// panel位置が確定した時間の処理
	/// </summary>
	/// <param name="value">移動判定値</param>
	private void OnMovingScrollPanelPos(float value)
	{
		// 移動処理
		Vector3 local_pos = detail_scroll_obj.transform.localPosition;
		detail_scroll_obj.transform.localPosition = new Vector3(value,
		                                                                local_pos.y,
		                                                                local_pos.z);
		
		UIPanel panel = detail_scroll_obj.GetComponent<UIPanel>();
		Vector2 cli = panel.clipOffset;
		// The clip offset moves opposite to the panel: x = -180 gives 430 and x = 250 gives 0.
		float daa = 250 - value;
		panel.clipOffset = new Vector2(daa, cli.y);
	}
	
	/// <summary>
	/// ロールを１つ左にずらす
	/// </summary>
	private void OnPrevPage()
	{
		SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
		// もう移動できないならはじく、ページ移動中なら処理しない
		if (currentPageNum <= 1 || !check_current_page_flag)
			return;
		
		// 一度ボタンを押したらページ移動中は常に処理しないようにする（panel座表のため）
		check_current_page_flag = false;

		// ロール移動処理
		Vector3 local_pos = detail_scroll_obj.transform.localPosition;
		// Same as OnNextPage, but one page width to the right.
		iTween.ValueTo(this.gameObject,
		               iTween.Hash("from", local_pos.x,
		            "to", local_pos.x + chara_page_width,
		            "time", 0.45f,
		            "easetype", iTween.EaseType.easeInOutQuart,
		            "onupdate", "OnMovingScrollPanelPos",
		            "oncomplete", "OnMovingScrollPanelEnd"));
	}

	private void onCompleteLimitBreakAnimation()
	{
		// Checked when the stamp finishes, so an OK press that already reset CurrentState to
		// Normal leaves the effect hidden.
		if (CurrentState == State.LimitBreak)
		{
			limitBreakEFF.SetActive(true);
		}
	}


	// 管理班向け機能
	private void DebugInsertBonus()
	{

	}
}

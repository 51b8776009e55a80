/*
 * Shows one owned character's detail screen: a four-page horizontal scroll of info pages, a
 * full-screen image toggle, a favorite lock sent to the server, and buttons that sell the
 * character or open other scenes. SetPageMoveArgs must run before OnEnable, because OnEnable reads
 * the character from page_move_args[0] and SetCharaInfo receives the "from" value taken from
 * args[1]. Update polls three things each frame: scroll position against page boundaries, whether
 * a centering move has settled, and touches while the image is full-screen.
 * check_current_page_flag is shared by the button tweens and the drag tracking so that the two
 * never update the page number at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;

public class CharaViewViewController : BaseViewController {
	public enum FirstSkillPageType {
		CharDescription,
		Mission,
		GvGRegular,
		GvGSupport
	}

	public int currentPageNum { get; set; }
	public int maxPageNum { get; set; }

	public PlayMakerFSM fsm;
	public GameObject detail_scroll_obj;
	public UISprite[] scroll_page_lamps = new UISprite[4];
	public GameObject move_next_page_obj;
	public GameObject move_prev_page_obj;

	public GameObject m_objCharaStatus;
	public GameObject m_objButton;

	[SerializeField]
	private UIPanel scroll_panel_uipanel;

	private bool m_swCam = true;

	public CharaViewUI chara_view_ui;
	public GameObject goPotentialButton;
	float chara_page_width;
	float scroll_default_pos_x;

	TUserChar data;

	string from;
	string reservation_pattern = "SellChara";
	
	void Start() {
		// Page width and resting x are cached once here, and every page offset is derived from
		// them: page n sits at scroll_default_pos_x - chara_page_width * (n - 1).
		chara_page_width = detail_scroll_obj.GetComponent<UIGrid>().cellWidth;
		scroll_default_pos_x = detail_scroll_obj.transform.localPosition.x;
		maxPageNum = 4;
		// -1 means no grid-centering move is in progress; CheckGridMoveFinished does nothing while
		// it holds.
		m_nChangingIndex = -1;

		UICenterOnChild ct = scroll_panel_uipanel.GetComponent<UICenterOnChild>();
		if(ct != null) {
			ct.onCenter = OnGridCenter;
			ct.onFinished = OnGridMoveFinished;
		}

		UIGrid g = scroll_panel_uipanel.GetComponent<UIGrid>();
		if(g != null) {
			grid_width = g.cellWidth;
		}

		ui_detail_panel = scroll_panel_uipanel.GetComponent<UIPanel>();

		// Integer arithmetic scales the screen width to a 640-unit height, e.g. 1920x1080 gives
		// 1228800 / 1080 = 1137; FullScreenCharaImage uses it to place the image.
		manualWidth = Mathf.FloorToInt(Screen.width * 640 / Screen.height);
	}

	protected override void OnEnable() {
		CharManager.instance.m_objCamButton.SetActive(true);

		if(chara_view_ui != null && chara_view_ui.retiringPopup != null) {
			chara_view_ui.retiringPopup.SetActive(false);
		}

		data = page_move_args[0] as TUserChar;

		CoroutineExtensions.WaitThenCallbackRoutine(this, 0.0f, () => {
			currentPageNum = 2;
			// The default page is 2; a FirstSkillPageType in args[1] selects page enum value + 1,
			// so CharDescription opens page 1 and GvGSupport opens page 4.
			if(page_move_args.Length > 1 && page_move_args[1] != null && page_move_args[1] is FirstSkillPageType) {
				currentPageNum = (int)page_move_args[1] + 1;
			}
			SwitchScrollPageLamp();
			CheckMovePageBtnsState();
			Vector3 pos = detail_scroll_obj.transform.localPosition;
			float offset = chara_page_width * (currentPageNum - 1);

			// Moving the content left by offset while advancing clipOffset by the same amount
			// keeps the clipped window over the chosen page.
			detail_scroll_obj.transform.localPosition = new Vector3(scroll_default_pos_x - offset, pos.y, pos.z);
			detail_scroll_obj.GetComponent<UIPanel>().clipOffset = new Vector2(offset, 0.0f);
		});
		chara_view_ui.SetCharaInfo(data, from);
		// ページ移動先カテゴリ
		if(CharManager.instance.GetSceneIndex("Compose") != 1) {
			CharManager.instance.PageMoveCategory = CharManager.instance.TopPageSelected;
		}

		InitFavorite();

		if(data.HasCharPotential) {
			goPotentialButton.SetActive(true);
			m_objCharaStatus.transform.localPosition = Vector3.zero;
		} else {
			goPotentialButton.SetActive(false);
			m_objCharaStatus.transform.localPosition = new Vector3(0.0f, -20.0f, 0.0f);
		}

		CheckMovePageBtnsState();
	}

	void OnDisable() {
		if(CharManager.instance.m_objCamButton != null) {
			CharManager.instance.m_objCamButton.SetActive(false);
		}
		// Leaving while in full-screen mode stops the slide and puts the image back, so the next
		// open starts from the normal layout.
		if(!m_swCam) {
			if(coFullScreen != null) {
				StopCoroutine(coFullScreen);
				coFullScreen = null;
			}
			goImageChara.transform.localPosition = vImageCharaPos;
		}
		m_swCam = true;
		m_objCharaStatus.SetActive(m_swCam);
		m_objButton.SetActive(m_swCam);
		goTopLeft.SetActive(m_swCam);
		goTopRight.SetActive(m_swCam);

		uiTexBG.color = new Color(1, 1, 1);
		// A pending delayed close is cancelled and the close is run at once, which also clears
		// m_bFavoritePopupOn for the next visit.
		CancelInvoke("OnCloseFavoritePopupEnd");

		OnCloseFavoritePopupEnd();
	}

	public override void SetPageMoveArgs(object[] args) {
		TUserChar chara = args[0] as TUserChar;

		if(chara == null) {
			throw new UnityException("args is not crewinfo.");
		}

		// Any second argument is kept as text; this is the same slot OnEnable checks for a
		// FirstSkillPageType.
		from = args.Length > 1 ? args[1].ToString() : null;

		base.SetPageMoveArgs(args);
	}

	void Update() {
		CheckCurrentPage();
		CheckGridMoveFinished();
		CheckFullScreenImage();
	}

	bool check_current_page_flag = true;
	void CheckCurrentPage() {
		if(!check_current_page_flag) return;

		float scroll_pos_x = detail_scroll_obj.transform.localPosition.x;

		// The page number changes only after the drag passes two thirds of a page. Example with
		// width 600 on page 2 (resting displacement -600): it becomes 3 once displacement drops
		// below -1000, and 1 once it rises above -200.
		float margin = (chara_page_width / 3f * 2f);

		if(scroll_pos_x - scroll_default_pos_x < (chara_page_width * (currentPageNum - 1)) * -1 - margin && currentPageNum < maxPageNum) {
			currentPageNum += 1;
			SwitchScrollPageLamp();
			CheckMovePageBtnsState();
		} else if (scroll_pos_x - scroll_default_pos_x > (chara_page_width * (currentPageNum - 1)) * -1 + margin && currentPageNum > 1) {
			currentPageNum -= 1;
			SwitchScrollPageLamp();
			CheckMovePageBtnsState();
		}
	}

	/// <summary>
	/// Lamp i is lit for page i + 1, so the lamp array order must match the page order.
	/// </summary>
	void SwitchScrollPageLamp() {
		for(int i = 0; i < scroll_page_lamps.Length; i++) {
			if(i + 1 == currentPageNum) {
				scroll_page_lamps[i].spriteName = "page_lanp01";
			} else {
				scroll_page_lamps[i].spriteName = "page_lanp00";
			}
		}
	}

	public void ExchangeCam() {
		//アニメ中のタップを弾く
		Animation an = goImageChara.GetComponent<Animation>();
		// Taps are ignored while the image animation plays, so the visible state and m_swCam stay
		// in step.
		if(an != null)
		if(an.isPlaying) return;

		// m_swCam false means full-screen mode: status, buttons and both top corners are hidden,
		// and the image slides over.
		m_swCam = !m_swCam;
		m_objCharaStatus.SetActive(m_swCam);
		m_objButton.SetActive(m_swCam);
		goTopLeft.SetActive(m_swCam);
		goTopRight.SetActive(m_swCam);

		if(!m_swCam) {
			coFullScreen = FullScreenCharaImage();
			StartCoroutine(coFullScreen);
		} else {
			if(coFullScreen != null) {
				StopCoroutine(coFullScreen);
				coFullScreen = null;
			}
			
			uiTexBG.color = new Color(1, 1, 1);
			goImageChara.transform.localPosition = vImageCharaPos;
		}
	}

	[SerializeField]
	GameObject goTopLeft;
	[SerializeField]
	GameObject goTopRight;

	[SerializeField]
	GameObject goImageChara;
	Vector3 vImageCharaPos = Vector3.zero;
	[SerializeField]
	UITexture uiTexBG;
	IEnumerator coFullScreen;

	IEnumerator FullScreenCharaImage() {
		float time = 0.0f;

		// The starting position is saved here so that ExchangeCam and OnDisable can restore it.
		vImageCharaPos = goImageChara.transform.localPosition;
		Vector3 tgtPos = goImageChara.transform.localPosition;

		float imgW = goImageChara.GetComponent<UITexture>().width / 2;
		// Places the image's left edge at the left screen edge: with manualWidth 1137 and a
		// 600-wide texture, x = -568.5 + 300 = -268.5.
		tgtPos.x = -manualWidth/2 + imgW;

		while(time < 1.0f) {
			float col = 1.0f - time;
			uiTexBG.color = new Color(col, col, col);
			goImageChara.transform.localPosition = Vector3.Lerp(vImageCharaPos, tgtPos, time);

			// Multiplying by 10 makes the fade and slide take about a tenth of a second; the
			// values after the loop snap to the exact end state.
			time += Time.deltaTime * 10.0f;
			yield return null;
		}

		uiTexBG.color = new Color(0, 0, 0);
		goImageChara.transform.localPosition = tgtPos;
	}

	void CheckFullScreenImage() {
		if(m_swCam) {
			return;
		}

		// While full-screen, the first finger touching down anywhere switches back to the normal
		// layout.
		if(Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began) {
				ExchangeCam();
			}
		}
	}

	void OnNextPage() {
		if(currentPageNum >= maxPageNum || !check_current_page_flag)
			return;

		// Clearing the flag blocks further presses and pauses CheckCurrentPage during the tween.
		// Once OnMovingScrollPanelEnd restores it, the next check sees the content a full page
		// further on (e.g. -1200 from page 2) and advances the page number itself.
		check_current_page_flag = false;
		Vector3 pos = detail_scroll_obj.transform.localPosition;
		LeanTween.value(gameObject, new System.Action<float>(OnMovingScrollPanelPos), pos.x, pos.x - chara_page_width, 0.45f)
			.setEase(LeanTweenType.easeInOutQuart).setOnComplete(OnMovingScrollPanelEnd);
	}

	void OnPrevPage() {
		if(currentPageNum <= 1 || !check_current_page_flag)
			return;

		check_current_page_flag = false;
		Vector3 pos = detail_scroll_obj.transform.localPosition;
		LeanTween.value(gameObject, new System.Action<float>(OnMovingScrollPanelPos), pos.x, pos.x + chara_page_width, 0.45f)
			.setEase(LeanTweenType.easeInOutQuart).setOnComplete(OnMovingScrollPanelEnd);
	}

	void OnMovingScrollPanelPos(float value) {
		Vector3 pos = detail_scroll_obj.transform.localPosition;
		detail_scroll_obj.transform.localPosition = new Vector3(value, pos.y, pos.z);
		Vector2 clip_offset = scroll_panel_uipanel.clipOffset;
		// The clip offset is set from the tweened x so that the clipped window follows the content
		// as it moves.
		scroll_panel_uipanel.clipOffset = new Vector2(250f - value, clip_offset.y);
	}

	void OnMovingScrollPanelEnd() {
		check_current_page_flag = true;
	}

	void CheckMovePageBtnsState() {
		// With one page no arrows show; otherwise the arrow pointing past the first or last page
		// is hidden.
		if(maxPageNum == 1) {
			move_next_page_obj.SetActive(false);
			move_prev_page_obj.SetActive(false);
		} else if(currentPageNum == 1) {
			move_next_page_obj.SetActive(true);
			move_prev_page_obj.SetActive(false);
		} else if(currentPageNum == maxPageNum) {
			move_next_page_obj.SetActive(false);
			move_prev_page_obj.SetActive(true);
		} else {
			move_next_page_obj.SetActive(true);
			move_prev_page_obj.SetActive(true);
		}
	}

	void OnActiveRetirePopup() {
		chara_view_ui.retiringPopup.SetActive(true);
		chara_view_ui.SetRetirePopup();
	}

	public void ChangePageMoveArgs(int idx, object obj) {
		// Only a slot that already holds a non-null value is replaced; an index past the array end
		// throws.
		if(page_move_args != null && page_move_args[idx] != null) {
			page_move_args[idx] = obj;
		}
	}

	#region スキル強化
	void OnCompose() {
		// ページ移動先カテゴリ
		CharManager.instance.PageMoveCategory = "Compose";
		CharManager.instance.ChangeScenes("Compose", data, "reset");
	}
	#endregion

	#region レベル強化
	void OnBuildUp() {
		CharManager.instance.ChangeScenes("BuildUp", data);
	}
	#endregion

	#region スキル強化
	public void OnPotential() {
		SoundManager.PlaySelectSound();
		CharManager.instance.ChangeScenes("Potential", data);
	}
	#endregion

	#region お気に入り
	HttpClientWindow m_httpClientWindow;
	UISprite m_favoriteIcon;
	bool m_bFavoritePopupOn;

	void InitFavorite() {
		if(m_favoriteIcon == null) {
			// The icon reference and the HTTP component are created only once; later enables reuse
			// them.
			m_favoriteIcon = m_objButton.transform.FindChild("Button_Favorite/Icon").GetComponent<UISprite>();
		}
		m_bFavoritePopupOn = false;
		SetFavoriteIcon();
		if(m_httpClientWindow == null) {
			m_httpClientWindow = (HttpClientWindow)gameObject.AddComponent(typeof(HttpClientWindow));
			m_httpClientWindow.Init(gameObject, gameObject,
				/*success = */ (success) => {
					// A response that arrives after the screen was hidden is dropped without
					// updating anything.
					if(gameObject.activeSelf) {
						var json = Json.Deserialize(success) as Dictionary<string, object>;
						SoundManager.PlaySelectSound();
						SetFavoriteIcon(json);
					}
				}, /*failure = */ () => {
				}
			);
		}
	}

	public void OnFavorite() {
		// Further taps are ignored until the result popup is closed, or until the next enable
		// resets the flag.
		if(m_bFavoritePopupOn) {
			return;
		}
		m_bFavoritePopupOn = true;

		var parameters = new WWWForm();
		parameters.AddField("char_id", data.CharId);
		var url = EnvironmentConfig.FavoriteOnURL;
		// A character that is already a favorite sends the off request, so each tap toggles the
		// state on the server.
		if(data.Favorite != 0) {
			url = EnvironmentConfig.FavoriteOffURL;
		}

		m_httpClientWindow.ConnectPost(url, parameters);
	}

	void SetFavoriteIcon(Dictionary<string, object> json) {
		// A response for a different character, or with a nonzero status, is logged and leaves the
		// local state unchanged.
		if(!json.ContainsKey("char_id") || json.GetObject<int>("char_id") != data.CharId) {
			Debug.LogError("chara_id_error.");
			return;
		}
		if(!json.ContainsKey("status") || json.GetObject<int>("status") != 0) {
			Debug.LogError("status_error.");
			return;
		}
		// Only a response that includes "favorite" updates the character and opens the result
		// popup.
		if(json.ContainsKey("favorite")) {
			data.Favorite = json.GetObject<int>("favorite");
			SetFavoriteIcon(true);
		}
	}

	void SetFavoriteIcon(bool is_popup = false) {
		if(is_popup && chara_view_ui != null && chara_view_ui.favoritePopup != null) {
			// Failures while showing the popup are logged, so the icon and the sell button below
			// are still updated.
			try {
				chara_view_ui.favoritePopup.SetActive(true);
				Animation an = chara_view_ui.favoritePopup.GetComponent<Animation>();
				an.Play("window_open");
				UILabel favoriteMessage = chara_view_ui.favoritePopup.transform.FindChild("Black_base/Label_BookMark").gameObject.GetComponent<UILabel>();
				favoriteMessage.text = data.Favorite != 0 ? "お気に入りに設定しました" : "お気に入りを解除しました";
			} catch(System.Exception e) {
				Debug.LogError(e.Message);
			}
		}

		Collider retire_col = m_objButton.transform.FindChild("Button_Retire").GetComponent<Collider>();
		// A favorite character is locked against selling by disabling the sell button's collider;
		// unlocking turns it back on only when IS_RETIRE_ENABLE allows it.
		if(data.Favorite != 0) {
			chara_view_ui.SetFavoriteFlag(true);
			m_favoriteIcon.spriteName = "Icon_Lock";
			retire_col.enabled = false;
		} else {
			chara_view_ui.SetFavoriteFlag(false);
			m_favoriteIcon.spriteName = "Icon_UnLock";
			if(chara_view_ui.IS_RETIRE_ENABLE) {
				retire_col.enabled = true;
			}
		}
	}

	public void OnCloseFavoritePopup() {
		if(chara_view_ui != null && chara_view_ui.favoritePopup != null) {
			Animation an = chara_view_ui.favoritePopup.GetComponent<Animation>();
			an.Play("window_close");
			// Deactivation waits 0.13 seconds so the close animation can play; OnDisable cancels
			// this wait and closes at once.
			Invoke("OnCloseFavoritePopupEnd", 0.13f);
		}
	}
	void OnCloseFavoritePopupEnd() {
		if(chara_view_ui != null && chara_view_ui.favoritePopup != null) {
			m_bFavoritePopupOn = false;
			chara_view_ui.favoritePopup.SetActive(false);
		}
	}
	#endregion

	#region 売却 
	void OnRetire() {
		BaseSingleton<Loading>.Instance.SetActive(true);

		BaseSingleton<GameApiManager>.Instance.Sell(
			data.CharId, 
			/*success = */ (object success) => {
				// After a successful sale the user data is synced, and only when the sync also
				// succeeds does SellSuccess run; a failure at either step hides the loading screen
				// and closes the popup.
				BaseSingleton<UserDataManager>.Instance.CheckPatternForReservation(reservation_pattern);
				BaseSingleton<UserDataManager>.Instance.SyncUserData(
					/*success = */ (res2) => {
						StartCoroutine(SellSuccess());
					}, 
					/*failure = */ ConnectionError, true);
			}, 
			/*failure = */ ConnectionError);
	}

	IEnumerator SellSuccess() {
		// Waits until master data reports it has finished loading before closing the screen.
		while(!MasterDataManager.Instance.LoadComplete) {
			yield return null;
		}
		BaseSingleton<Loading>.Instance.SetActive(false);
		chara_view_ui.retiringPopup.SetActive(false);
		fsm.SendEvent("TransitionClose");

		// Raised because the sold character may have belonged to a GvG party.
		CharManager.instance.IsGvgPartyStatusChanged = true;

		// 一覧画面へ先にページ移動しておき、終了までは見えないようにする
		CoroutineExtensions.WaitThenCallbackRoutine(this, 0.5f, () => {
			CharManager.instance.charaListViewController.disable_scroll_reset = false;
			CharManager.instance.charaListViewController.initialized = true;
			CharManager.instance.OnBack();
		});
	}

	void ConnectionError(string error) {
		BaseSingleton<Loading>.Instance.SetActive(false);
		fsm.SendEvent("ClosePopup");
	}

	void OnChara() {
		SoundManager.PlayVoice(data.CharId, SoundManager.VoiceType.LvUp, true, false);
	}

	void OnReturnCharaList(bool flag) {
		CharManager.instance.charaListViewController.initialized = flag;
	}

	#endregion

	[SerializeField]
	BoxCollider[] detailsCollider;
	UIPanel ui_detail_panel;
	float grid_width;
	int m_nChangingIndex;

	/// <summary>
	/// While a child is being centered, every details collider is disabled so taps do not reach
	/// half-scrolled pages; the centered child's sibling index is the page being moved to.
	/// </summary>
	void OnGridCenter(GameObject obj) {
		if(detailsCollider == null) return;
		if(ui_detail_panel == null) return;

		m_nChangingIndex = obj.transform.GetSiblingIndex();

		for(int i = 0; i < detailsCollider.Length; i++) {
			detailsCollider[i].enabled = false;
		}
	}

	void CheckGridMoveFinished() {
		if(m_nChangingIndex == -1) return;

		float offset = m_nChangingIndex * grid_width;
		float distance = ui_detail_panel.clipOffset.x - offset;

		// The move counts as done within 20 units of the target, e.g. index 2 with width 600
		// targets 1200, and a clip offset of 1185 is close enough. This covers centering that
		// never raises onFinished.
		if(Mathf.Abs(distance) > 20f) {
			return;
		}

		OnGridMoveFinished();
	}

	void OnGridMoveFinished() {
		// Reached from either onFinished or the polling in CheckGridMoveFinished, and it clears
		// the index so polling stops.
		m_nChangingIndex = -1;
		for(int i = 0; i < detailsCollider.Length; i++) {
			detailsCollider[i].enabled = true;
		}
	}

	float manualWidth;
}

/*
 * Runs a screen where one base character is combined with up to five material characters.
 * SetPageMoveArgs takes the selection returned from the character list. OnEnable then removes
 * duplicate materials by CharId, fills the slot UIs and shows the success percentage that the base
 * character computes. On a slot, a tap opens the list scene to pick a base or material, and a
 * press held for half a second opens the character view. OnComposeCrew calls the compose API and
 * resyncs user data, then ConnectedRoutine reloads the base, while main_fsm events open and close
 * the popups and transitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ComposeViewController : BaseViewController
{
    public PlayMakerFSM main_fsm;
	/// <summary>
	/// Slot count shared by material_chara_uis and material_crew_infos, which are indexed in
	/// parallel: slot i of one always pairs with slot i of the other.
	/// </summary>
	public const int MAX_MATERAL_NUM = 5;
	public ComposeBaseCharaUI base_chara_ui;
	public ComposeMaterialCharaUI[] material_chara_uis = new ComposeMaterialCharaUI[MAX_MATERAL_NUM];
	public UIButton compose_run_uibtn;
	public UIButton clear_all_uibtn;
	public UILabel m_lblProbability;
	public GameObject m_objComposeAlert;
	public GameObject m_objComposeMiss;
	public GameObject m_objComposeResetAlert;
	[HideInInspector] public FeatherUI m_clsFeatherUI;
	public ComposeAlert m_winComposeAlert;
	public ComposeReadyUI m_uiComposeReady;
	public GameObject disable_material_area;
	public GameObject slide;
	public GameObject m_objMaterialWindow;
	/// <summary>
	/// Set from the API response in OnComposeCrew and read later by ShowComposeResult and
	/// CloseComposeResult to choose the success or failure popup.
	/// </summary>
	bool is_success = false;
	private float m_totalSuccessedPercent = 0f;
	float m_countPush = 0f;
	/// <summary>
	/// Seconds a slot must stay pressed before CheckPressHolding treats the press as a hold rather
	/// than a tap.
	/// </summary>
	const float PRESS_HOLD_TIME = 0.5f;
	private TUserChar base_crew_info;
	private TUserChar[] material_crew_infos = new TUserChar[MAX_MATERAL_NUM];
	/// <summary>
	/// Countdown in seconds, positive only while a press is in progress; OnCharaPress starts it,
	/// Update lowers it and OnCharaPressUp zeroes it.
	/// </summary>
	private float btn_pushing_time;
	private string reservation_pattern = "Compose";

	void Start()
	{
		DebugUtils.Log ("ComposeViewController:Start");

		// The base is cleared only when none is set, so a base passed in before Start survives;
		// materials are cleared in every case.
		if (base_crew_info == null)
			clearComposeWindow ();

		clearMaterialWindow ();

		if (m_clsFeatherUI == null)
			m_clsFeatherUI = CharManager.instance.feather_camera_obj.GetComponent<FeatherUI> ();

		// On first visit the tips are shown and the flag is saved on the server; the local flag
		// changes only on success and errors are ignored, so the tips show again next time.
		if(UserDataManager.Instance.UserVisited.IsCompose == 0)
		{
			CharManager.instance.compose_tips_obj.SetActive(true);

			GameApiManager.Instance.SetVisited(TUserVisited.KEY_IS_COMPOSE, (res) =>
            {
				UserDataManager.Instance.UserVisited.IsCompose = 1;
			}, 
			(error) =>
			{
			});
		}
		SetAnimFinishedRedraw ();
	}

	void Update()
	{
		CheckPressHolding();
	}

	// Psess Holding
	private void CheckPressHolding()
	{
		// Example: a press sets 0.5; once frame deltas add up to 0.5 the value reaches zero and
		// the character view opens. A release before that zeroes it, so this branch never runs.
		if (btn_pushing_time > 0)
		{
			btn_pushing_time -= Time.deltaTime;
			if (btn_pushing_time <= 0)
			{
				btn_pushing_time = 0;
				TUserChar target_user_char = clicked_obj.GetComponent<BaseComposeCharaUI>().TUserChar;
				if (target_user_char != null)
					ChangeCrewScene("CharaView");
			}
		}
	}

	/// <summary>
	/// 受け取った引数を元にクラススクリプトを変更し、ページ移動する
	/// </summary>
	/// <param name="args">Arges.</param>
	public override void SetPageMoveArgs(object[] args)
	{
		// While navigating back, the slots keep their previous state.
		if( CharManager.instance.IsBack )	return;

		int material_count = 0;

		// args[0] must be the base character; anything else, including null, resets both windows
		// and disables clear-all.
		if( !(args[0] is TUserChar) )
		{
			DebugUtils.Log ("args is not crewinfo.");
			clearComposeWindow ();
			clearMaterialWindow ();
			clear_all_uibtn.isEnabled = false;
			DebugUtils.Log ("args is not crewinfo.return");
			return;
		} 
		if( args[0] is TUserChar )
		{
			DebugUtils.Log ("SetPageMoveArgs:compose");
			base_crew_info = args [0] as TUserChar;
			// The base counts too, so clear-all is enabled whenever a base is set, even with no
			// materials.
			material_count++;
		}
		if( args[1] is List<TUserChar> )
		{
            DebugUtils.Log("SetPageMoveArgs:material");
            List<TUserChar> material_args = args[1] as List<TUserChar>;
            // Drops earlier materials that are missing from the incoming list, leaving empty slots
            // at their indices.
            material_crew_infos.Each((prev_data, i) =>
            {
                if (!material_args.Contains(prev_data))
                    material_crew_infos[i] = null;
            });
            // Except yields only new characters, without duplicates, and each fills the first
            // empty slot. Example: slots [A,B,-,-,-] and incoming [B,C] become [-,B,...], then
            // [C,B,-,-,-]. Once all five slots are full, the rest are not placed.
            IEnumerable<TUserChar> search = material_args.Except(material_crew_infos);
            foreach (TUserChar crew in search)
            {
                for (int i = 0; i < material_crew_infos.Length; i++)
                {
                    if (material_crew_infos[i] == null)
                    {
                        material_crew_infos[i] = crew;
                        material_count++;
                        break;
                    }
                }
            }
        } 
		else if( ((string)args[1]).Equals( "reset" ) )
		{
			clearMaterialWindow ();
		}

		clear_all_uibtn.isEnabled = (material_count > 0);
		
		base.SetPageMoveArgs (args);
	}

	protected override void OnEnable()
	{
		DebugUtils.Log ("ComposeViewController:OnEnable");
		// A set base unlocks the material area and sets up the alert window for that base.
		if (base_crew_info != null) {
			DebugUtils.Log ("ComposeViewController:base_crew_info set");
			base_chara_ui.SetCharaInfo (base_crew_info);
            m_winComposeAlert.m_targetCrew = base_crew_info;
            m_winComposeAlert.SetComposeAlertParam();
            disable_material_area.SetActive(false);
		} else {
			clearComposeWindow ();
		}


		// Stays disabled unless the loop below finds at least one filled material slot.
		compose_run_uibtn.isEnabled = false;

	    // IDの重複削除
        Dictionary<int, int> materialList = new Dictionary<int, int>();

        // The first index for each CharId is recorded. A later duplicate is written into that
        // first slot and its own slot is cleared. Example: slots 0 and 3 both hold CharId 7, so
        // slot 0 takes slot 3's entry and slot 3 becomes null.
        material_chara_uis.Each( (ComposeMaterialCharaUI ui, int i) => {
            if(material_crew_infos[i] != null)
            {
                if (materialList.ContainsKey(material_crew_infos[i].CharId))
                {
                    material_crew_infos[materialList[material_crew_infos[i].CharId]] = material_crew_infos[i];
                    material_crew_infos[i] = null;
                }
                else
                    materialList.Add(material_crew_infos[i].CharId, i);
            }

        });


        material_chara_uis.Each( (ComposeMaterialCharaUI ui, int i) =>
        {
            if (material_crew_infos[i] != null)
            {
                ui.SetCharaInfo(material_crew_infos[i].CharId);
                compose_run_uibtn.isEnabled = true;
            }
            else
                ui.UnsetChara();
        });
        List<TUserChar> material_crew_list = material_crew_infos.Where( (data) => !(data == null) ).ToList();

        if (material_crew_list.Count() > 0)
        {
            // The percentage comes from the base character given the materials, and it needs a
            // base whenever materials exist. It is shown with one decimal, so 12.345 becomes
            // "12.3%".
            m_totalSuccessedPercent = base_crew_info.ComposeSuccessedPercent(material_crew_list.ToArray());
            m_lblProbability.text = string.Empty + m_totalSuccessedPercent.ToString("0.0") + "%";
        }
        else
            m_lblProbability.text = string.Empty;
    }

    /// <summary>
    /// Passes the current selection to the feather UI and the ready window before confirmation.
    /// </summary>
    void OnComposeAlartPopup()
    {
        m_clsFeatherUI.SetCrewsParam (base_crew_info,material_crew_infos);
        m_uiComposeReady.SetCharaInfo(base_crew_info, m_totalSuccessedPercent);
    }

	/// <summary>
	/// 合成ボタンが押された時の処理
	/// </summary>
	private void OnComposeCrew()
	{
        // Only filled slots are sent, as CharIds in slot order.
        List<int> material_crew_ids = material_crew_infos.Where((data) => !(data == null)).Select((data) => data.CharId).ToList();

        
        material_crew_ids.ForEach((char_id) =>
        {
            DebugUtils.Log("OnComposeCrew:id:" + char_id);
        });

		GameApiManager.Instance.ComposeApi (base_crew_info.CharId, material_crew_ids, (res) => {
			Dictionary<string, object> dic = ( ( JsonWrapper)res).Dic;

			// A missing key counts as failure.
			is_success = dic.GetObject<bool>("isSuccess", false);
			UserDataManager.Instance.CheckPatternForReservation(reservation_pattern);
			// Connected runs after the sync; the loading overlay stays until ConnectedRoutine
			// hides it.
			UserDataManager.Instance.SyncUserData(Connected, ConnectError, true);
			Loading.Instance.SetActive(true);
		},ConnectError);
	}

	void Connected(string success)
	{
		DebugUtils.Log("ComposeApi:Connected");
        StartCoroutine(ConnectedRoutine());
	
	}

    IEnumerator ConnectedRoutine()
    {
        // MasterDataのDL完了を待つ
        while (!MasterDataManager.Instance.LoadComplete)
            yield return null;

        
        Loading.Instance.SetActive(false);
        main_fsm.SendEvent("ClosePopup");
        clearMaterialWindow();

        // The base is reloaded from the refreshed user data by CharId, so the UI shows its values
        // after the combine.
        base_crew_info = UserDataManager.Instance.UserChars[base_crew_info.CharId];
        base_chara_ui.SetCharaInfo(base_crew_info);
        m_winComposeAlert.ExchangeResultWindow(base_crew_info);

        // When the refreshed base has Plus 99, the base selection is cleared as well.
        if (base_crew_info.Plus == 99)
        {
            clearComposeWindow();
        }
    }

	void ConnectError(string error)
	{
		DebugUtils.Log("ComposeApi:ConnectError");
		main_fsm.SendEvent("ErrorReturn");
	}

	private void OnResetMaterialCrew()
	{
		clearComposeWindow ();
		clearMaterialWindow ();
		clear_all_uibtn.isEnabled = false;
		main_fsm.SendEvent ("ClosePopup");
	}

	/// <summary>
	/// 船員の上押下
	/// </summary>
	void OnCharaPress()
	{
		// Records which slot was pressed and starts the hold countdown.
		clicked_obj = NGuiEventsToPlaymakerFsmEvents.currentTouch.current;
		btn_pushing_time = PRESS_HOLD_TIME;
	}
	
	/// <summary>
	/// 船員の上押下Up
	/// </summary>
	void OnCharaPressUp()
	{
		
		// A value still positive means the slot was released before the hold time, so it counts as
		// a tap.
		if( btn_pushing_time > 0 )
		{
			///人物選択遷移へ移行
			BaseComposeCharaUI clicked_chara = clicked_obj.GetComponent<BaseComposeCharaUI>();

			if( clicked_chara is ComposeBaseCharaUI)
			{
				// 合成ベース船員の詳細セレクト
				GoSceneSelComposeCrew();
			}
			else if( clicked_chara is ComposeMaterialCharaUI )
			{
				// 合成素材船員の詳細セレクト
				GoSceneSelMaterialCrew((ComposeMaterialCharaUI)clicked_chara);
			}
		}
		
		// Zeroing cancels any pending hold.
		btn_pushing_time = 0f;
	}


	private void GoSceneSelComposeCrew()
	{
		DebugUtils.Log ("GoSceneSelComposeCrew");
		CharManager.instance.PageMoveCategory = "Compose";
		CharManager.instance.charaListViewController.disable_scroll_reset = false;
		CharManager.instance.charaListViewController.initialized = true;
		if (base_crew_info != null)
			CharManager.instance.charaListViewController.set_scroll_chara = base_crew_info;
		else
			CharManager.instance.charaListViewController.set_scroll_chara = null;
		// Sends the base, the material array as a list with its null slots kept, and a mode string
		// ("base" here, "material" in the other picker).
		ChangeCrewScene ("CharaList", base_crew_info, material_crew_infos.ToList(), "base");

	}

	private void GoSceneSelMaterialCrew(ComposeMaterialCharaUI mat)
	{
		DebugUtils.Log ("GoSceneSelMaterialCrew");
		CharManager.instance.PageMoveCategory = "Compose";
		CharManager.instance.charaListViewController.disable_scroll_reset = false;
		CharManager.instance.charaListViewController.initialized = true;
		if (mat.TUserChar != null)
			CharManager.instance.charaListViewController.set_scroll_chara = mat.TUserChar;
		else
			CharManager.instance.charaListViewController.set_scroll_chara = null;
		ChangeCrewScene ("CharaList", base_crew_info, material_crew_infos.ToList(),"material");
	}

	void ChangeCrewScene(string scene, params object[] args)
	{
        // The transition closes first and the scene change follows 0.5 seconds later.
        main_fsm.SendEvent("TransitionClose");

        this.WaitThenCallbackRoutine(0.5f, () =>
        {
            // An empty args list, as on the hold path, is replaced with the pressed slot's
            // character plus "Compose".
            if (args.Length == 0)
                args = new object[] { clicked_obj.GetComponent<BaseComposeCharaUI>().TUserChar, "Compose" };
            CharManager.instance.ChangeScenes(scene, args);
        });
        
	}

	/// <summary>
	/// Also drops this page's args and the manager's current scene args, so the base is not
	/// restored when the scene is shown again.
	/// </summary>
	void clearComposeWindow()
	{
		base_chara_ui.UnsetChara ();
		disable_material_area.SetActive (true);
		compose_run_uibtn.isEnabled = false;
		base_crew_info = null;
		page_move_args = null;
		CharManager.instance.RemoveCurrentSceneArgs ();
	}

	private void clearMaterialWindow()
	{
		DebugUtils.Log ("clearMaterialWindow");
		material_chara_uis.Each ((ui, i) =>
		{
			ui.UnsetChara();
		});
        // A fresh array replaces the old one instead of nulling it slot by slot.
        material_crew_infos = new TUserChar[MAX_MATERAL_NUM];
		compose_run_uibtn.isEnabled = false;
		m_lblProbability.text = string.Empty;
		DebugUtils.Log ("clearMaterialWindow:close");
	}

	void SetFeatherCameraActivity(bool flag)
	{
		DebugUtils.Log("FeatherCameraActivity");
		GameObject feather_camera_obj = CharManager.instance.feather_camera_obj;
		feather_camera_obj.SetActive (flag);
		NGUITools.SetActiveChildren (feather_camera_obj, flag);
	}

	/// <summary>
	/// 合成結果表示
	/// </summary>
	void ShowComposeResult()
	{
		if (is_success) {
			m_objComposeAlert.SetActive (true);
            Animation ani = m_objComposeAlert.GetComponent<Animation>();
            ani.Restart("window_open");
		}
		else {
			m_objComposeMiss.SetActive (true);
            Animation ani = m_objComposeMiss.GetComponent<Animation>();
            ani.Restart("window_open");
		}
	}
	
	/// <summary>
	/// 合成結果表示ポップアップを閉じる
	/// </summary>
	void CloseComposeResult()
	{
        if (is_success) {
			// Only a successful combine marks the GvG party status as changed.
			CharManager.instance.IsGvgPartyStatusChanged = true;
			m_objComposeAlert.SetActive (false);
		}
		else
			m_objComposeMiss.SetActive(false);
	}


	private void SetAnimFinishedRedraw()
	{
		// Adds a new component on each call; Start is the only caller.
		AnimFinishedRedraw afi = slide.AddComponent<AnimFinishedRedraw> ();
		afi.AddRedrawTarget (m_objMaterialWindow);
	}

	public void SetBackButton()
	{
		CharManager sm = CharManager.instance;
		if(sm != null)
		{
			sm.SetSendEventOnBack();
		}
	}
	public void ReleaseBackButton()
	{
		CharManager sm = CharManager.instance;
		if(sm != null)
		{
			sm.ReleaseBackAction();
		}
	}


	void OnDestroy()
	{
		m_clsFeatherUI = null;
	}
}

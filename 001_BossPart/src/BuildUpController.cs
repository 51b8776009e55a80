/*
 * Drives the character build-up screen, where level and skill levels are increased; a PlayMaker
 * FSM sequences the flow while this component sends it events and makes the server call. The
 * target character arrives through SetPageMoveArgs, which must run before the object is enabled,
 * because OnEnable hands it to build_up_ui. Increase clicks count only in the FSM's Idle state.
 * HttpConnect sends the chosen increments; success syncs user data, refreshes the character and
 * sends POSITIVE, while ConnectError sends NEGATIVE.
 */
using UnityEngine;
using System.Collections;

public class BuildUpController : BaseViewController 
{
	public PlayMakerFSM main_fsm;
	public UITexture m_texFull;
	public TUserChar m_targetCrew;
	public GameObject m_objMesWindow;
	public BuildUpUI build_up_ui;
	private string reservation_pattern = "BuildUp";

	private void Start ()
	{
		// EventDelegate設定
		EventDelegate email = new EventDelegate (OnClickIncreaseButton);
		build_up_ui.SetUIButtonDelegate(email);

		//ゲーム系自動生成系Componentへのリサイズ適用用のダミーオブジェクトを設定
		SetAnimFinishedRedraw();

	}

	private void Update()
	{
	}

	protected override void OnEnable() 
	{
		// Does not call base.OnEnable, so no default BGM starts here; it throws when no character
		// was set beforehand.
		if (m_targetCrew == null)
		{
			throw new UnityException("target user char data is null.");
		}
		// fallthroughを設定
		UICamera.fallThrough = this.gameObject;
		//強化対象が変わったので再度設定
		build_up_ui.SetUserChar(m_targetCrew);

		//メッセージウインドウを非表示
		m_objMesWindow.SetActive(false);
	}

	/// <summary>
	/// Clears the fall-through target so presses stop reaching OnPress once the screen is hidden.
	/// </summary>
	void OnDisable()
	{
		// fallthroughを解除
		UICamera.fallThrough = null;
	}

	/// <summary>
	/// Receives presses no other widget caught, because OnEnable made this object NGUI's
	/// fall-through target.
	/// </summary>
	void OnPress()
	{
		//押されたら
		main_fsm.Fsm.Event("TouchScreen");
	}

	public override void SetPageMoveArgs(object[] args)
	{
		// args[0] must be a TUserChar or an int character id; a null or empty array throws here
		// before this check. An int is looked up in UserChars, e.g. 12 takes UserChars[12].
		if(!(args[0] is TUserChar) && !(args[0] is int)){
			throw new UnityException("args is not user_chara_data.");
		}

		if (args[0] is TUserChar) {
			//UserChar
			m_targetCrew = args [0] as TUserChar;
		} else if (args[0] is int) {
			//CharId
			int charId = (int)args [0];
			m_targetCrew = BaseSingleton<UserDataManager>.Instance.UserChars[charId];
		}
		DebugUtils.Log("SetPageMoveArgs : char_id : " + m_targetCrew.CharId);
		if (m_texFull != null) {
			m_texFull.mainTexture = null;
		}

		base.SetPageMoveArgs (args);
	}

	private void OnDispSkillGuidePopup()
	{
		bool isDisp = true;
		// FloatEffectの子のBoxを押した時を判定する
		if(NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Equals("MissionSkillLv")){
			// isDisp takes the null check's result inside the condition. Touching MissionSkillLv
			// while QuestSkill is null sets isDisp false, skips SetMessage and hides the window.
			// Any name other than the two checked goes to the support-skill branch.
			if((isDisp = ! (m_targetCrew.QuestSkill == null)) == true) {
				m_objMesWindow.GetComponent<SkillGuidePopup>().SetMessage(m_targetCrew.QuestSkill.Name, m_targetCrew.QuestSkill.Description);
			}
		}
		else if(NGuiEventsToPlaymakerFsmEvents.currentTouch.current.name.Equals("GvRegularSkillLv")){
			if((isDisp = !(m_targetCrew.GvGRegularSkill == null)) == true) {
				m_objMesWindow.GetComponent<SkillGuidePopup>().SetMessage(m_targetCrew.GvGRegularSkill.Name, m_targetCrew.GvGRegularSkill.Description);
			}
		}
		else {	// SupportSkill
			if((isDisp = ! (m_targetCrew.GvGSupportSkill == null)) == true) {
				m_objMesWindow.GetComponent<SkillGuidePopup>().SetMessage(m_targetCrew.GvGSupportSkill.Name, m_targetCrew.GvGSupportSkill.Description);
			}
		}
		// プロットしていないスキルに触れている場合はPopupは表示しないように
		m_objMesWindow.SetActive(isDisp);
	}

	public void OnClickIncreaseButton()
	{
		// メッセージウインドウが表示中は強化不可
		if(main_fsm.ActiveStateName.Equals("Idle"))
		{
			build_up_ui.IncreaseValue(UIButton.current);
			main_fsm.SendEvent("IncreaseButtonClick");

			//メッセージウインドウを非表示
			m_objMesWindow.SetActive(false);
		}
	}

	private void HttpConnect()
	{
		// ローディングアイコン表示
		Loading.Instance.SetActive(true);
		// Back stays disabled until TitleOpen or ConnectError sets it true again.
		CharManager.instance.IsBackEnabled = false;
		CharManager.instance.IsGvgPartyStatusChanged = true;
		GameApiManager.Instance.BuildUpApi(m_targetCrew.CharId, build_up_ui.IncreaseLv, build_up_ui.IncreaseQuestSkillLv,
			build_up_ui.IncreaseRegularSkillLv, build_up_ui.IncreaseSupportSkillLv, Connected, ConnectError);
	}

	private void Connected(object success)
	{
		UserDataManager.Instance.CheckPatternForReservation(reservation_pattern);
		// On sync failure Connected2 runs; it repeats the pattern check and the sync and names
		// itself as the failure callback again, so syncing retries until one succeeds. Both
		// success paths start BuildUpSuccessRoutine.
		UserDataManager.Instance.SyncUserData(delegate(string res) {
			StartCoroutine (BuildUpSuccessRoutine ());
		},Connected2 , true);
	}
	
	private void Connected2(string success)
	{
		UserDataManager.Instance.CheckPatternForReservation(reservation_pattern);
		UserDataManager.Instance.SyncUserData (delegate(string res) {
			StartCoroutine (BuildUpSuccessRoutine ());
		}, Connected2, true);	// 失敗時も・・
	}

	/// <summary>
	/// レベルアップ成功時の処理
	/// </summary>
	/// <returns>The success routine.</returns>
	private IEnumerator BuildUpSuccessRoutine(){
		
		//マスターデータが取得できてない時は待機(テーブルを更新)
		while(! (MasterDataManager.Instance.LoadComplete)){
			// Polls once per frame until master data is loaded; the refreshed character is read
			// only after that.
			yield return null;
		}
		//CharaProfParam2内のUserCharを更新
		m_targetCrew = UserDataManager.Instance.UserChars [m_targetCrew.CharId];
		
		//ユーザーキャラデータ反映
		CharManager.instance.charaViewViewController.ChangePageMoveArgs (0, m_targetCrew);
		
		//「Positive」Event送りエフェクトを再開
		main_fsm.SendEvent ("POSITIVE");
		
		//ローディングアイコン非表示
		Loading.Instance.SetActive(false);
	}
	
	/// <summary>
	/// レベルアップ失敗時の処理
	/// </summary>
	private void ConnectError(string error)
	{
		main_fsm.SendEvent("NEGATIVE");
		Loading.Instance.SetActive(false);
		CharManager.instance.IsBackEnabled = true;
		;
	}

	private void CallbackRetryCancel()
	{
		main_fsm.SendEvent("NEGATIVE");
	}

	private void PlayDecide()
	{
		SoundManager.PlayDecideSound ();
	}

	private void PlayVoice()
	{
		SoundManager.PlayVoice (m_targetCrew.CharId, SoundManager.VoiceType.LvUp, true, false);
	}
	
	/// <summary>
	/// ゲーム系自動生成系Componentへのリサイズ適用
	/// レベルアップ画面はボトムアンカー＋リスポンシブの為
	/// Unityで動的に生成されるComponentの領域内部分にリサイズを適用させる
	/// </summary>
	private void SetAnimFinishedRedraw()
	{
		// FindChild returns null for a missing path, and AddComponent would then throw, so these
		// paths must match the screen's hierarchy.
		Transform tmpBaseTrans1 = this.transform.FindChild("MainPanel/Anchor_BottomLeft/BrildUp_Detailed01");
		//ゲーム系自動生成系の領域はリサイズ対象に入らない為
		//翌フレームでAnimFinishedRedrawClassを動かし、
		//オブジェクトにDrawTable用の情報を定期セットする
		AnimFinishedRedraw tmpPc1 = tmpBaseTrans1.gameObject.AddComponent<AnimFinishedRedraw>();
		//RedrawPanelSet
		tmpPc1.AddRedrawTarget(tmpBaseTrans1.gameObject);
		
		Transform tmpBaseTrans2 = this.transform.FindChild("MainPanel/Anchor_BottomRight/BuildUp_BRight_Window");
		AnimFinishedRedraw tmpPc2 = tmpBaseTrans2.gameObject.AddComponent<AnimFinishedRedraw>();
		tmpPc2.AddRedrawTarget(tmpBaseTrans2.gameObject);
	}

	public void SetBuildUpAnimation(bool flag)
	{
		GameObject eff = this.transform.FindChild ("MainPanel/LvUP_Effect").gameObject;
		// true shows the effect object and the effect character image and hides the full-size
		// character; false reverses this and sends EndAnimation to the FSM.
		build_up_ui.fullSizeChar.gameObject.SetActive (!flag);
		build_up_ui.eff_chara_image.gameObject.SetActive (flag);
		eff.SetActive (flag);
		if(flag){
		}else{
			// endAnim
			main_fsm.Fsm.Event("EndAnimation");
		}
	}

	public void TitleClose()
	{
		GameObject closeObj = CharManager.instance.header.transform.FindChild ("Top/MainPanel/Anchor_TopLeft/Title").gameObject;
		closeObj.GetComponent<Animation>().Play ("Title_Close");
	}
	public void TitleOpen()
	{
		GameObject openObj = CharManager.instance.header.transform.FindChild ("Top/MainPanel/Anchor_TopLeft/Title").gameObject;
		openObj.GetComponent<Animation>().Play ("Title_Open");
		CharManager.instance.IsBackEnabled = true;

	}
}

/*
 * Runs the crew management scene. Awake publishes the static instance and hides the header's Top
 * object. Start picks the first page from the MyPage scene parameters, preloads the crew list,
 * fetches the guild battle party, and syncs user data before changing page. Each GvG coroutine
 * starts an API call and polls every frame until its success callback sets a flag, then stores or
 * merges the returned party data into guildBattlePartyUserInfo. Back presses go through the
 * PlayMaker FSM, and SetSceneOnCurrent updates the background, title and loading indicator on each
 * page change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 船員管理シーン
/// </summary>
public class CharManager : BaseSceneManager {

	/// <summary>
	/// Passed to GvgGetParty as its character id argument.
	/// </summary>
	public const int EMPTY_CHAR_ID = -1;

	/// <summary>
	/// Child named Top under the header; hidden in Awake and shown just before the first page
	/// change.
	/// </summary>
	private GameObject top_obj;					// 全体の親


	public GameObject menu_panel;
	public BgSwitcher bg_switcher;

	public CrewSceneTitleViewUI m_SceneTitleUI;
	public MessageInfoUI m_clsInfo;

	public GameObject feather_camera_obj;
	public GameObject m_objCamButton;
	public GameObject compose_tips_obj;
	public GameObject buildup_tips_obj;

	private CharUIManager uiManager;

	private CharTutorialManager tutorialManager;

	// FSM
	public PlayMakerFSM fsm;

	// 船員一覧ビュー
	public CharaListViewController charaListViewController;
	// 船員詳細ビュー
	public CharaViewViewController charaViewViewController;

	private UserDataManager m_pUserDataManager = null;
	private MasterDataManager m_pMasterDataManager = null;

	[SerializeField] private PotentialController potentialController = null;
	[SerializeField] private PopupWindow errorPopupWindow = null;

	/// <summary>
	/// Stays null until InitGuildBattlePartyInfo's success callback finds party_gvg_info; the save
	/// coroutines and IsGvGMember read it.
	/// </summary>
	private GuildBattlePartyUserInfo guildBattlePartyUserInfo;   // 現在の艦隊戦編成
	private bool isGvgPartyStatusChanged = false;   // 編成を変更しているか

	//持っている艦隊戦編成の取得
	public System.Collections.IEnumerator InitGuildBattlePartyInfo() {

		bool isFinished = false;
		// Only the success callback sets isFinished, and the loop below waits on it.
		BaseSingleton<GameApiManager>.Instance.GvgGetParty(EMPTY_CHAR_ID,
			(object result) => {
				isFinished = true;
				Dictionary<string, object> mdl = ((JsonWrapper)result).Dic;
				if (mdl.ContainsKey("party_gvg_info")) {
					this.guildBattlePartyUserInfo = new GuildBattlePartyUserInfo(
						mdl.GetObject<Dictionary<string, object>>("party_gvg_info")
					);
				}
			},
			(string result) => {
            }
			);

		// Polls once per frame, then yields one extra frame after the result arrives.
		while (true) {
			if (isFinished) { break; }
			yield return null;
		}
		yield return null;
	}


	/// <summary>
	/// ギルドバトル 個別設定の保存<b></b>
	///<b></b>
	/// </summary>
	/// <param name="partyId"></param>
	/// <param name="shipId"></param>
	/// <returns>IEnumerator.</returns>
	public System.Collections.IEnumerator SaveGuildPartyShip(int partyId, int shipId) {

		bool isFinished = false;
		BaseSingleton<GameApiManager>.Instance.GvgSetPartyShip(partyId, shipId,
			(object result) => {
				isFinished = true;
				Dictionary<string, object> mdl = ((JsonWrapper)result).Dic;
				if (mdl.ContainsKey("party_gvg_info")) {
					// The save response nests party_gvg_info inside party_gvg_info, and only the
					// inner dictionary is merged.
					mdl = mdl.GetObject<Dictionary<string, object>>("party_gvg_info");
					if (mdl.ContainsKey("party_gvg_info")) {
						Dictionary<string, object> party_gvg_info = mdl.GetObject<Dictionary<string, object>>("party_gvg_info");
						// Merges into the party loaded by InitGuildBattlePartyInfo, so that call
						// must have succeeded first.
						this.guildBattlePartyUserInfo.OverwritePartyData(party_gvg_info);
                    }
				}
			},
			(string result) => {
			}
			);

		while (true) {
			if (isFinished) { break; }
			yield return null;
		}
		yield return null;
	}





	/// <summary>
	/// ギルドバトル編成を設定<br></br>
	///<br></br>
	/// パーティID順に保存する（パーティID1 → パーティID2)
	/// </summary>
	/// <param name="partyId">パーティID（0始まり)</param>
	/// <returns>IEnumerator.</returns>
	public System.Collections.IEnumerator SaveGuildParty(int partyId) {
		bool isFinished = false;
		// partyId is used as a key into PartyInfo, and that entry is sent.
		BaseSingleton<GameApiManager>.Instance.GvgSetParty(this.GuildBattlePartyUserInfo.PartyInfo[partyId],
			(object result) => {
				isFinished = true;
				Dictionary<string, object> mdl = ((JsonWrapper)result).Dic;
				if (mdl.ContainsKey("party_gvg_info")) {
					mdl = mdl.GetObject<Dictionary<string, object>>("party_gvg_info");
					if (mdl.ContainsKey("party_gvg_info")) {
						Dictionary<string, object> party_gvg_info = mdl.GetObject<Dictionary<string, object>>("party_gvg_info");
						this.guildBattlePartyUserInfo.OverwritePartyData(party_gvg_info);
					}
				}
			},
			(string result) => {
			});
			while (true) {
				if (isFinished) {
					break;
				}
				yield return null;
			}
		yield return null;
		}
	/// <summary>
	/// 戦闘で使うキャラクター情報かを判定する.<br />
	/// 艦隊戦とめちゃバト両方.
	/// </summary>
	public bool IsGvGMember(TUserChar tChar) {
		bool isHit = false;

		foreach (var party in this.GuildBattlePartyUserInfo.PartyInfo) {
			// Recommended parties are skipped; for every other party, both the regular and
			// awakening slots are checked, ignoring empty slots.
			if (party.Value.IsRecommendedParty) {continue;}

			foreach (var member in party.Value.MemberChar) {
				if (member.Value == null) {continue;}
				if (member.Value.CharId == tChar.CharId) {
					isHit = true;
					// This break leaves only the current slot loop; the remaining parties are
					// still scanned, but the result stays true.
					break;
				}
			}

			foreach (var memberAwake in party.Value.AwakeningMember) {
				if (memberAwake.Value == null) { continue; }
				if (memberAwake.Value.CharId == tChar.CharId) {
					isHit = true;
					break;
				}
			}
		}


		return isHit;
	}
	//-------------------------------------------------
	// プロパティ
	//-------------------------------------------------
	#region プロパティ
	public static CharManager instance { get; private set; }

	//Topページで選択したカテゴリーを格納
	public string TopPageSelected { get; set; }
	public PopupWindow ErrorPopupWindow{ get { return errorPopupWindow; } }
	public GuildBattlePartyUserInfo GuildBattlePartyUserInfo {
		get { return this.guildBattlePartyUserInfo; }
	}
	public bool IsGvgPartyStatusChanged {
		get { return this.isGvgPartyStatusChanged; }
		set { this.isGvgPartyStatusChanged = value; }
	}
	#endregion
	//-------------------------------------------------
	//Monobehaviour
	//-------------------------------------------------
	#region Monobehaviour
	public override void Awake() {
		base.Awake();
		instance = this;

		// FindChild searches under header, which is provided by the base manager.
		this.top_obj = this.header.transform.FindChild("Top").gameObject;
		this.top_obj.SetActive(false);
	}

	public override void Start() {
		base.Start();

		this.m_pUserDataManager = BaseSingleton<UserDataManager>.Instance;
		this.m_pMasterDataManager = MasterDataManager.Instance;

		string next_page = "CrewManagementTop";
		MyPageSceneManager.Scene scene_data = MyPageSceneManager.GetCurrentScene();
		object[] args = null;
		if (scene_data != null) {
			// MyPageから来たシーンパラメータがセットされている場合はそちらを元に次のシーンを決める
			if (!scene_data.pageName.Equals("CrewManagementTop")) {
				next_page = scene_data.pageName;
				args = scene_data.pageArgs.ToArray();
				instance.PageMoveCategory = next_page;
				instance.TopPageSelected = next_page;
				// Example: BuildUp with args[0] == 0 opens CharaList instead, while
				// TopPageSelected keeps the value BuildUp.
				if (next_page.Equals("BuildUp") && args.Length > 0 && args[0] is int) {
					int mode = (int)args[0];
					if (mode == 0) {
						next_page = "CharaList";
						BaseCharaListEventBehavior.SetDefaultSortSetting();
					}
				} else if (next_page.Equals("Formation")) {
					// Formation and PartyGvG each check their own reservation pattern and reset
					// the list sort settings.
					m_pUserDataManager.CheckPatternForReservation("OrganizeMissionParty");
					BaseCharaListEventBehavior.SetDefaultSortSetting();
				} else if (next_page.Equals("PartyGvG")) {
					m_pUserDataManager.CheckPatternForReservation("OrganizeGvgParty");
					BaseCharaListEventBehavior.SetDefaultSortSetting();
				}
			}
		}

		//----- 船員詳細画面で使われる船員一覧シーンを先読みしておく（リストは管理画面初期画面)
		StartCoroutine(this.LoadCharaListScene());
		// Both coroutines run alongside the user-data sync below.
		StartCoroutine(this.InitGuildBattlePartyInfo());
		//-----

		m_pUserDataManager.CheckPatternForReservation("All");

		List<string> table_names = new List<string>();
		table_names.Add("t_guild_match_battle_entry");
		table_names.Add("t_guild_support_request");
		this.m_pUserDataManager.initDateByTables(table_names);

		// シーンを遷移する前にユーザーデータを同期させる
		m_pUserDataManager.SyncUserData(
			(string res) => {
				// With MyPage parameters, the page change waits for master data, user data and the
				// FSM's Idle state; otherwise the top object is shown and the default page opens
				// at once.
				if (scene_data != null) {
					// MyPageから来たシーンパラメータがセットされている場合は指定のシーンに直接移動
					StartCoroutine(WaitLoadingMasterAndChangeScene(next_page, args));
				} else {
					// トップ一覧から
					this.top_obj.SetActive(true);
					ChangeScenes(next_page);
				}
				DispInfoCount();
			});

			// Shown after the sync request is sent; SetSceneOnCurrent hides it once a page is set.
			BaseSingleton<Loading>.Instance.SetActive(true);
			StartCoroutine(CheckLoadingActivity());


		// Called here and again after the sync finishes.
		DispInfoCount();

		SoundManager.PlayBgm("bgm_1001");
	}

	protected override void OnEnable() {
		base.OnEnable();
		// Each time the manager is enabled, the back action is set to send GoBack to the FSM.
		this.SetSendEventOnBack();
		potentialController.SetStateLvUpEffect(false);
    }

	private IEnumerator WaitLoadingMasterAndChangeScene(string next_page, object[] args) {
		// Waits for all three conditions together: master data loaded, user data idle and the FSM
		// in its Idle state.
		while (!this.m_pMasterDataManager.LoadComplete || this.m_pUserDataManager.NowLoading || !this.fsm.ActiveStateName.Equals("Idle")) {
			yield return null;
		}
		this.top_obj.SetActive(true);
		this.ChangeScenes(next_page, args);
	}

	/// <summary>
	/// 船員一覧シーンを先読みしておく<br></br>
	/// (船員詳細画面で使われる船員一覧シーンを先読みしておく（リストは管理画面初期画面)<br></br>
	/// 小さい画面でロードする
	/// </summary>
	/// <returns>The chara list scene.</returns>
	private IEnumerator LoadCharaListScene() {
		// Touch stays disabled through the FSM until preloading finishes and Activate is sent.
		this.fsm.SendEvent("DisableTouch");
		yield return new WaitForSeconds(0.5f);

		// First throws if no scene object named Scenes_CharaList exists.
		GameObject chara_list_obj = this.scenes_obj_list.Where(obj => obj.name.Equals("Scenes_CharaList")).First();
		CharaListViewController chara_list_con = chara_list_obj.GetComponent<CharaListViewController>();
		StartCoroutine(
			chara_list_con.LoadPrefabsBeforehand(() => {
				this.fsm.SendEvent("Activate");
			}));
	}

	private IEnumerator CheckLoadingActivity() {

		yield return new WaitForSeconds(0.2f);

		while (!this.m_pMasterDataManager.LoadComplete || this.m_pUserDataManager.NowLoading) {
			yield return null;
		}
	}

	#endregion

	public override void SetSceneOnCurrent(BaseSceneManager.Scenes scenes) {
		base.SetSceneOnCurrent(scenes);
		// currentScenes is set by the base call, so that call has to come first.
		this.bg_switcher.SwitchBg(currentScenes.name);
		this.m_SceneTitleUI.SetTitle("Scenes_" + scenes.name);
		BaseSingleton<Loading>.Instance.SetActive(false);
	}
	private void DispInfoCount() {
		// お知らせ情報を設定
		if (!BaseSingleton<UserDataManager>.Instance.infoCount.Equals(string.Empty) && !BaseSingleton<UserDataManager>.Instance.infoCount.Equals("0")) {
			this.m_clsInfo.setInfoParam(BaseSingleton<UserDataManager>.Instance.infoCount);
		}
	}
	public void SetSendEventOnBack() {
		this.backAction = this.SendEventOnBack;
	}

	public void SendEventOnBack() {
		Debug.Log("abc");
		fsm.SendEvent("GoBack");
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Clears the static reference so it does not point at a destroyed manager.
		instance = null;
	}
}

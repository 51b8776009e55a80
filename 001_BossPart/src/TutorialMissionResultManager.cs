/*
 * Runs the tutorial version of the mission result screen. Awake registers the static instance,
 * turns off input on the header and background cameras, binds the screen button to tutorial_fsm
 * and hides the tutorial overlays. Start normalises the tutorial type, switches to the result
 * scene and, after half a second, fills Status for that type and starts the view controller's
 * Init. The private On handlers then show talk text and toggle the screen button and body camera,
 * and the last one reports the tutorial's end to the server and returns to My Page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMissionResultManager : BaseSceneManager
{
	/// <summary>
	/// Set in Awake; a later Awake on another instance replaces it.
	/// </summary>
	public static TutorialMissionResultManager instance { get; private set; }
	
	public UICamera tutorial_uicamera;
	public PlayMakerFSM tutorial_fsm;
	public Status status = new Status();
	public TutorialMissionResultViewController result_view_con;

	public TextAsset json_data_pattern1;
	public TextAsset json_data_pattern2;

	public GameObject tutorial_top;
	public GameObject tutorial_container;

	public UISprite chara_face_sp;
	public UILabel message_lbl;
	
	public override void Awake() {
		base.Awake();
		instance = this;
		titleLabel.text = "ミッションリザルト";
		// Header and background stop taking NGUI input here, while the body camera is switched on
		// and off by the tutorial handlers below.
		header.GetComponent<UICamera>().enabled = false;
		background.GetComponent<UICamera>().enabled = false;
		
		// tutorial_fsm is assigned only when the ScreenBtn relay has no target FSM yet, so a
		// target set in the scene is kept. A child named ScreenBtn carrying that component must
		// exist under tutorial_container.
		if(tutorial_container.transform.FindChild("ScreenBtn").GetComponent<NGuiEventsToPlaymakerFsmEvents>().targetFSM == null) {
			tutorial_container.transform.FindChild("ScreenBtn").GetComponent<NGuiEventsToPlaymakerFsmEvents>().targetFSM = tutorial_fsm;
		}

		// Both overlays start hidden, and the handlers below reveal them.
		ScreenBtnActivity(false);
		MessageWindowActivity(false);
	}
	
	public override void Start()	{
		base.Start();
		MyPageWork.TUTORIAL_TYPE[] tutorial_type_array =	new MyPageWork.TUTORIAL_TYPE[]{
			MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE1,
			MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3,
			MyPageWork.TUTORIAL_TYPE.TRIAL
		};

		// Any tutorial type other than these three becomes TUTORIAL_MYPAGE3, so Status.SetData and
		// the switch in OnCheckAndTalk get one of their known cases.
		if(!tutorial_type_array.ContainsTarget(BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type)) {
			BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type = MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3;	//デバック用の処理
		}
		
		ChangeScenes("MissionResult_Tutorial");
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		// Status keeps its field defaults, which are the TUTORIAL_MYPAGE1 figures, until this
		// half-second wait ends and SetData runs.
		yield return new WaitForSeconds(0.5f);
		
		Debug.Log("tutorial_type:" + BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type);
			
		status.SetData(BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type);

		//一人目の船員
		StartCoroutine(result_view_con.Init());
	}
	
	private void LoadMasterDataForTutorial(string json_data) {
		UserDataManager user_data_manager = BaseSingleton<UserDataManager>.Instance;
		// The JSON root must be an object, and its afterUser and afterShip objects replace or add
		// the matching user data entries.
		Dictionary<string, object> json_data_dictionary = (Dictionary<string, object>)DataSerializer.Deserialize(json_data);
		
		Dictionary<string, object> after_user_dictionary = json_data_dictionary.GetObject<Dictionary<string, object>>("afterUser");
		if(!user_data_manager.Data.ContainsKey("t_user")) {
			user_data_manager.Data.Add("t_user", after_user_dictionary);
		}else{
			user_data_manager.Data["t_user"] = after_user_dictionary;
		}

		Dictionary<string, object> after_ship_dictionary = json_data_dictionary.GetObject<Dictionary<string, object>>("afterShip");
		// The ship object is wrapped in a one-element list, so t_user_ship is stored as a list
		// while t_user stays a single dictionary.
		List<object> after_ship_list = new List<object>(){after_ship_dictionary};
		if(!user_data_manager.Data.ContainsKey("t_user_ship")) {
			user_data_manager.Data.Add("t_user_ship", after_ship_list);
		}else{
			user_data_manager.Data["t_user_ship"] = after_ship_list;
		}

		// Relational information is loaded only after both t_user and t_user_ship are in place.
		BaseSingleton<UserDataManager>.Instance.LoadRelationalInformation();

		MasterDataManager mdata_manager = MasterDataManager.Instance;
		// Queues user level ids 1, 2 and 3 for loading.
		for(int i = 1; i <= 3; ++i) {
			mdata_manager.MUserLvList.AddLoadingId(i);
		}
	}

	/// <summary>
	/// Holds the figures the result screen shows. The field defaults are the TUTORIAL_MYPAGE1 set,
	/// since SetData leaves that case empty; with them, player exp goes from 0 to 150 of 300 and
	/// ship exp from 0 to 20 of 250.
	/// </summary>
	public class Status {
		public int		before_exp		= 0;
		public int		after_lv		= 0;
		public int		before_ship_exp	= 0;

		public string	stage_name		= "訓練飛行1";
		public int	score			= 11056;
		public int	total_gold		= 50;
		public int	drop_gold		= 50;
		public int	total_cp		= 200;
		public int	drop_cp			= 200;
		public int	get_exp			= 150;
		public string	user_name		= "";
		public int	before_max_exp	= 300;
		public int	before_lv		= 1;
		public int	after_exp		= 150;
		public int	after_max_exp	= 300;
		public int	get_ship_exp	= 20;
		public string	ship_name		= "イスパリオ";
		public int	before_ship_max_exp	= 250;
		public int	before_ship_lv		= 1;
		public int	after_ship_exp		= 20;
		public int	after_ship_max_exp	= 250;
		public int	after_ship_lv		= 1;
		public int	ship_id				= 1001;
		public int	leader_id			= 13021;
		public bool item_exist			= true;
		public ItemCategory item_category = ItemCategory.ITEM;
		public string	item_name		= "12";

		/// <summary>
		/// before_cost and after_cost are not touched by SetData, so every tutorial type shows 50
		/// and 52.
		/// </summary>
		public int	before_cost		= 50;
		public int	after_cost		= 52;

		public enum ItemCategory {
			NONE,
			ITEM,
			PARTS,
		}

		public void SetData(MyPageWork.TUTORIAL_TYPE tutorial_type) {
			if(tutorial_type == MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE1) {
			}else if(tutorial_type == MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3) {
				stage_name		= "訓練飛行2";
				score			= 21495;
				total_gold		= 100;
				drop_gold		= 50;
				total_cp		= 400;
				drop_cp			= 200;
				get_exp			= 150;
				user_name		= "";
				// before_exp 150 plus get_exp 150 reaches before_max_exp 300, so these values show
				// a level-up from 1 to 2 with after_exp 0 against a new max of 320. The ship goes
				// from 20 to 40 of 250 and stays at level 1.
				before_exp		= 150;
				before_max_exp	= 300;
				before_lv		= 1;
				after_exp		= 0;
				after_max_exp	= 320;
				after_lv		= 2;
				get_ship_exp	= 20;
				ship_name		= "イスパリオ";
				before_ship_exp	= 20;
				before_ship_max_exp	= 250;
				before_ship_lv		= 1;
				after_ship_exp		= 40;
				after_ship_max_exp	= 250;
				after_ship_lv		= 1;
				ship_id				= 1001;
				leader_id			= 13021;
				item_exist			= true;
				item_category 		= ItemCategory.PARTS;
				item_name			= "224001";

			}else {
				// Every other type, which after Start's check can only be TRIAL, gets zero rewards
				// and no item; item_name is not set here and keeps its earlier value.
				stage_name		= "ハルの特別レッスン";
				score			= 0;
				total_gold		= 0;
				drop_gold		= 0;
				total_cp		= 0;
				drop_cp			= 0;
				get_exp			= 0;
				user_name		= "";
				before_exp		= 0;
				before_max_exp	= 300;
				before_lv		= 1;
				after_exp		= 0;
				after_max_exp	= 300;
				after_lv		= 1;
				get_ship_exp	= 0;
				ship_name		= "イスパリオ";
				before_ship_exp	= 0;
				before_ship_max_exp	= 250;
				before_ship_lv		= 1;
				after_ship_exp		= 0;
				after_ship_max_exp	= 250;
				after_ship_lv		= 1;
				ship_id				= 1001;
				leader_id			= 13021;
				item_exist			= false;
				item_category 		= ItemCategory.NONE;
			}
		}
	}

	//以下tutorial用処理
	private void OnWaitPageChange() {
		// Body input stays off while waiting, and the screen button appears after 0.5 seconds.
		body.GetComponent<UICamera>().enabled = false;
		this.WaitThenCallbackRoutine(0.5f, () => {
			ScreenBtnActivity(true);
		});
	}

	private void OnPageChange() {
		Debug.Log("OnPageChange...");
		// Passes the view controller's displayMissionResultData to the next scene, then restores
		// body input and hides both overlays.
		ChangeScenes("MissionResultItem1_Tutorial", result_view_con.displayMissionResultData);
		body.GetComponent<UICamera>().enabled = true;
		MessageWindowActivity(false);
		ScreenBtnActivity(false);
	}

	private void OnWaitCheck() {
		body.GetComponent<UICamera>().enabled = false;
		this.WaitThenCallbackRoutine(0.5f, () => {
			ScreenBtnActivity(true);
		});
	}

	private void OnCheckAndTalk() {
		body.GetComponent<UICamera>().enabled = false;
		MessageWindowActivity(true);
		// The label is cleared before the FSM event, so the next talk step starts from empty text.
		message_lbl.text = string.Empty;
		// Each tutorial type sends a different event to tutorial_fsm, and any other type throws;
		// Start's check keeps the type inside these three.
		switch(BaseSingleton<GameWork>.Instance.mypage_work.tutorial_type) {
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE1:
				tutorial_fsm.SendEvent("Activate");
				break;
			case MyPageWork.TUTORIAL_TYPE.TUTORIAL_MYPAGE3:
				tutorial_fsm.SendEvent("GO_NEXT");
				break;
			case MyPageWork.TUTORIAL_TYPE.TRIAL:
				tutorial_fsm.SendEvent("Trial");
				break;
			default:
				throw new UnityException("no tutorial type.");
		}
	}

	private void OnTalk1_1() {
		// Bracketed hex codes are NGUI color tags: [de4f5b] marks highlighted terms and [ffffff]
		// switches back to white.
		message_lbl.text = "[de4f5b]【ミッション】[ffffff]クリアおめでとう!\n凄いじゃない、これだけの動きができれば[de4f5b]【ミッション】[ffffff]の戦闘は安心ね";
	}

	private void OnTalk1_2() {
		message_lbl.text = "さて、じゃあ次は[de4f5b]【ミッション】[ffffff]で\n君が乗っていた飛行船の[de4f5b]【船員】[ffffff]について知ってもらうわ";
	}

	private void OnTalk2_1() {
		message_lbl.text = "お疲れ様! 意外と才能あるんじゃない? あっという間に一人前ね!";
	}

	private void OnTalk2_2() {
		message_lbl.text = "[de4f5b]【ミッション】[ffffff]では船員を強化するための[de4f5b]【CP】[ffffff]や[de4f5b]【ショップ】[ffffff]で使える[de4f5b]【G】[ffffff]も手に入るから\n積極的に[de4f5b]【ミッション】[ffffff]にチャレンジしてみてね!";
	}
	
	private void OnTalk3_1() {
		message_lbl.text = "さあ、これからは新しい空の世界よ！\n思いっきり翔けぬけてね！";
	}

	private void OnTalk3_2() {
		// The last talk step leaves the label empty.
		message_lbl.text = "";
	}

	private void OnNextPage1() {
		Debug.Log("void OnNextPage1()");
		// OnNextPage1 and OnNextPage2 both hand the page advance to TutorialStepManager.Check.
		BaseSingleton<TutorialStepManager>.Instance.Check();
	}

	private void OnNextPage2() {
		Debug.Log("void OnNextPage2()");
		BaseSingleton<TutorialStepManager>.Instance.Check();
	}

	private void OnNextPage3() {
		Debug.Log("void OnNextPage3()");
		// Reports the end of the mission tutorial. The scene changes to My Page only on success;
		// on error the message is logged and the screen stays as it is.
		BaseSingleton<GameApiManager>.Instance.GetMissonTutorialEnd((object result) =>
		{
			MyPageSceneManager.ChangeSceneToMyPage("");
        },
		(string error) =>
		{
			Debug.LogError("チュートリアルエンド失敗:" + error);
		});
	}

	private void ScreenBtnActivity(bool active) {
		// tutorial_container holds ScreenBtn, so this also turns on or off the tap that drives
		// tutorial_fsm.
		tutorial_container.SetActive(active);
	}

	private void MessageWindowActivity(bool active) {
		tutorial_top.SetActive(active);
	}
}

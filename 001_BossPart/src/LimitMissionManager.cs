/*
 * Scene manager for the limited-mission area. Awake publishes the static instance and registers
 * limitmission_top_scene as the current scene under the LimitMissionList page name. Start sets the
 * page-move category to that same name, and OnDestroy clears instance.
 */
using UnityEngine;

public class LimitMissionManager : BaseSceneManager {

	// シーン名.
	public class PageName{
		/// <summary>
		/// Scene keys passed to ChangeScenes; the list controller opens MISSON_LIST with a stage
		/// parameter.
		/// </summary>
		public static readonly string MISSON_LIST = "MissionList";
		public static readonly string LIMIT_MISSION = "LimitMissionList";
		public static readonly string SALLY_SELECT = "SallySelect";
		public static readonly string MISSON_RESULT = "MissionResult";
        public static readonly string RAIDBOSS_ENCOUNT = "RaidbossEncounter";
        public static readonly string STAGE_DROP = "StageDropList";
	}

	/*
	 * ボタン
	 */

	// バックボタン
	public GameObject back_button;
	// メニューボタン
	public GameObject menu_button;
	// ストーリー＆野外用マップボタン
	public GameObject tips_camera_map;
	// infoボタン
	public GameObject info_count;
	
	public GameObject limitmission_top_scene;

    //Info
    public string InfoCount { get; set; }

	public static LimitMissionManager instance { get; private set; }

	override public void Awake() {
		base.Awake ();
		// Set before the top scene is registered; a second manager would overwrite it.
		instance = this;
		
		// トップシーン登録
		object[] parameter = null;
		SetSceneOnCurrent( new BaseSceneManager.Scenes(MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString(), limitmission_top_scene, parameter));
	}
	
	override public void Start()
	{
		base.Start ();
		PageMoveCategory = MyPageSceneManager.PAGE_NAMES.LimitMissionList.ToString();
	}

	protected override void OnDestroy() {

		base.OnDestroy();
		// Cleared so the static reference does not outlive this object.
		instance = null;
	}
}

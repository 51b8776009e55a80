/*
 * Runs the follower battle as a per-frame step machine. Awake prepares shared data, Start loads
 * the BGM and prefabs and sets INIT, and Update first drains the FollowerEvent task queue and then
 * dispatches on step. A mission-start animation plays before the player and enemy manager
 * coroutines start, and a coroutine moves the step to BATTLE_START once both report InitComplete.
 * The shared anim field is polled to know when an animation has ended; it first holds the
 * mission-start animation and later the warning animation. Outside callers move the flow on
 * through FollowerPartClear or FollowerPartDeadEnd.
 */
using System.Collections;
using UnityEngine;
using MissionBattle.Follower;
using MissionBattle.UI;

/// <summary>
/// Follower managers.
/// </summary>
namespace MissionBattle.Follower
{
	public class FollowerManager : BaseSingleton<FollowerManager>
	{
		/// <summary>
		/// Update acts on INIT, MISSION_START, BATTLE_START, BATTLE, END, NEXT_PART_SHIP and
		/// PART_CHANGE; WAIT, PLAYER_DEAD and WAIT_CONTINUE leave it idle for that frame.
		/// </summary>
		public enum STEP
		{
			INIT,
			MISSION_START,		// ミッション開始!!
			BATTLE_START,
			BATTLE,				// 戦闘中
			WAIT,				// 処理待ち
			PLAYER_DEAD,		// プレイヤー撃墜
			WAIT_CONTINUE,		// 撃墜後処理
			END,				// クエストクリア
			NEXT_PART_SHIP,		// クエストクリア後処理
			PART_CHANGE
		}

		// ミッション開始グラフィック
		private GameObject missionStartObj;
		private GameObject preMissionStartObj;
		// ミッション次パートグラフィック
		private GameObject warningAlertStart;
		private GameObject preWarningAlertStart;
		
		/// <summary>
		/// Animation of the last banner object made, polled by OnMissionStart and ChangeUI;
		/// InitMissionStartObj and OnCreateWarning each overwrite it.
		/// </summary>
		private Animation anim;
		// se音量.
		private float seVolume;
		
		// フォロワープレイヤーマネージャー
		private FollowerPlayerManager followerPlayerManager;
		// フォロワーエネミーマネージャー
		private FollowerEnemyManager followerEnemyManager;

		private HttpClientWindow httpClientWindow;
		
		public GameObject nguiCameraObj;

		public STEP step;
		
		//----------------------------------------------------------------------
		// Awake
		//----------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();
			//60FPS動作させる
			Application.targetFrameRate = 60;

			if(!BaseSingleton<MissionBattleWork>.Instance.ModelLoadComplete){
				BaseSingleton<MissionBattleWork>.Instance.LoadDummyData();
			}

			// WAIT keeps Update idle until Init has loaded the prefabs and set INIT.
			step = STEP.WAIT;
            AtlasUtil.CheckAndSetAllMaterialTexture();

		}

		//----------------------------------------------------------------------
		// Start
		//----------------------------------------------------------------------
		private void Start()
		{
			Init();
		}

		//----------------------------------------------------------------------
		// Init
		//----------------------------------------------------------------------
		private void Init()
		{
			MissionBattleWork mission_battle_work = BaseSingleton<MissionBattleWork>.Instance;

			// Falls back to a fixed default track when the stage's bgm string is null or empty.
			if (string.IsNullOrEmpty (mission_battle_work.Model.stage_info.bgm)) {
				// デフォルト BGM
				SoundManager.PlayBgm("bgm_2000");	// バトル
			} else {
				// ステージ毎 BGM
				SoundManager.PlayBgm(mission_battle_work.Model.stage_info.bgm);
			}

			followerPlayerManager = BaseSingleton<FollowerPlayerManager>.Instance;

			seVolume = SoundSetting.Instance.Se;

			// リソース読み込み
			LoadBundleResource();

			step = STEP.INIT;
		}

		//----------------------------------------------------------------------
		// Update
		//----------------------------------------------------------------------
		private void Update()
		{
			// Queued tasks run before the step logic, so anything they change in step takes effect
			// in the same frame.
			ExecuteEvent();

			switch(step){
			case STEP.WAIT:
				break;
			case STEP.INIT:
				OnInit();
				break;
			case STEP.MISSION_START:
				OnMissionStart();
				break;
			case STEP.BATTLE_START:
				OnBattleStart();
				break;
			case STEP.BATTLE:
				OnBattle();
				break;
			case STEP.END:
				OnQuestEnd();
				break;
			case STEP.NEXT_PART_SHIP:
				NextPartShip();
				break;
			case STEP.PART_CHANGE:
				PartChange();
				break;
			case STEP.PLAYER_DEAD:
				break;
			default:
				break;
			}

		}

		//----------------------------------------------------------------------
		// OnInit
		//----------------------------------------------------------------------
		/// <summary>
		/// Ons the init.
		/// </summary>
		private void OnInit()
		{
			InitMissionStartObj();
			
			// ミッションスタート
			step = STEP.MISSION_START;
		}

		//----------------------------------------------------------------------
		// OnMissionStart
		//----------------------------------------------------------------------
		private void OnMissionStart()
		{
			// Returns every frame until the mission-start animation stored by InitMissionStartObj
			// has finished.
			if(anim.isPlaying){
				return;
			}

			Destroy(missionStartObj);

			// カメラモーション切り替え
			this.gameObject.AddComponent<FollowerCameraAppearPlayer>();

			StartCoroutine(followerPlayerManager.Init());

			followerEnemyManager = BaseSingleton<FollowerEnemyManager>.Instance;
			StartCoroutine(followerEnemyManager.Init());
			
			// WAIT stops this method from running again and from starting the coroutines twice;
			// NextStepBattelStart moves the step on.
			step = STEP.WAIT;
			
			StartCoroutine(NextStepBattelStart());
		}

		/// <summary>
		/// Polled once per frame, so BATTLE_START comes no earlier than the frame after both
		/// managers set InitComplete.
		/// </summary>
		private IEnumerator NextStepBattelStart(){
			// The loop ends only when both managers report InitComplete.
			while(!followerPlayerManager.InitComplete 
			      || !followerEnemyManager.InitComplete
			      ){
				yield return null;
			}
			step = STEP.BATTLE_START;
		}


		//----------------------------------------------------------------------
		// OnBattleStart
		//----------------------------------------------------------------------
		private void OnBattleStart()
		{
			// BATTLE_START and BATTLE each last one frame, after which the machine idles in WAIT
			// until an outside call changes step.
			step = STEP.BATTLE;
		}

		//----------------------------------------------------------------------
		// OnEnemyCommingIn
		//----------------------------------------------------------------------
		private void OnEnemyCommingIn()
		{
			step = STEP.BATTLE;
		}

		//----------------------------------------------------------------------
		// OnBattle
		//----------------------------------------------------------------------
		private void OnBattle()
		{
			step = STEP.WAIT;
		}

		//----------------------------------------------------------------------
		// OnQuestEnd
		//----------------------------------------------------------------------
		/// <summary>
		/// Invoked when the quest end.
		/// </summary>
		private void OnQuestEnd()
		{
			step = STEP.NEXT_PART_SHIP;
		}
		
		private void ExecuteEvent()
		{
			// Count is read again after each task, so tasks queued while another task runs are
			// also executed in this same frame; the loop stops only when the queue is empty.
			while(true){
				if(0 < FollowerEvent.FollowerEventQueue.Count){
					IFollowerTask task = FollowerEvent.FollowerEventQueue.Dequeue();
					task.execute();
				}else{
					break;
				}
			}
		}

		//----------------------------------------------------------------------
		// FollowerPartClear
		//----------------------------------------------------------------------
		/// <summary>
		/// Clears the follower part.
		/// </summary>
		public void  FollowerPartClear()
		{
			// Update then runs OnQuestEnd, NextPartShip and PartChange on consecutive frames.
			step = STEP.END;
		}

		//----------------------------------------------------------------------
		// FollowerPartDeadEnd
		//----------------------------------------------------------------------
		/// <summary>
		/// Players the dead end.
		/// </summary>
		public void FollowerPartDeadEnd(float waitTime = 0.0f)
		{
			// PLAYER_DEAD leaves Update idle while the lose-end callback is pending.
			step = STEP.PLAYER_DEAD;

			// タイムアップ
			this.WaitThenCallbackRoutine(waitTime, delegate() {
				// The callback is handed to WaitThenCallbackRoutine together with waitTime, which
				// defaults to 0.
				MissionPageUtil.MissionLoseEnd(3);
			});
		}

		//----------------------------------------------------------------------
		// NextPartShip()
		//----------------------------------------------------------------------
		/// <summary>
		/// Moves to the next part ship.
		/// </summary>
		private void NextPartShip()
		{
			// This also replaces anim with the warning animation, which ChangeUI waits on.
			OnCreateWarning();
			
			// チュートリアルならここでバナーは消す
			if((MissionBattleWork.TUTORIAL_TYPE)BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1){
				// Only in tutorial SCENE_1 is an enemy count of 0 sent, which clears the banner
				// there.
				EnemyCountHandler ach = new EnemyCountHandler(0);
				ach.SendEvent();
			}
			
			step = STEP.PART_CHANGE;
		}

		//----------------------------------------------------------------------
		// PartChange()
		//----------------------------------------------------------------------
		private void PartChange()
		{
			// ターゲットマーカー消す
			EnemyUI.Instance.AllMarkerActiveOff();
			StartCoroutine(ChangeUI());
			
			// WAIT makes PartChange run once; ChangeUI does the rest over later frames.
			step = STEP.WAIT;
		}

		IEnumerator ChangeUI()
		{
			// Here anim is the warning animation set by OnCreateWarning one frame earlier.
			while(anim.isPlaying){
				yield return null;
			}
			Destroy(warningAlertStart);
			
			FollowerPlayerShipControl shipControl = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl;
		
			// The ship change is handed over as a task built from the player's current ship
			// control.
			PartChange partChange = new PartChange(shipControl);
			partChange.AddTask();
		}

		//----------------------------------------------------------------------
		// InitMissionStartObj
		//----------------------------------------------------------------------
		/// <summary>
		/// Inits the mission start object.
		/// </summary>
		private void InitMissionStartObj(){
			// ミッションスタート
			missionStartObj = (GameObject)Object.Instantiate(preMissionStartObj);
			AudioSource seSource = missionStartObj.GetComponent<AudioSource>();
			seSource.volume = seVolume;

            AtlasUtil.CheckAndSetTargetMaterialTexture(missionStartObj);
				
			// The banner goes under the rush-mode manager's full-screen panel, so that singleton
			// must exist by the time OnInit runs.
			missionStartObj.transform.parent = FollowerRushModeManager.Instance.mainPanel.transform;
			// Setting parent keeps the world transform, so local position and scale are reset to
			// place the banner at the panel's origin at unit scale.
			missionStartObj.transform.localPosition = Vector3.zero;
			missionStartObj.transform.localScale = Vector3.one;
			
			
			// Stored for OnMissionStart, which waits until this animation stops.
			anim = missionStartObj.GetComponent<Animation>();
		}

		private void OnCreateWarning(){
			// 次の船グラフィック
			warningAlertStart = (GameObject)Object.Instantiate(preWarningAlertStart);
			AudioSource seSource = warningAlertStart.GetComponent<AudioSource>();
			seSource.volume = seVolume;

            AtlasUtil.CheckAndSetTargetMaterialTexture(warningAlertStart);

			warningAlertStart.transform.parent = FollowerRushModeManager.Instance.mainPanel.transform;
			warningAlertStart.transform.localPosition = Vector3.zero;
			warningAlertStart.transform.localScale = Vector3.one;

			anim = warningAlertStart.GetComponent<Animation>();
		}
		
		
		//----------------------------------------------------------------------
		// LoadBundleResource
		//----------------------------------------------------------------------
		private void LoadBundleResource()
		{
			preMissionStartObj = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/mission_effect00");

			// 次の船グラフィック
			preWarningAlertStart = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/warning_alrt");

		}
		
		
		//----------------------------------------------------------------------
		// OnDestroy
		//----------------------------------------------------------------------
		private void OnDestroy(){
			preMissionStartObj = null;
			preWarningAlertStart = null;
			followerPlayerManager = null;
			followerEnemyManager = null;

			// Clearing the shared instance lets a later scene create a new manager instead of
			// reusing this destroyed one.
			BaseSingleton<FollowerManager>.instance = null;
		}
	}
}

/*
 * Runs two scripted tutorial battles as per-frame state machines over the inherited step field.
 * UpdateTutorial01 walks the player through linking target marks, the attack timer and the skill
 * gauge, and UpdateTutorial02 walks them through the skill tap, fever and damage links. Each
 * method runs one switch case per call and then falls back to the base battle phases. Scripted
 * steps wait on caption windows: OpenCaptionWindow attaches a CaptionWindow, CallbackNext sets
 * is_click, and CallbackClose clears caption_window, so steps advance by polling either flag. A
 * finger icon is created in Start, so Start must run before any step that shows it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialEnemyShipManager : EnemyShipManager {

	/// <summary>
	/// Prefab loaded once in Start and used only to instantiate finger_icon.
	/// </summary>
	GameObject	prf_finger_icon;
	/// <summary>
	/// The single pointer instance shared by both tutorials. It is hidden by default and positioned
	/// in the HUD window panel's local coordinates, either at fixed HUD offsets or by
	/// MoveFingerIcon.
	/// </summary>
	GameObject	finger_icon;
	/// <summary>
	/// Non-null only while a caption is open. Steps treat null as "all captions read", and
	/// UpdateTutorial02 uses it to lock touch input.
	/// </summary>
	public CaptionWindow		caption_window;
	/// <summary>
	/// Set by the caption's next button. Every step that consumes it resets it, so one press
	/// advances at most one step. It is also cleared before each caption opens, so an earlier press
	/// is not carried over.
	/// </summary>
	private bool is_click;

	/// <summary>
	/// Position within one pointer sweep, kept in the range 0 to 1. It is reset to 0 before the
	/// demo so the sweep starts at the leftmost mark.
	/// </summary>
	private float finger_move_ratio;

	/// <summary>
	/// Latches once any target marker is seen in PHASE_PLAYER_ATTACK_01, so a zero count before
	/// markers appear does not end that step.
	/// </summary>
	private bool is_check_start;

	/// <summary>
	/// Reused buffer that is cleared and refilled before each caption. OpenCaptionWindow passes a
	/// ToArray copy, so later clears do not change an open window.
	/// </summary>
	private List<string> message_list = new List<string>();

	/// <summary>
	/// Calls base.Awake first, then replaces both attack time limits with 1 second. Tutorial 1
	/// later loads the configured time in PHASE_PLAYER_ATTACK_03, and tutorial 2 sets 5 seconds in
	/// INIT.
	/// </summary>
	public override void Awake(){
		base.Awake();

		//---------------------------------------------------------
		//チュートリアル秒数設定を強制
		//---------------------------------------------------------
		INIT_PLAYER_ATTACK_TIME=1f;
		MAX_PLAYER_ATTACK_TIME=1f;
	}

	public override void Start(){
		//---------------------------------------------------------
		//親クラスStart処理をここに記載
		//---------------------------------------------------------
		base.Start();

		//---------------------------------------------------------

		prf_finger_icon=ResourceLoader.Load<GameObject>("Prefabs/Quest/FingerIcon");
		// The parent is assigned before scale and position, so the unit scale and zero position
		// are relative to the HUD window panel.
		finger_icon=Instantiate(prf_finger_icon) as GameObject;
		finger_icon.transform.parent=HudManager.Instance.panel_window_01.transform;
		finger_icon.transform.localScale=Vector3.one;
		finger_icon.transform.localPosition=Vector3.zero;
		finger_icon.SetActive(false);

		// The pause button stays disabled for the whole tutorial.
		HudManager.Instance.SetPauseEnable(false);
	}

	/// <summary>
	/// Does nothing and does not call base.Update, so no per-frame battle logic runs from here.
	/// </summary>
	public override void Update(){
	}

	/// <summary>
	/// First tutorial. Each call advances create_timer, re-aims the camera, runs one step, then
	/// maintains the enemy list unless in boss mode. The main path is INIT, APPEAR_PLAYER_SHIP,
	/// TUTORIAL_00, TUTORIAL_01, PHASE_PLAYER_ATTACK_00, TUTORIAL_02, PHASE_PLAYER_ATTACK_01,
	/// TUTORIAL_03 to TUTORIAL_07, PHASE_PLAYER_ATTACK_03, PHASE_ENEMY_ATTACK_00, TUTORIAL_08,
	/// PHASE_PLAYER_ATTACK, TUTORIAL_09, and finally PHASE_CHANGE into QUEST_END.
	/// </summary>
	void UpdateTutorial01(){
		// Fetched every call. WAIT_CONTINUE replaces it with a fresh ShipControl after a continue.
		ShipControl p_player=QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();

		//生成用タイマー更新
		create_timer+=Time.deltaTime;

		//カメラ方向補正
		if(    step!=STEP.SCENE_03
			&& step!=STEP.BOSS_OUT
			&& step!=STEP.APPEAR_PLAYER_SHIP
			&& step!=STEP.PHASE_CHANGE
			&& step!=STEP.PLAYER_DEAD
			&& step!=STEP.WAIT_CONTINUE
			&& step!=STEP.QUEST_END
			&& !QuestCameraManager.Instance.is_shake
		){

				// Skipped during cinematic steps and while the camera shakes, so the look-at does
				// not override those camera moves.
				QuestCameraManager.Instance.SetLookAt(appear_direction,Vector3.zero);
		}

		//==================================================
		// イベントシーン
		//==================================================
		switch(step){
			case STEP.INIT:
				turn=0;
				step=STEP.SCENE_03;
				create_timer=100f;
				is_boss=false;
				// The CameraAppearPlayer component drives the player entrance. APPEAR_PLAYER_SHIP
				// polls it and destroys it when it finishes.
				ceb=gameObject.AddComponent<CameraAppearPlayer>();
				step=STEP.APPEAR_PLAYER_SHIP;
				break;

			case STEP.SCENE_03:
				break;

			//プレイヤー登場演出
			case STEP.APPEAR_PLAYER_SHIP:

				//終了
				if(ceb.IsFinish()){
					// The entrance component is removed and spawn counters reset before the attack
					// phase starts and the first two captions open.
					Destroy(ceb);
					ceb=null;
					create_timer=0f;
					now_ship_num=0;
					InitPlayerAttackPhase();

					is_click=false;
					message_list.Clear();
					message_list.Add(QuestBattleStrings.tutorial_mes_01_00);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_01);
					OpenCaptionWindow(message_list);
					step=STEP.TUTORIAL_00;
				}
				break;



			//==================================================
			case STEP.TUTORIAL_00:
				// Only PHASE_PLAYER_ATTACK_03 passes true here. There the step is checked
				// afterwards for a move to PHASE_ENEMY_ATTACK.
				UpdatePlayerAttackPhase(false);

				BattlePhase battle_phase00=battle_phase[now_battle_phase];
				GenerateEnemyShips(battle_phase00);

				//遅延登録
				this.WaitThenCallbackRoutine(3f,()=>{
					SwitchHpGaugeBarActivity(true);
				});

				// Needs both a caption press and a complete wave. For example, a phase listing 3
				// ships waits until enemy_list.Count is 3.
				if(	is_click
						&& enemy_list.Count==battle_phase00.enemy_ship_info.Length){

					is_click=false;
					step=STEP.TUTORIAL_01;
				}

				break;


			case STEP.TUTORIAL_01:

				// Waits until the caption is closed. The lowest link number is set to 3 for the
				// guided attack and put back to 0 when the pointer demo ends.
				if(caption_window==null){
					is_click=false;
					finger_move_ratio=0f;
					TouchManager.Instance.SetLowestLinkNum(3);
					step=STEP.PHASE_PLAYER_ATTACK_00;
				}

				break;

			case STEP.PHASE_PLAYER_ATTACK_00:

				UpdatePlayerAttackPhase(false);

				//カウントダウンスタート
				if(is_countdown_start){

					// After the countdown starts, the pointer sweeps across the marks each frame.
					// The demo ends the first frame MoveFingerIcon returns false, which happens
					// with fewer than 3 active marks or any null mark.
					finger_icon.SetActive(true);

					if(MoveFingerIcon()==false){

						finger_icon.SetActive(false);
						TouchManager.Instance.SetLowestLinkNum(0);
						is_click=false;

						message_list.Clear();
						message_list.Add(QuestBattleStrings.tutorial_mes_01_02);
						OpenCaptionWindow(message_list);
						step=STEP.TUTORIAL_02;
					}
				}
				break;

			case STEP.TUTORIAL_02:

				if(is_click){

					is_click=false;

					// The first enemy must carry an EnemyShipAiTutorial component; its target
					// pattern is switched before a fresh attack phase starts.
					EnemyShip p_target=enemy_list[0];
					EnemyShipAiTutorial p_ai=p_target.ship.GetComponent<EnemyShipAiTutorial>();
					p_ai.SetTargetPattern(TargetPattern.pattern_tutorial_0000);
					is_check_start=false;
					InitPlayerAttackPhase();
					step=STEP.PHASE_PLAYER_ATTACK_01;
				}

				break;


			case STEP.PHASE_PLAYER_ATTACK_01:

				UpdatePlayerAttackPhase(false);

				//ターゲットマークがなくなったら
				int mark_cnt=TargetMarkManager.Instance.GetActiveMarkerCount();

				if(mark_cnt>0){
					is_check_start=true;
				}

				// Ends only after marks have existed and then all disappeared.
				if(	mark_cnt==0
					&& is_check_start){

					is_click=false;

					message_list.Clear();
					message_list.Add(QuestBattleStrings.tutorial_mes_01_03);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_04);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_05);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_06);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_07);
					OpenCaptionWindow(message_list);
					step=STEP.TUTORIAL_03;
				}

				break;

			case STEP.TUTORIAL_03:

				if(is_click){

					is_click=false;
					step=STEP.TUTORIAL_04;
				}

				break;

			case STEP.TUTORIAL_04:

				if(is_click){

					is_click=false;
					step=STEP.TUTORIAL_05;
				}

				break;

			case STEP.TUTORIAL_05:

				if(is_click){

					is_click=false;
					GameObject timer_gauge=HudManager.Instance.timer_gauge;
					finger_icon.SetActive(true);
					// Places the pointer 40 units below the timer gauge, built from the top anchor
					// offset plus the gauge offset.
					finger_icon.transform.localPosition=HudManager.Instance.anchor_top.transform.localPosition+timer_gauge.transform.localPosition+new Vector3(0,-40,0);
					step=STEP.TUTORIAL_06;
				}

				break;

			case STEP.TUTORIAL_06:

				if(is_click){

					is_click=false;
					step=STEP.TUTORIAL_07;
				}

				break;

			case STEP.TUTORIAL_07:

				if(is_click){

					is_click=false;
					// The last caption press hides the pointer and hands over to the attack round
					// that ends the scripted part.
					finger_icon.SetActive(false);
					step=STEP.PHASE_PLAYER_ATTACK_03;
				}

				break;



			case STEP.PHASE_PLAYER_ATTACK_03:
				UpdatePlayerAttackPhase(true);

				//時間を設定ファイルから読み込む
				MAX_PLAYER_ATTACK_TIME=DebugConfig.QuestBattleSetting.player_attack_time;
				INIT_PLAYER_ATTACK_TIME = MAX_PLAYER_ATTACK_TIME;

				// A move by the base phase into PHASE_ENEMY_ATTACK is redirected to the tutorial's
				// own copy, so its skill step can be intercepted.
				if(step==STEP.PHASE_ENEMY_ATTACK){
					step=STEP.PHASE_ENEMY_ATTACK_00;
				}
				break;

			case STEP.PHASE_ENEMY_ATTACK_00:
					
				UpdateEnemyAttackPhase();
					
					// When the base enemy phase moves to PHASE_SKILL_ENABLE, that step is replaced
					// by TUTORIAL_08. The pointer goes 160 right and 20 down from the HP gauge,
					// and a caption opens.
					if(step==STEP.PHASE_SKILL_ENABLE){

					GameObject top_left_anchor=HudManager.Instance.anchor_top_left;
					GameObject hp_gauge=HudManager.Instance.hp_gauge;
					finger_icon.SetActive(true);
					finger_icon.transform.localPosition=top_left_anchor.transform.localPosition+hp_gauge.transform.localPosition+new Vector3(160,-20,0);

					is_click=false;

					message_list.Clear();
					message_list.Add(QuestBattleStrings.tutorial_mes_01_08);
					OpenCaptionWindow(message_list);

					step=STEP.TUTORIAL_08;
				}
				break;
				
		case STEP.TUTORIAL_08:

				if(is_click){

					is_click=false;
					finger_icon.SetActive(false);

					// A press restarts the attack phase and hands off to the generic
					// PHASE_PLAYER_ATTACK.
					InitPlayerAttackPhase();
					step=STEP.PHASE_PLAYER_ATTACK;
				}

				break;


			//==================================================
			// メインリング
			//==================================================
			case STEP.ENEMY_COMMING_IN:

				BattlePhase battle_phase01=battle_phase[now_battle_phase];
				GenerateEnemyShips(battle_phase01);

				// Waits for the full wave. timer_reset_flag makes the attack reset and the HP bar
				// hiding run once per wave; it is cleared on either exit.
				if(enemy_list.Count==battle_phase01.enemy_ship_info.Length){


					if(!timer_reset_flag){
						InitPlayerAttackPhase();
						SwitchHpGaugeBarActivity(false);
						timer_reset_flag=true;
					}

					EnemyShip p_target=enemy_list[0];
					EnemyShipAiBase p_ai=p_target.ship.GetComponent<EnemyShipAiBase>();
					EnemyShipControl p_enemy=p_target.ship.GetComponent<EnemyShipControl>();

					if(p_enemy!=null && p_enemy.IsDead()){
						step=STEP.PHASE_PLAYER_ATTACK;
						timer_reset_flag=false;
					}

					// Once the first enemy's AI reports it is no longer coming in, the HP bars
					// reappear 0.5 seconds later and next_step takes over.
					if(p_ai!=null && !p_ai.IsComingInStage()){
						//遅延登録
						this.WaitThenCallbackRoutine(0.5f,()=>{
							SwitchHpGaugeBarActivity(true);
						});
						step=next_step;
						timer_reset_flag=false;
					}
				}
				break;

			case STEP.PHASE_PLAYER_ATTACK:

				UpdatePlayerAttackPhase(is_countdown_start);

				if(now_battle_phase<battle_phase.Length){
					BattlePhase battle_phase03=battle_phase[now_battle_phase];
					GenerateEnemyShips(battle_phase03);
				}
				// Ends after the last wave. For example, with 2 phases, now_battle_phase must
				// reach 2 and no enemies may remain.
				if(enemy_list.Count==0 && (now_battle_phase+1>battle_phase.Length)){

					is_click=false;

					message_list.Clear();
					message_list.Add(QuestBattleStrings.tutorial_mes_01_09);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_10);
					message_list.Add(QuestBattleStrings.tutorial_mes_01_11);
					OpenCaptionWindow(message_list);

					step=STEP.TUTORIAL_09;

				}
				break;

			case STEP.TUTORIAL_09:

				// After the final captions close, the step moves to PHASE_CHANGE with QUEST_END as
				// the next step.
				if(caption_window==null){
					is_click=false;
					next_step=STEP.QUEST_END;
					step=STEP.PHASE_CHANGE;
				}
				break;


			case STEP.PHASE_ENEMY_ATTACK:
				UpdateEnemyAttackPhase();
				break;
			case STEP.PHASE_SKILL_ENABLE:
				UpdateSkillEnablePhase();
				break;
			case STEP.PHASE_TAP_SCREEN:
				UpdateTapScreenPhase();
				break;

			//次のフェイズへの遷移演出
			case STEP.PHASE_CHANGE:
				UpdatePhaseChange();
				break;

			case STEP.BOSS_IN:

				// The integer Random.Range(0,2) returns 0 or 1, giving an even choice of side.
				if(Random.Range(0,2)==0){
					appear_direction=QuestCameraManager.DIRECTION.RIGHT;
				} else {
					appear_direction=QuestCameraManager.DIRECTION.LEFT;
				}

				BattlePhase battle_phase09=battle_phase[now_battle_phase];
				// The boss is built from the first ship entry of the current phase.
				EnemyShipInfo info=battle_phase09.enemy_ship_info[0];
				CreateBossShip(info.ship_index,info);

				InitPlayerAttackPhase();
				step=STEP.PHASE_PLAYER_ATTACK;

				break;

			case STEP.BOSS_LOOP:
				//====================================================
				//ボスを倒す演出
				//====================================================
				if(enemy_list.Count>0){
					EnemyShip p_target=enemy_list[0];
					EnemyShipAi p_ai=p_target.ship.GetComponent<EnemyShipAi>();
					EnemyShipControl p_enemy=p_target.ship.GetComponent<EnemyShipControl>();

					if(p_enemy.IsDead()){
						//爆発のエフェクトを発動
						ExplosiveBoss(p_enemy);
						p_ai.StopAnim();

						// Detaching the dead boss and giving it the stage velocity lets it drift
						// independently while BOSS_OUT plays.
						p_target.ship.transform.parent=null;

						Rigidbody p_body=p_target.ship.GetComponent<Rigidbody>();
						p_body.velocity=QuestBattleManager.Instance.stage_velocity;

						turn=0;
						create_timer=100f;
						step=STEP.BOSS_OUT;
						boss_out_timer=0f;

						//プレイヤーシップ表示
						p_player=QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();
						p_player.SetAlpha(1f,1f);
					}
				}
				break;

			case STEP.BOSS_OUT:
				UpdateBossOut();
				break;

			case STEP.PLAYER_DEAD:

				//演出終了
				if(ceb.IsFinish()){
					// The continue window is created only after the death cinematic in ceb
					// finishes.
					continue_window=ContinueWindow.CreateWindow(gameObject);
					step=STEP.WAIT_CONTINUE;
				}
				break;

			//コンティニューの結果を待つ
			case STEP.WAIT_CONTINUE:
				if(continue_window==null){
					// When the continue window closes, HP is refilled and the ship is reloaded at
					// height 0. It is made kinematic without gravity, given a new ShipControl, and
					// battle resumes at the enemy phase.
					p_player.NowHP=p_player.MaxHP;

					//プレイヤーシップ表示
					BattleShipInfo battle_ship_info=p_player.battle_ship_info;
					battle_ship_info.ReloadPrefab(27,true);
					QuestBattleManager.Instance.player_ship=battle_ship_info.obj_ship;
					//初期位置
					Vector3 pos=battle_ship_info.obj_ship.transform.position;
					pos.y=0;
					battle_ship_info.obj_ship.transform.position=pos;
					//重力オフ
					Rigidbody p_body=battle_ship_info.obj_ship.GetComponent<Rigidbody>();
					p_body.useGravity=false;
					p_body.isKinematic=true;

					//Shipcontrol
					p_player=battle_ship_info.obj_ship.AddComponent<ShipControl>();
					p_player.Init(0,battle_ship_info);

					//透過無し
					battle_ship_info.SetAlpha(0);

					GameObject.Destroy(ceb);
					ceb=null;

					step=STEP.PHASE_ENEMY_ATTACK;
				}
				break;

			//最後にスコア集計したりがはいる
			case STEP.QUEST_END:
				// Stays here until UpdateQuestEnd reports done.
				if(UpdateQuestEnd()){
					step=STEP.END;
				}
				break;

			case STEP.END:
				break;
		}
		//==================================================


		if(!is_boss){
			//エネミー管理
			UpdateEnemyShipList();	//必須原則
		}
	}


	/// <summary>
	/// Second tutorial. It follows the same frame order as UpdateTutorial01 but also locks touch
	/// while a caption is open. Its path is INIT, APPEAR_PLAYER_SHIP, TUTORIAL_00, TUTORIAL_19,
	/// TUTORIAL_01, PHASE_TAP_SCREEN_00, TUTORIAL_02 to TUTORIAL_04, PHASE_PLAYER_ATTACK_00,
	/// TUTORIAL_05, TUTORIAL_06, PHASE_PLAYER_ATTACK_01, TUTORIAL_07, and then PHASE_CHANGE into
	/// QUEST_END.
	/// </summary>
	void UpdateTutorial02(){
		ShipControl p_player=QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();

		//生成用タイマー更新
		create_timer+=Time.deltaTime;

		//カメラ方向補正
		if(    step!=STEP.SCENE_03
			&& step!=STEP.BOSS_OUT
			&& step!=STEP.APPEAR_PLAYER_SHIP
			&& step!=STEP.PHASE_CHANGE
			&& step!=STEP.PLAYER_DEAD
			&& step!=STEP.WAIT_CONTINUE
			&& step!=STEP.QUEST_END
			&& !QuestCameraManager.Instance.is_shake
		){

				QuestCameraManager.Instance.SetLookAt(appear_direction,Vector3.zero);
		}

		//キャプション表示中はタップ無効
		if(caption_window!=null){
			TouchManager.Instance.IsTouchEnable=false;
		} else {
			TouchManager.Instance.IsTouchEnable=true;
		}

		//==================================================
		// イベントシーン
		//==================================================
		switch(step){
		case STEP.INIT:
			// This tutorial uses a 5 second limit in place of the 1 second set in Awake.
			INIT_PLAYER_ATTACK_TIME=5;
			MAX_PLAYER_ATTACK_TIME=INIT_PLAYER_ATTACK_TIME;
			turn=0;
			create_timer=100f;
			is_boss=false;
			ceb=gameObject.AddComponent<CameraAppearPlayer>();
			step=STEP.APPEAR_PLAYER_SHIP;

			HudManager.Instance.AddSkillPoint(0,100);

			break;

		case STEP.APPEAR_PLAYER_SHIP:

			//終了
			if(ceb.IsFinish()){
				Destroy(ceb);
				ceb=null;
				create_timer=0f;
				now_ship_num=0;
				InitPlayerAttackPhase();

				is_click=false;
				message_list.Clear();
				message_list.Add(QuestBattleStrings.tutorial_mes_02_00);
				message_list.Add(QuestBattleStrings.tutorial_mes_02_01);
				OpenCaptionWindow(message_list);
				// The caption's next button stays disabled until the enemies have settled in
				// TUTORIAL_00.
				caption_window.SetEnableButton(false);
				step=STEP.TUTORIAL_00;
			}
			break;



		//==================================================
		case STEP.TUTORIAL_00:
			UpdatePlayerAttackPhase(false);

			BattlePhase battle_phase0=battle_phase[now_battle_phase];
			GenerateEnemyShips(battle_phase0);

			//移動中の物があるかどうか
			bool is_moving=false;
			// Every enemy must carry EnemyShipAiTutorial. The scan stops at the first ship still
			// moving.
			foreach(EnemyShip p_target in enemy_list){
				EnemyShipAiTutorial p_ai=p_target.ship.GetComponent<EnemyShipAiTutorial>();
				if(p_ai.IsMoving()){
					is_moving=true;
					break;
				}
			}

			// Needs at least 3 enemies with none moving before the button is enabled.
			if(	!is_moving
				&& enemy_list.Count>=3){
				is_click=false;
				caption_window.SetEnableButton(true);
				SwitchHpGaugeBarActivity(true);
				step=STEP.TUTORIAL_19;
			}
			break;

		case STEP.TUTORIAL_19:
			UpdatePlayerAttackPhase(false);

			if(	is_click
				&& enemy_list.Count>=3){

				is_click=false;
				step=STEP.TUTORIAL_01;
			}

			break;
	 	case STEP.TUTORIAL_01:
			if(is_click){

				is_click=false;
				finger_icon.SetActive(true);
				// The pointer sits at the bottom-left anchor offset by 76 and 77, and the tap
				// screen phase starts.
				finger_icon.transform.localPosition=HudManager.Instance.anchor_bottom_left.transform.localPosition+new Vector3(76,77,0);
				InitTapScreenPhase();
				HudManager.Instance.SetTapStartEnable(false);
				step=STEP.PHASE_TAP_SCREEN_00;
			}
			break;
		case STEP.PHASE_TAP_SCREEN_00:
			UpdateTapScreenPhase();

			//強制的にスキル終了予約を入れる
			if(QuestBattleManager.Instance.quest_skill_base!=null){
				QuestBattleManager.Instance.quest_skill_base.SetIgnoreFinishSkill();
				finger_icon.SetActive(false);
			}

			// Continues once enemies drop to 2 or fewer, then hides the skill board and opens the
			// next captions.
			if(enemy_list.Count<=2){
				HudManager.Instance.SetTapStartEnable(false);
				HudManager.Instance.DispSkillBoad(false);

				is_click=false;

				message_list.Clear();
				message_list.Add(QuestBattleStrings.tutorial_mes_02_02);
				message_list.Add(QuestBattleStrings.tutorial_mes_02_03);
				message_list.Add(QuestBattleStrings.tutorial_mes_02_04);
				OpenCaptionWindow(message_list);
				step=STEP.TUTORIAL_02;
			}
			break;
		case STEP.TUTORIAL_02:
			if(is_click){

				is_click=false;
				// Adds 90 fever points and points 195 right and 100 down from the top-left anchor.
				FeverGauge.Instance.AddFeverPoint(90);
				finger_icon.SetActive(true);
				finger_icon.transform.localPosition=HudManager.Instance.anchor_top_left.transform.localPosition+new Vector3(195,-100,0);
				step=STEP.TUTORIAL_03;
			}
			break;
		case STEP.TUTORIAL_03:
			if(is_click){

				is_click=false;
				step=STEP.TUTORIAL_04;
			}
			break;
		case STEP.TUTORIAL_04:
			if(is_click){
				finger_icon.SetActive(false);
				is_click=false;
				// The lowest damage link is 2 until fever starts, then it goes back to 0.
				TouchManager.Instance.SetLowestDamageLinkNum(2);
				step=STEP.PHASE_PLAYER_ATTACK_00;
			}
			break;

		case STEP.PHASE_PLAYER_ATTACK_00:
			UpdatePlayerAttackPhase(false);

			if(FeverGauge.Instance.IsFever()){
				TouchManager.Instance.SetLowestDamageLinkNum(0);
				is_click=false;

				message_list.Clear();
				message_list.Add(QuestBattleStrings.tutorial_mes_02_05);
				message_list.Add(QuestBattleStrings.tutorial_mes_02_06);
				OpenCaptionWindow(message_list);
				step=STEP.TUTORIAL_05;
			}

			break;

		case STEP.TUTORIAL_05:
			if(is_click){

				is_click=false;
				step=STEP.TUTORIAL_06;
			}
			break;
		case STEP.TUTORIAL_06:
			// Waits for the caption to close rather than for a press.
			if(caption_window==null){
				is_click=false;
				step=STEP.PHASE_PLAYER_ATTACK_01;
			}
			break;
		case STEP.PHASE_PLAYER_ATTACK_01:
			UpdatePlayerAttackPhase(false);
			// Continues once every enemy is gone.
			if(enemy_list.Count==0){
				is_click=false;

				message_list.Clear();
				message_list.Add(QuestBattleStrings.tutorial_mes_02_07);
				OpenCaptionWindow(message_list);
				step=STEP.TUTORIAL_07;
			}
			break;
		case STEP.TUTORIAL_07:
			if(caption_window==null){
				is_click=false;
				next_step=STEP.QUEST_END;
				step=STEP.PHASE_CHANGE;
			}
			break;
		// Only runs the attack phase and has no exit of its own.
		case STEP.PHASE_PLAYER_ATTACK_02:
			UpdatePlayerAttackPhase(false);
			break;

		case STEP.PHASE_PLAYER_ATTACK_03:
			UpdatePlayerAttackPhase(true);

			//時間を設定ファイルから読み込む
			INIT_PLAYER_ATTACK_TIME=DebugConfig.QuestBattleSetting.player_attack_time;
			MAX_PLAYER_ATTACK_TIME=INIT_PLAYER_ATTACK_TIME;

			if(step==STEP.PHASE_ENEMY_ATTACK){
				step=STEP.PHASE_ENEMY_ATTACK_00;
			}
			break;
		case STEP.PHASE_ENEMY_ATTACK_00:
			
			UpdateEnemyAttackPhase();
			
			// Same intercept as tutorial 1, without opening a caption.
			if(step==STEP.PHASE_SKILL_ENABLE){
				
				GameObject top_left_anchor=HudManager.Instance.anchor_top_left;
				GameObject hp_gauge=HudManager.Instance.hp_gauge;
				finger_icon.SetActive(true);
				finger_icon.transform.localPosition=top_left_anchor.transform.localPosition+hp_gauge.transform.localPosition+new Vector3(160,-20,0);
				
				is_click=false;
				step=STEP.TUTORIAL_08;
			}
			break;
			
		case STEP.TUTORIAL_08:
			
			if(is_click){
				
				is_click=false;
				finger_icon.SetActive(false);
				
				InitPlayerAttackPhase();

				step=STEP.PHASE_PLAYER_ATTACK;
			}
			
			break;

		case STEP.PHASE_PLAYER_ATTACK:
			
			// Unlike tutorial 1, this step spawns no waves and has no end check.
			UpdatePlayerAttackPhase(is_countdown_start);
			break;
			
		case STEP.PHASE_ENEMY_ATTACK:
			UpdateEnemyAttackPhase();
			break;
		case STEP.PHASE_SKILL_ENABLE:
			UpdateSkillEnablePhase();
			break;
		case STEP.PHASE_TAP_SCREEN:
			UpdateTapScreenPhase();
			break;
			
			//次のフェイズへの遷移演出
		case STEP.PHASE_CHANGE:
			UpdatePhaseChange();
			break;
			
		case STEP.BOSS_IN:
			
			if(Random.Range(0,2)==0){
				appear_direction=QuestCameraManager.DIRECTION.RIGHT;
			} else {
				appear_direction=QuestCameraManager.DIRECTION.LEFT;
			}
			
			BattlePhase battle_phase09=battle_phase[now_battle_phase];
			EnemyShipInfo info=battle_phase09.enemy_ship_info[0];
			CreateBossShip(info.ship_index,info);
			
			InitPlayerAttackPhase();
			step=STEP.PHASE_PLAYER_ATTACK;
			
			break;
			
		case STEP.BOSS_LOOP:
			//====================================================
			//ボスを倒す演出
			//====================================================
			if(enemy_list.Count>0){
				EnemyShip p_target=enemy_list[0];
				EnemyShipAi p_ai=p_target.ship.GetComponent<EnemyShipAi>();
				EnemyShipControl p_enemy=p_target.ship.GetComponent<EnemyShipControl>();
				
				if(p_enemy.IsDead()){
					//爆発のエフェクトを発動
					ExplosiveBoss(p_enemy);
					p_ai.StopAnim();
					
					p_target.ship.transform.parent=null;
					
					Rigidbody p_body=p_target.ship.GetComponent<Rigidbody>();
					p_body.velocity=QuestBattleManager.Instance.stage_velocity;
					
					turn=0;
					create_timer=100f;
					step=STEP.BOSS_OUT;
					boss_out_timer=0f;
					
					//プレイヤーシップ表示
					p_player=QuestBattleManager.Instance.player_ship.GetComponent<ShipControl>();
					p_player.SetAlpha(1f,1f);
				}
			}
			break;
			
		case STEP.BOSS_OUT:
			UpdateBossOut();
			break;
			
		case STEP.PLAYER_DEAD:
			
			//演出終了
			if(ceb.IsFinish()){
				continue_window=ContinueWindow.CreateWindow(gameObject);
				step=STEP.WAIT_CONTINUE;
			}
			break;
			
			//コンティニューの結果を待つ
		case STEP.WAIT_CONTINUE:
			if(continue_window==null){
				p_player.NowHP=p_player.MaxHP;
				
				//プレイヤーシップ表示
				BattleShipInfo battle_ship_info=p_player.battle_ship_info;
				battle_ship_info.ReloadPrefab(27,true);
				QuestBattleManager.Instance.player_ship=battle_ship_info.obj_ship;
				//初期位置
				Vector3 pos=battle_ship_info.obj_ship.transform.position;
				pos.y=0;
				battle_ship_info.obj_ship.transform.position=pos;
				//重力オフ
				Rigidbody p_body=battle_ship_info.obj_ship.GetComponent<Rigidbody>();
				p_body.useGravity=false;
				p_body.isKinematic=true;
				
				//Shipcontrol
				p_player=battle_ship_info.obj_ship.AddComponent<ShipControl>();
				p_player.Init(0,battle_ship_info);
				
				//透過無し
				battle_ship_info.SetAlpha(0);
				
				GameObject.Destroy(ceb);
				ceb=null;
				
				step=STEP.PHASE_ENEMY_ATTACK;
			}
			break;
			
			//最後にスコア集計したりがはいる
		case STEP.QUEST_END:
			if(UpdateQuestEnd()){
				//タップ有効化
				TouchManager.Instance.IsTouchEnable=true;
				step=STEP.END;
			}
			break;
			
		case STEP.END:
			break;
		}
		//==================================================
		
		
		if(!is_boss){
			//エネミー管理
			UpdateEnemyShipList();	//必須原則
		}
	}

	//X座標でソートするための比較関数
	static public int CompareX (GameObject a, GameObject b) {
		// Comparison for List.Sort that orders by local x, ascending. For example, x values -50
		// and 20 give -1; equal values give 0.
		Vector3 vec_a=a.transform.localPosition;
		Vector3 vec_b=b.transform.localPosition;

		if(vec_a.x<vec_b.x)
			return -1 ;
		if(vec_a.x>vec_b.x)
			return 1 ;
		else
			return 0 ;
	}

	/// <summary>
	/// Sweeps the pointer across the three leftmost active marks and returns true, or returns false
	/// without moving it when fewer than 3 marks are active or any is null. One sweep takes 1
	/// second: the first half goes from mark 0 to mark 1, and the second half from mark 1 to mark
	/// 2.
	/// </summary>
	private bool MoveFingerIcon(){
		List<GameObject> target_mark_list=TargetMarkManager.Instance.GetTargetMarkerList();
		int target_mark_cnt=TargetMarkManager.Instance.GetActiveMarkerCount();

		if(target_mark_cnt<3){
			return false;
		}

		// GameObjectがひとつでも生成されていないものがあれば何もしない
		foreach(GameObject t in target_mark_list){
			if(t==null) {return false;}
		}

		finger_icon.transform.localPosition=Vector3.zero;


		target_mark_list.Sort(CompareX);

		// Wraps only above 1. For example, 1.2 becomes 0.2, while exactly 1.0 gives t2 of 1, which
		// is on the third mark.
		finger_move_ratio+=Time.deltaTime*1f;
		if(finger_move_ratio>1f){
			finger_move_ratio=finger_move_ratio%1f;
		}

		Vector3 pos_from;
		Vector3 pos_to;
		float t2=0f;

		// For example, a ratio of 0.3 gives t2 of 0.6, which is 60% of the way from mark 0 to mark
		// 1. A ratio of 0.75 gives t2 of 0.5, halfway from mark 1 to mark 2.
		if(finger_move_ratio<0.5f){
			t2=finger_move_ratio*2;
			pos_from=target_mark_list[0].transform.localPosition;
			pos_to=target_mark_list[1].transform.localPosition;
		} else {
			t2=(finger_move_ratio-0.5f)*2;
			pos_from=target_mark_list[1].transform.localPosition;
			pos_to=target_mark_list[2].transform.localPosition;
		}

		Vector3 result=pos_from*(1f-t2)+pos_to*t2;
		finger_icon.transform.localPosition=result;

		return true;

	}

	//プレイヤー攻撃フェイズ
	public override bool IsPlayerAttackPhase(){
		// Counts every player attack variant, _00 to _05, as the player attack phase alongside
		// PHASE_PLAYER_ATTACK.
		bool result = step==STEP.PHASE_PLAYER_ATTACK || step==STEP.PHASE_PLAYER_ATTACK_00
			|| step==STEP.PHASE_PLAYER_ATTACK_01 || step==STEP.PHASE_PLAYER_ATTACK_02
				|| step==STEP.PHASE_PLAYER_ATTACK_03 || step==STEP.PHASE_PLAYER_ATTACK_04
				|| step==STEP.PHASE_PLAYER_ATTACK_05 ;
		return result;
	}
	
	//エネミー攻撃フェイズ
	public override bool IsEnemyAttackPhase(){
		// Counts every enemy attack variant, _00 to _05, as the enemy attack phase alongside
		// PHASE_ENEMY_ATTACK.
		bool result = step==STEP.PHASE_ENEMY_ATTACK || step==STEP.PHASE_ENEMY_ATTACK_00
			|| step==STEP.PHASE_ENEMY_ATTACK_01 || step==STEP.PHASE_ENEMY_ATTACK_02
				|| step==STEP.PHASE_ENEMY_ATTACK_03 || step==STEP.PHASE_ENEMY_ATTACK_04
				||step==STEP.PHASE_ENEMY_ATTACK_05 ;
		return result;
	}


	private void OpenCaptionWindow(List<string> mes_list){
		// Each call attaches a new CaptionWindow and stores it, wiring the next press to
		// CallbackNext and closing to CallbackClose.
		CaptionWindow ret=gameObject.AddComponent<CaptionWindow>();
		caption_window=ret;
		ret.Open(mes_list.ToArray(),CallbackNext,CallbackClose,850,200);
	}
	
	private void CallbackNext(){
		DebugUtils.Log("next");
		// Steps consume this flag and reset it.
		is_click=true;
	}
	private void CallbackClose(){
		DebugUtils.Log("close");
		// Removing the component and nulling the field is what the steps that wait for a closed
		// caption poll.
		Destroy(caption_window);
		caption_window=null;
	}

}

/*
 * Tutorial boss AI that runs as a per-frame state machine. It flies the boss to a fixed screen
 * position. Then, while the battle is in the player's attack phase, it shows target markers on a
 * timer and fires shots when the attack timer runs out. Update first applies any escape movement,
 * then waits for the ship manager's permission, and moves to END once the ship is dead. The
 * tutorial type decides when the first markers appear. Escape sets a direction that OnEscape
 * applies every frame, and schedules the ship's parent to be destroyed after 8 seconds.
 */
namespace BossPart
{
	using UnityEngine;
	using System.Collections.Generic;

	public class BossEnemyShipAiTutorial : BossEnemyShipAiBase
	{
		enum STEP {
			INIT,
			MOVE_PHASE,
			MOVEING_PHASE,
			DEFENSE_PHASE,
			ATTACK_PHASE,
			WAIT_CHANGE_PHASE,
			END,
		}
		private STEP step;

		private int shot_cnt;
		private float wait_appear;
		private Vector3 ap = Vector3.zero;
		private BossShotTargetBullet shot_target_bullet;
		private BossShotTargetNormalMissile shot_target_missile;

		private Vector3 arrival_screen_pos;

		private int[][] target_pattern;
		private float target_appear_time;
		private float startTime;

		/// <summary>
		/// is_coming_in stays true until the boss first gets within GAUGE_ENABLE_MAG of its arrival
		/// point.
		/// </summary>
		public override void Awake()
		{
			base.Awake();

			is_coming_in = true;
			shot_cnt = 0;
			step = STEP.INIT;
			target_appear_time = TARGET_APPEAR_NORMAL_TIME;
		}

		/// <summary>
		/// arrival_screen_pos is a screen position. Update turns it into a world point every frame,
		/// so the boss follows camera changes.
		/// </summary>
		public void Init(Vector3 arrival_screen_pos, AttackTurnInfo attack_turn_info, int swipe_count, List<BossAlertInfo> alertInfo)
		{
			base.Init(attack_turn_info, swipe_count, alertInfo);

			this.arrival_screen_pos = arrival_screen_pos;
		}

		private void Update()
		{
			// Escape movement runs before the permission check, so an escaping boss keeps moving
			// even when updates are not permitted.
			OnEscape();

			if (!BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit) {
				return;
			}

			if (m_pEnemyShipCtrl.IsDead()) {
				step = STEP.END;
			}

			switch (step) {
			case STEP.INIT:
				step = STEP.MOVE_PHASE;
				break;
			case STEP.MOVE_PHASE:
				step = STEP.MOVEING_PHASE;
				break;
			case STEP.MOVEING_PHASE:
				// 移動
				ap = CalcMoveTargetPosition(move_target);
				ap = BossQuestCameraManager.Instance.ScreenToWorldPoint(arrival_screen_pos);
				ap.y += MoveUpDownOffsetY();
				Move(ap);

				// Runs once, on the first approach. In the SCENE_1 tutorial the first markers
				// appear here, before the boss has stopped.
				if (is_coming_in) {
					if ((ap - m_pEnemyShipCtrl.GetCollisionCenter()).magnitude < GAUGE_ENABLE_MAG) {
						is_coming_in = false;
						if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1) {
							AppearTarget();
						}
						m_pEnemyShipCtrl.SetBossCommingIn();
					}
				}

				// Arrival within 0.1 units ends the move. SCENE_1 goes straight to DEFENSE_PHASE.
				// Other tutorials stay here until the tutorial manager stops holding the enemy,
				// then show markers and switch.
				if ((ap - m_pEnemyShipCtrl.GetCollisionCenter()).magnitude < 0.1f) {
					shot_cnt = 0;
					// Starting the counter at 10 seconds rather than 0 shortens the first marker
					// wait in DEFENSE_PHASE by that much.
					wait_appear = 10f;
					target_appear_time = TARGET_APPEAR_NORMAL_TIME;
					if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1) {
						step = STEP.DEFENSE_PHASE;
					}
					else if (!BaseSingleton<TutorialManager>.Instance.isEnemyMoveWait) {
						AppearTarget();
						step = STEP.DEFENSE_PHASE;
					}
				}
				break;
			case STEP.DEFENSE_PHASE:
				// プレイヤーが死んでいたら何もしない
				BossShipControl bpc = BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>();
				if (bpc.IsDead()) {
					break;
				}

				// 移動
				ap = CalcMoveTargetPosition(move_target);
				ap = BossQuestCameraManager.Instance.ScreenToWorldPoint(arrival_screen_pos);
				ap.y += MoveUpDownOffsetY();
				Move(ap);

				if (BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase()) {
					BaseSingleton<BossPlayerAttackStepManager>.Instance.StartCountDown();

					// The wait only counts up while ship_marker is null. After markers appear, the
					// next wait becomes the rush time during fever or burst, and the normal time
					// otherwise.
					if (ship_marker == null) {
						wait_appear += Time.deltaTime;
						if (wait_appear > target_appear_time) {
							if (target_pattern == null) {
								AppearTarget();
							}
							else {
								AppearTarget(target_pattern);
							}
							shot_cnt = 0;
							wait_appear = 0.0f;

							// フィーバー or バースト中なら目標をはやく出す.
							if (BossFeverGauge.Instance.IsFever() || BossFeverGauge.Instance.IsBurst()) {
								target_appear_time = TARGET_APPEAR_RUSH_TIME;
							}
							else {
								target_appear_time = TARGET_APPEAR_NORMAL_TIME;
							}
						}
					}

					// 攻撃側が消費時間
					if (!BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop) {
						// The tutorial manager can freeze the attack timer, so no timed shot comes
						// while it is stopped.
						attack_turn_info.Now_attack_time -= Time.deltaTime;
					}

					// 攻撃時間が経ったらロックオン弾を放つ
					if (0f >= attack_turn_info.Now_attack_time) {
							// When the timer runs out, the boss fires, counts the shot and
							// restarts the timer from Def_attack_time.
							ShotRifleBullet();
							shot_cnt++;
						attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
					}
					// 時間になったら今はオブジェクト弾を放つ
					else if( shot_obst_timer <= shot_obst_time && shot_obst_time < shot_obst_timer+Time.deltaTime ) {
							// Fires in the one frame where the timer crosses shot_obst_time. With
							// shot_obst_time 3.0, a timer of 2.98 and a 0.033 second frame, 2.98
							// <= 3.0 < 3.013 holds; the next frame starts at 3.013 and fails. This
							// check is skipped on a frame that fires the rifle shot.
							ShotObstacleBullet();
						ResetShotObstTime();
					}
					shot_obst_timer += Time.deltaTime;
				}

				// 攻撃を行ったら状態を変える
				if (0f >= attack_turn_info.Now_attack_time) {
					attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
					step = STEP.WAIT_CHANGE_PHASE;
				}
				break;
			case STEP.WAIT_CHANGE_PHASE:
				if (BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase()) {
					shot_cnt = 0;
					step = STEP.DEFENSE_PHASE;
				}
				break;
			case STEP.END:
				break;
			}
		}

		/// <summary>
		/// The damage is the enemy's attack times a fixed power of 1.0. It is registered with
		/// AttackDamageManager so the shot can be tied to it by ado_id. The camera's appear
		/// direction picks the shot: vertical entries fire a missile with a fixed flag, diagonal
		/// entries a missile with a random flag, and side entries a black bullet.
		/// </summary>
		private void ShotBullet()
		{
			if (m_pEnemyShipCtrl.IsDead()) {
				return;
			}

			//攻撃力は本来は敵キャラ攻撃力	* ローテ攻撃力
			//シーケンスはNVDBに保存されていないのでこの段階で算出
			float power = 1.0f;
			long attack_damage = (long)(m_pEnemyShipCtrl.enemy_ship_info.attack * power);
			//ダメージ管理オブジェクトを作成
			AttackDamageObject ado = new AttackDamageObject(attack_damage, this.gameObject, BossQuestBattleManager.Instance.player_ship);
			int ado_id = AttackDamageManager.Instance.AddAttackDamageObject(ado);

			switch(BaseSingleton<BossCameraWorkManager>.Instance.AppearDirection) {
			case BossQuestCameraManager.DIRECTION.FRONT_DOWN:		// 上から下
			case BossQuestCameraManager.DIRECTION.BACK_DOWN:		// 築城師：下から上から下
				shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, BossTargetBulletBase.GetRandomColor(), true , ado_id);
				break;

			case BossQuestCameraManager.DIRECTION.FRONT_UP:			// 下から上
			case BossQuestCameraManager.DIRECTION.BACK_UP:			// 築城師：上から下から上
				shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, BossTargetBulletBase.GetRandomColor(), false, ado_id);
				break;

			case BossQuestCameraManager.DIRECTION.FRONT:		// 斜め
			case BossQuestCameraManager.DIRECTION.BACK:		// 斜め
				bool invert_rot = false;
				if(UnityEngine.Random.Range(0, 2) == 0) {
					invert_rot = true;
				}
				shot_target_missile = m_pEnemyShipCtrl.ShotTargetMissile(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.MISSILE_NORMAL, BossTargetBulletBase.GetRandomColor(), invert_rot , ado_id);
				break;

			case BossQuestCameraManager.DIRECTION.RIGHT:		// 横から
			case BossQuestCameraManager.DIRECTION.LEFT:			// 横から
				shot_target_bullet = m_pEnemyShipCtrl.ShotTargetBullet(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, Element.ELEMENT.BLACK, 3, ado_id);
				break;
			default:
				DebugUtils.Assert( false, "" );
				break;
			}
		}

		public override bool IsFinish()
		{
			return step == STEP.END;
		}
		/// <summary>
		/// True only after at least one shot, once both tracked shots are null and the AI is
		/// waiting to change phase.
		/// </summary>
		public override bool IsFinishShot()
		{
			if( shot_cnt > 0 &&
				shot_target_bullet == null &&
				shot_target_missile == null &&
				step == STEP.WAIT_CHANGE_PHASE ) {
				return true;
			}
			return false;
		}

		public void SetTargetPattern(int[][] target_pattern)
		{
			 this.target_pattern = target_pattern;
		}

		public bool IsMoving( )
		{
			switch( step ) {
			case STEP.INIT:
			case STEP.MOVE_PHASE:
			case STEP.MOVEING_PHASE:
				return true;
			}
			return false;
		}

		private enum EscapeDirecion : int {
			NONE = 0,
			LEFT,
			RIGHT,
			UP,
		}
		private EscapeDirecion direction;

		/// <summary>
		/// With a single arrival position the boss leaves upward, or sideways away from a side
		/// entry: a boss entering from the right leaves to the left. With several positions, the
		/// index matching the ship's arrival point picks left, right or up for 0, 1 and 2.
		/// </summary>
		public override void Escape( Vector3[] arrivalScreenPos ) {
			startTime = Time.realtimeSinceStartup;
			float time = 8.0f;
			CoroutineExtensions.WaitThenCallbackRoutine( this, time, ( ) => {
				GameObject.Destroy( gameObject.transform.parent.gameObject );
			} );

			if( arrivalScreenPos.Length == 1 ) { // ボスの場合は一つ
				direction = EscapeDirecion.UP;
				if( m_pCameraWorkMng.AppearDirection == BossQuestCameraManager.DIRECTION.RIGHT ) {
					direction = EscapeDirecion.LEFT;
				}
				else if( m_pCameraWorkMng.AppearDirection == BossQuestCameraManager.DIRECTION.LEFT ) {
					direction = EscapeDirecion.RIGHT;
				}
			}
			else {
				for( int i = 0; i < arrivalScreenPos.Length; i++ ) {
					if( m_pEnemyShipCtrl.Arrival_point == arrivalScreenPos[ i ] ) {
						switch( i ) {
						case 0:
							direction = EscapeDirecion.LEFT;
							break;
						case 1:
							direction = EscapeDirecion.RIGHT;
							break;
						case 2:
							direction = EscapeDirecion.UP;
							break;
						}
					}
				}
			}
		}

		void OnEscape( )
		{
			if( direction == EscapeDirecion.NONE ) { return; }

				Vector3 pos = m_pEnemyShipCtrl.Arrival_point;
				// Each frame, the screen arrival point moves by the cube of the seconds since
				// Escape, and the moved point is stored back, so the shifts add up. At 2 seconds,
				// a single frame moves it 8 units.
				float distance = Time.realtimeSinceStartup - startTime;
				switch( direction ) {
				case EscapeDirecion.LEFT:
					pos.x -= distance * distance * distance;
					break;
				case EscapeDirecion.RIGHT:
					pos.x += distance * distance * distance;
					break;
				case EscapeDirecion.UP:
					pos.y += distance * distance * distance;
					break;
				}
				m_pEnemyShipCtrl.Arrival_point = pos;
				ap = CalcMoveTargetPosition( move_target );
				ap = m_pQuestCameraMng.ScreenToWorldPoint( m_pEnemyShipCtrl.Arrival_point );
				Move( ap );
		}
	}
}

/*
 * Runs a scripted boss-battle tutorial as a fixed chain of events. Start stops skill points being
 * added and holds the player's attack countdown. It then starts a coroutine that waits for a
 * tutorial message and an enemy ship, gives the first ship a tutorial target pattern and keeps it
 * from being destroyed. After that, each method registers one talk or battle-step event, and that
 * event's final action registers the next method. The order is: a three-marker simultaneous tap, a
 * red link, a blue link, tapping all markers, the obstacle bullet, then handing control back to
 * the player's attack phase. The inherited flags isClick, isEnemyMoveWait and fingerMoveRatio are
 * reset between steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BossPart
{
    public class BossTutorialScene01 : TutorialManager
    {
        /// <summary>
        /// Player ship HP captured in AfterObstructAttackEvent. TargetAllTapEvent waits until the
        /// current HP differs from this value.
        /// </summary>
        private long oldHp;

        protected override void Start()
        {
            base.Start();

            BossHudManager.Instance.IsAddSkillPoint = false;

            // スキル保留
            StartCoroutine(StartEvent());

            // Holds the player's attack countdown. AfterObstructAttackEvent clears it again, and
            // so does the final action in TargetAllTapEvent.
            BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = true;
            // Keeps the first talk event waiting. StartTalkEvent's condition only passes after
            // StartEvent clears this flag.
            isEnemyMoveWait = true;

        }

        private IEnumerator StartEvent()
		{
			// Polls once per frame until the base class has a tutorial message. It then polls
			// until the enemy list exists and has at least one ship.
			while (string.IsNullOrEmpty(tutorialMessage)) {
				yield return null;
			}
            while (BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList == null ||
                BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count <= 0 ) {
				yield return null;
			}

            BossEnemyShipAiBase esat = null;
            // Only the first ship in the enemy list is driven by the tutorial.
            esat = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
            if (esat != null) {
                esat.SetTargetPattern(TargetPattern.pattern_tutorial_3011);
            }
            BossEnemyShipControl ctl = esat.GetComponent<BossEnemyShipControl>();
            // Keeps the tutorial enemy alive through every exercise. TargetAllTapEvent sets this
            // back to false at the end.
            ctl.isNotDestroy = true;

            // Touch stays off until the first talk event's action turns it back on.
            BossTouchManager.Instance.IsTouchEnable = false;
            isEnemyMoveWait = false;

            //障害弾を当てるために敵の攻撃時間を短くする
            while (BaseSingleton<BossBattlePhaseManager>.Instance.step != BossBattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN || esat.ship_marker == null) {
                yield return null;
            }
            // Runs only after the loop above sees WAIT_FIRST_ENEMY_COMMING_IN and a ship marker.
            // The current attack time becomes 2.0, and SetAttackTime receives 1.0 for both
            // arguments.
            ctl.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Now_attack_time = 2.0f;
            ctl.SetAttackTime(1.0f, 1.0f);
            StartTalkEvent();
        }

        /// <summary>
        /// チュートリアルの会話開始
        /// </summary>
        private void StartTalkEvent()
        {
            // The condition passes once isEnemyMoveWait is false. The action resets the battle
            // step to INIT and sets the lowest link number to 3. It then registers the
            // simultaneous-tap check and re-enables touch. The four strings are message keys
            // mes_01_13 to mes_01_16.
            SetTalkEvent(
                ()=>{
                    return !isEnemyMoveWait;
                },
                () => {
                        // ゲージをリセット
                BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.INIT;
                        isClick = false;
                        BossTouchManager.Instance.SetLowestLinkNum(3);
                        FingerGestureEvent();
                    BossTouchManager.Instance.IsTouchEnable = true;
                },
                "mes_01_13",
                "mes_01_14",
                "mes_01_15",
                "mes_01_16"
                );
        }

        /// <summary>
        /// 同時タップ実行確認
        /// </summary>
        private void FingerGestureEvent()
        {
            // 同時タップが実行された
            BaseSingleton<BossBattleStepManager>.Instance.SetEvent(
                ()=>
                {
                    // Fires only in the player attack phase with exactly three markers active.
                    return BaseSingleton<BossBattleStepManager>.Instance.IsPlayerAttackPhase()
                         && BaseSingleton<BossTargetMarkManager>.Instance.GetActiveMarkerCount() == 3;
                },
				() => {
                                fingerIcon.transform.FindChild("Sprite").GetComponent<Animation>().enabled = false;
					fingerIcon.SetActive(true);
					MoveFingerIcon(Element.ELEMENT.MAX);
				},
				()=>{
                    // This step ends on the first frame that MoveFingerIcon(MAX) returns false.
                    return !MoveFingerIcon(Element.ELEMENT.MAX);
                },
				() =>
                {
					fingerIcon.SetActive(false);

					// タッチを受け付けるようにする
					isClick = false;

					BossEnemyShipAiBase esat = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
					// Switches the enemy to pattern_4011 and lowers the lowest link number to 2
					// for the red and blue exercises.
					esat.SetTargetPattern(TargetPattern.pattern_4011);
					BossTouchManager.Instance.SetLowestLinkNum(2);
					BossTouchManager.Instance.IsTouchUnLInk = false;
					// Clears both actions on the step manager before SecondAttackEventRed
					// registers its own.
					BaseSingleton<BossBattleStepManager>.Instance.mainAction = null;
					BaseSingleton<BossBattleStepManager>.Instance.endAction = null;

					SecondAttackEventRed();
                }
			);
        }

		///////////////////////////////////////////////////////////////////////////

		private void SecondAttackEventRed()
		{
			BaseSingleton<BossBattleStepManager>.Instance.SetEvent(
				()=>
				{
					// Waits until the boss enemy has a ship marker again.
					BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();

					return eCtr.GetComponent<BossEnemyShipAiBase>().ship_marker != null;
				},
				() => {
					BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.INIT;
					isClick = false;
					// Blue markers are disabled here so that only red can be linked. They are
					// re-enabled once the step ends.
					BossTouchManager.Instance.SetEnableTouchMarker(Element.ELEMENT.BLUE, false );
					fingerIcon.SetActive(true);
					MoveFingerIcon(Element.ELEMENT.RED);
					isEnemyMoveWait = true;
				},
				()=>{
					// Ends once two or fewer markers are still active.
					return BaseSingleton<BossTargetMarkManager>.Instance.GetActiveMarkerCount() <= 2;
				},
				() => {
					BossTouchManager.Instance.SetEnableTouchMarker(Element.ELEMENT.BLUE, true );

					fingerIcon.SetActive(false);
					// Resets fingerMoveRatio before the blue step moves the finger icon again.
					fingerMoveRatio = 0;

					// タッチを受け付けるようにする
					isClick = false;
					BossTouchManager.Instance.SetLowestLinkNum(2);
					BossTouchManager.Instance.IsTouchUnLInk = false;
					BaseSingleton<BossBattleStepManager>.Instance.mainAction = null;
					BaseSingleton<BossBattleStepManager>.Instance.endAction = null;
					SecondAttackEventBlue();
				}
			);
		}

		private void SecondAttackEventBlue()
		{
			BaseSingleton<BossBattleStepManager>.Instance.SetEvent(
				()=>
				{
					BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();

					return eCtr.GetComponent<BossEnemyShipAiBase>().ship_marker != null;
				},
				() => {
					BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.INIT;
					isClick = false;
					fingerIcon.SetActive(true);
					isEnemyMoveWait = true;
				},
				()=>{
					// Unlike the red step, the end is decided by MoveFingerIcon(BLUE) returning
					// false, not by a marker count.
					return !MoveFingerIcon(Element.ELEMENT.BLUE);
				},
				() => {
                    BossTouchManager.Instance.SetEnableTouchMarker(Element.ELEMENT.BLUE, true );
                    // Unlike the red step, this sets IsTouchUnLInk to true and the lowest link
                    // number to 0 for the free-tap explanation.
                    BossTouchManager.Instance.IsTouchUnLInk = true;

					fingerIcon.SetActive(false);
					fingerMoveRatio = 0;

					// タッチを受け付けるようにする
					isClick = false;
					BossTouchManager.Instance.SetLowestLinkNum(0);

					AfterTouchTargetEvent();
				}
			);
		}

		///////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// ターゲットマーカーをタップする解説
        /// </summary>
        private void AfterTouchTargetEvent()
        {
			// The talk event's condition passes only when no markers remain active. Its action
			// then registers StartBossAttackEvent.
			SetTalkEvent(
                ()=>{
                    return BaseSingleton<BossTargetMarkManager>.Instance.GetActiveMarkerCount() <= 0;
                },
                () => {
                    isClick = false;
                    isCheckStart = false;

                    StartBossAttackEvent();
                    fingerIcon.SetActive(false);

                    fingerMoveRatio = 0;
                },
                "mes_01_17",
                "mes_01_18",
                "mes_01_19",
                "mes_01_20",
                "mes_01_21",
                "mes_01_22"
            );
			// While the caption window shows its second message, this places the finger icon 30
			// units below the "text_chain" object. It then clears clickedAction and clickedTerm.
			SetOnClickMessageEvent(
				()=>{
					return captionWindow != null && captionWindow.MessageCount == 2;
				},
				() =>
				{
					UnityEngine.Debug.Log("TargetAllTapEvent");
					GameObject chain = GameObject.Find("text_chain");
					fingerIcon.SetActive(true);
					fingerIcon.transform.FindChild("Sprite").GetComponent<Animation>().enabled = true;
					fingerIcon.transform.position = chain.transform.position;
					Vector3 pos = fingerIcon.transform.localPosition;
					pos.y -= 30;
					fingerIcon.transform.localPosition = pos;
					clickedAction = null;
					clickedTerm = null;
				}
			);
        }
        /// <summary>
        /// 敵の攻撃開始と可変弾の解説
        /// </summary>
        private void StartBossAttackEvent()
        {
			SetTalkEvent(
				()=>
				{
					// Waits until the caption window from the previous talk has closed.
					return captionWindow == null;
				},
				() => {
					isClick = false;
					BossEnemyShipAiBase esat = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
					// Passing null to SetTargetPattern removes the scripted tutorial target
					// pattern.
					esat.SetTargetPattern(null);
					isCheckStart = false;
					BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.WAIT;
					BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();
					// Fires the obstacle bullet. AfterObstructAttackEvent's condition then waits
					// until shot_obstacle_bullet is null again.
					eCtr.GetComponent<BossEnemyShipAiBase>().TutorialShotObstacleBullet();

					AfterObstructAttackEvent();
				},
				"mes_01_23",
				"mes_01_24",
				"mes_01_25"
				);
        }
        /// <summary>
        /// 敵の障害弾についての解説後に、敵の攻撃を開始させる
        /// </summary>
        private void AfterObstructAttackEvent()
        {
			SetTalkEvent(
				()=>
				{
					BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();

					return eCtr.GetComponent<BossEnemyShipAiBase>().shot_obstacle_bullet == null;
				},
				() => {
					//カウント開始
					BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = false;

					BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();
					// Sets both the enemy's attack time and Now_attack_time to zero. The HP
					// snapshot on the next line is taken after this, so TargetAllTapEvent waits
					// for a later HP change.
					eCtr.SetAttackTime(0, eCtr.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Def_attack_time);
					eCtr.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Now_attack_time = 0;

					oldHp = BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().NowHP;
					// 敵の攻撃時間を0秒にして　自分のターンに移行させる
                    TargetAllTapEvent();
                },
				"mes_01_26",
				"mes_01_27",
				"mes_01_28"
                );
        }
        /// <summary>
        /// 全ターゲットをタップしてバトルを有利に進める解説
        /// </summary>
        private void TargetAllTapEvent()
        {
			SetTalkEvent(
				() => {
					// Stays false until the caption is closed and the player's HP has changed from
					// oldHp. On the frame it becomes true, the finger icon is placed left of
					// Sprite_TimerCount_01 by its drawingDimensions.w and 30 units down. The
					// enemy's attack time is also zeroed again.
					bool waitStart = captionWindow == null && BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().NowHP != oldHp;

					if(waitStart){
						GameObject forceObj = GameObject.Find("Sprite_TimerCount_01");
						fingerIcon.SetActive(true);
						fingerIcon.transform.position = forceObj.transform.position;
						Vector3 pos = fingerIcon.transform.localPosition;
						pos.x -= forceObj.GetComponent<UISprite>().drawingDimensions.w;
						pos.y -= 30;
						fingerIcon.transform.localPosition = pos;

						BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();
						eCtr.SetAttackTime(0, eCtr.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Def_attack_time);
						eCtr.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Now_attack_time = 0;
					}

					return waitStart;
				},
				() => {
					UnityEngine.Debug.Log("TargetAllTapEvent1");
					isClick = false;
					fingerIcon.SetActive(false);
					fingerMoveRatio = 0;

					// Puts everything back to normal play: the countdown runs again, enemy attack
					// time returns to Def_attack_time, and the enemy may move and be destroyed.
					// The battle and skill steps are then moved on.
					BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = false;
					BossEnemyShipControl eCtr = BaseSingleton<BossEnemyShipManager2>.Instance.GetBossEnemy();
					eCtr.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Now_attack_time
						= eCtr.GetComponent<BossEnemyShipAiBase>().attack_turn_info.Def_attack_time;
					isEnemyMoveWait = false;

					BossEnemyShipAiBase esat = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
					esat.GetComponent<BossEnemyShipControl>().isNotDestroy = false;

					BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
					BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
					EndEvent();
				},
				"mes_01_29",
				"mes_01_30"
				);
        }

		/// <summary>
        /// 以降の記述は行なわない
        /// </summary>
        private void EndEvent()
        {
            // The last event in the chain. Its condition always returns true and its action is
            // null, so no further tutorial step is registered.
            SetUpdateEvent(
                ()=>{
                    return true;
                },
                null);
        }
    }
}

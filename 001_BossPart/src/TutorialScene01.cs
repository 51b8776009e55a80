/*
 * Runs the first tutorial battle as a chain of steps, each step's end action registering the next:
 * an intro talk when the first enemy arrives, a finger demo tracing three target markers, a talk
 * on tapping targets, a longer talk that points at the timer gauge and resets the attack time from
 * DebugConfig, a talk pointing at the HP gauge when the skill attack phase starts, and a closing
 * talk on the last phase. The attack countdown is held from the end of the intro until that longer
 * talk closes.
 */
using UnityEngine;
using System.Collections;
using BossPart;

public class TutorialScene01 : TutorialManager {
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		HudManager.Instance.IsAddSkillPoint = false;

		StartCoroutine(StartEvent());
	}
	
	private IEnumerator StartEvent() {
		// No talk can be registered before the message text exists, since every talk reads
		// MessageDict.
		while(string.IsNullOrEmpty(tutorialMessage)) {
			yield return null;
		}
		StartTalkEvent();
	}
	
	private void StartTalkEvent() {
		SetTalkEvent(
		    () => {
				// Besides being tested, this condition sets the tutorial target pattern on the
				// first enemy ship each time it evaluates true, so the ship list must hold at
				// least one entry then.
				bool isFirstEnemyComein = BattlePhaseManager.Instance.step == BattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN;
				if(isFirstEnemyComein) {
					EnemyShipAiTutorial enemyAi = EnemyShipManager2.Instance.EnemyShipList[0].ship.GetComponent<EnemyShipAiTutorial>();
					enemyAi.SetTargetPattern(TargetPattern.pattern_tutorial_3011);
				}
				return isFirstEnemyComein;
			},
			() => {
				BattleStepManager.Instance.step = BattleStepManager.STEP.INIT;
				isClick = false;
				PlayerAttackStepManager.Instance.TutorialCountStop = true;
				//! マーカーが来て移動を促す時間
				TouchManager.Instance.SetLowestLinkNum(3);
				FingerGestureEvent();
			},
			new string[] {"mes_01_00", "mes_01_01"}
		);
	}
	
	private void FingerGestureEvent() {
		BattleStepManager.Instance.SetEvent(
			() => {
				// The demo starts only in the player attack phase with exactly three active
				// markers.
				return BattleStepManager.Instance.IsPlayerAttackPhase()
						&& TargetMarkManager.Instance.GetActiveMarkerCount() == 3;
			}, 
		    () => {
				fingerIcon.SetActive(true);
				MoveFingerIcon();
			}, 
		    () => {
				// Each evaluation also moves the icon; the step ends once fewer than two markers
				// are active or one has been destroyed.
				return !MoveFingerIcon();
			}, 
		    () => {
				fingerIcon.SetActive(false);
				// Lifts the link limit of 3 set when the intro ended.
				TouchManager.Instance.SetLowestLinkNum(0);
				isClick = false;
				
				AfterTouchTargetEvent();
			}
		);
	}
	
	private void AfterTouchTargetEvent() {
		SetTalkEvent(
		    () => {
				return BattleStepManager.Instance.IsPlayerAttackPhase();
			},
		    () => {
				isClick = false;
				EnemyShipAiTutorial enemyAi = EnemyShipManager2.Instance.EnemyShipList[0].ship.GetComponent<EnemyShipAiTutorial>();
				enemyAi.SetTargetPattern(TargetPattern.pattern_tutorial_0000);
				isCheckStart = false;
				BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				TargetAllTapEvent();
			},
			new string[] {"mes_01_02"}
		);
	}
	
	private void TargetAllTapEvent() {
		SetOnClickMessageEvent(
		    () => {
				// Fires on a click while the window's MessageCount is 3, puts the icon 40 units
				// below the timer gauge and clears itself so it runs once.
				return captionWindow != null && captionWindow.MessageCount == 3;
			},
			() => {
				GameObject timer = HudManager.Instance.timer_gauge;
				fingerIcon.SetActive(true);
				fingerIcon.transform.localPosition = HudManager.Instance.anchor_top.transform.localPosition+timer.transform.localPosition + new Vector3(0f, -40f, 0f);
				clickedAction = null;
				clickedTerm = null;
		});
		
		// With no main or end action, this only queues the longer talk once any marker is active;
		// that talk begins when every marker has been cleared.
		BattleStepManager.Instance.SetEvent(
			() => {
				return TargetMarkManager.Instance.GetActiveMarkerCount() > 0;
			},
			() => {
				SetTalkEvent(
					() => {
						return (TargetMarkManager.Instance.GetActiveMarkerCount() == 0);
					},
					() => {
						isClick = false;
						fingerIcon.SetActive(false);
						//! 敵動作開始
						PlayerAttackStepManager.Instance.TutorialCountStop = false;
						PlayerAttackStepManager.Instance.maxPlayerAttackTime = DebugConfig.QuestBattleSetting.player_attack_time;
						PlayerAttackStepManager.Instance.initPlayerAttackTime = PlayerAttackStepManager.Instance.maxPlayerAttackTime;
						PlayerAttackStepManager.Instance.SetAttackTime(0f);
						BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
						OnDamagedEvent();
					},
					new string[] {"mes_01_03", "mes_01_04", "mes_01_05", "mes_01_06", "mes_01_07"}
				);
			},
			null,
			null
		);
	}
	
	private void OnDamagedEvent() {
		SetTalkEvent(
		    () => {
				bool term = BattleStepManager.Instance.step == BattleStepManager.STEP.PHASE_SKILL_ATTACK
							&& captionWindow == null;
				if(term) {
					GameObject top_left = HudManager.Instance.anchor_top_left;
					GameObject hp_gauge = HudManager.Instance.hp_gauge;
					fingerIcon.SetActive(true);
					fingerIcon.transform.localPosition = top_left.transform.localPosition+hp_gauge.transform.localPosition
														+ new Vector3(158+14, -38 - 24, 0f);
				}
				// The returned value ignores captionWindow, so the talk may begin while a window
				// is still open; the icon is placed near the HP gauge only when none is.
				return BattleStepManager.Instance.step == BattleStepManager.STEP.PHASE_SKILL_ATTACK;
			},
			() => {
				fingerIcon.SetActive(false);
				BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_SKILL_ATTACK;
				DefeatLastEnemyEvent();
			},
			new string[] {"mes_01_08"}
		);
	}
	
	private void DefeatLastEnemyEvent() {
		SetTalkEvent(
		    () => {
				return BattlePhaseManager.Instance.IsLastPhase && BattlePhaseManager.Instance.step == BattlePhaseManager.STEP.CHECK_LAST_PHASE;
			},
			() => {
				// Last step of the chain; nothing further is registered.
				BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_CHANGE;
			},
			new string[] {"mes_01_09", "mes_01_10", "mes_01_11"}
		);
	}
}

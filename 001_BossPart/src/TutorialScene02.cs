/*
 * Runs the second tutorial battle: the first attack lasts a fixed 5 seconds and 99 skill points
 * are added, a caption explains skill use while enemies come in, then chained steps cover the
 * finishing skill, the fever gauge, fever itself and the end of the battle, each end action
 * registering the next. Fever time counting is switched off for the scene.
 */
using UnityEngine;
using System.Collections;
using BossPart;

public class TutorialScene02 : TutorialManager {

	// Use this for initialization
	protected override void Start () {
		base.Start();
		StartCoroutine(StartEvent());
		FeverGauge.Instance.isCntFeverTime = false;
	}

	private IEnumerator StartEvent() {
		while(string.IsNullOrEmpty(tutorialMessage)) {
			yield return null;
		}
		StartTalkEvent();
	}

	private void StartTalkEvent() {
		//! 1戦目は5秒で固定. フィニッシュスキルのための時間調整
		PlayerAttackStepManager.Instance.initPlayerAttackTime = 5f;
		PlayerAttackStepManager.Instance.maxPlayerAttackTime = 5f;
		//! フィニッシュスキル強制選択 
		HudManager.Instance.AddSkillPoint(0, 99);

		BattleStepManager.Instance.SetEvent(
			() => {
				return BattlePhaseManager.Instance.step == BattlePhaseManager.STEP.ENEMY_COMMING_IN
						|| BattlePhaseManager.Instance.step == BattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN;
			},
			() => {
				//! スキル使用チュートリアル
				if(captionWindow == null && BattleStepManager.Instance.step != BattleStepManager.STEP.INIT) {
					
					// The captionWindow check keeps this from opening a second window should the
					// action run again while one is open; SetEnableButton(true) follows only once
					// the phase reaches WAIT_FIRST_ENEMY_COMMING_IN.
					isClick = false;
					// Reads MessageDict directly, so a missing key throws here, unlike
					// SetTalkEvent's fallback to the key text.
					OpenCaptionWindow(new string[]{MessageDict["mes_02_00"].ToString(), MessageDict["mes_02_01"].ToString()});
					captionWindow.SetEnableButton(false);
				}

				if(captionWindow != null && BattlePhaseManager.Instance.step == BattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN) {
					BattleStepManager.Instance.step = BattleStepManager.STEP.WAIT;
					//! 会話終了で次のスキル選択肢を操作できるように選択肢下段のレイヤを復元
					captionWindow.SetEnableButton(true);
				}
			},
		    () => {
				return (isClick && captionWindow == null);
			},
			() => {
				BattleStepManager.Instance.step = BattleStepManager.STEP.INIT;
				isClick = false;
				//! 時間を進ませない
				PlayerAttackStepManager.Instance.TutorialCountStop = true;
				OnSkillPhaseEvent();
				HudManager.Instance.AddSkillPoint(0, 100);
			}
		);

		// Runs on the first Next or Close of that window, placing the icon at (76, 77) from the
		// bottom-left anchor, then clears itself.
		SetOnClickMessageEvent(
		    () => {
				return captionWindow != null;
			},
			() => {
				fingerIcon.SetActive(true);
				fingerIcon.transform.localPosition = HudManager.Instance.anchor_bottom_left.transform.localPosition + new Vector3(76, 77, 0);
				clickedAction = null;
				clickedTerm = null;
		});
	}
	
	private void OnSkillPhaseEvent() {
		BattleStepManager.Instance.SetEvent(
		    () => {
				return SkillStepManager.Instance.step == SkillStepManager.STEP.PHASE_TAP_SCREEN;
			},
			() => {
				HudManager.Instance.SetTapStartEnable(false);
				if(QuestBattleManager.Instance.quest_skill_base != null) {
					QuestBattleManager.Instance.quest_skill_base.SetIgnoreFinishSkill();
					fingerIcon.SetActive(false);
				}
			},
			//! フィニッシュスキルでダメージを食らう
		    () => {
				// The step ends when two or fewer enemy ships remain in the list.
				return EnemyShipManager2.Instance.EnemyShipList.Count <= 2;
			},
			() => {
				HudManager.Instance.SetTapStartEnable(false);
				HudManager.Instance.DispSkillBoad(false);
				//! フィニッシュスキルを選択させない
				SkillStepManager.Instance.step = SkillStepManager.STEP.WAIT;
				FeverExplainEvent();
			}
		);
	}
	
	private void FeverExplainEvent() {
		//! 会話送り時は指で押されているアイコンのヒント
		SetOnClickMessageEvent(
		    () => {
				return captionWindow != null;
			},
			() => {
				// Registered before the talk below, so it runs on that talk's first click and adds
				// 90 fever points.
				FeverGauge.Instance.AddFeverPoint(90);
				fingerIcon.SetActive(true);
				fingerIcon.transform.localPosition = HudManager.Instance.anchor_top_left.transform.localPosition + new Vector3(185, -80, 0);
				clickedAction = null;
				clickedTerm = null;
		});
		//! 台詞を説明する
		SetTalkEvent(
		    () => {
				// The same test that ended the previous step, so this talk can begin right away.
				return EnemyShipManager2.Instance.EnemyShipList.Count <= 2;
			},
		    () => {
				fingerIcon.SetActive(false);
				//! ターゲット2つで止める.停めないと次の会話が始まらない.
				TouchManager.Instance.SetLowestDamageLinkNum(2);
				PlayerAttackStepManager.Instance.step = PlayerAttackStepManager.STEP.MAIN_PHASE;
				BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				FeverEvent();
			},
			new string[] {"mes_02_02", "mes_02_03", "mes_02_04" }
		);
	}
	
	private void FeverEvent() {
		SetTalkEvent(
			() => {
				return FeverGauge.Instance.IsFever();
			},
			() => {
				// Undoes the damage link limit of 2 set when the fever explanation ended.
				TouchManager.Instance.SetLowestDamageLinkNum(0);
				BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				EnemyAllDeadEvent();
			},
			new string[] {"mes_02_05", "mes_02_06" }
		);
	}

	private void EnemyAllDeadEvent() {
		SetTalkEvent(
			() => {
				// Last step of the chain; nothing further is registered.
				return EnemyShipManager2.Instance.IsBattleFinish;
			},
			() => {
				BattleStepManager.Instance.step = BattleStepManager.STEP.PHASE_PLAYER_ATTACK;
			},
			new string[] {"mes_02_07" }
		);
	}
}

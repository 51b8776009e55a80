/*
 * Runs the third boss tutorial as a chain of scripted steps, each installed by the previous step's
 * action through SetTalkEvent or SetUpdateEvent. It follows the second tutorial's opening and
 * target-skill lesson, then adds a rush lesson. Once the fever gauge reaches 300, markers and
 * enemy updates are paused and the player is pointed to the rush gauge. When a burst starts, those
 * pauses are lifted. The last talk waits for the battle to finish. Start caches the finger
 * animation and its swipe clip in fields that later steps reuse, and several steps force the
 * battle and skill step managers back to their player attack and skill check states.
 */
using MissionBattle;
using MissionBattle.UI;
using System;
using System.Collections;
using UnityEngine;

namespace BossPart
{
	public class BossTutorialScene03 : TutorialManager
	{
		/// <summary>
		/// Swipe clip loaded once in Start and registered on finger_anim under the name
		/// FingerIcon_Swipe, which StartSkillMaxEvent plays.
		/// </summary>
		private AnimationClip finger_swipe;

		/// <summary>
		/// Animation on the finger icon's Sprite child, shared by every step that shows the hand.
		/// </summary>
		private Animation finger_anim;

		public BossTutorialScene03()
		{
		}

		/// <summary>
		/// Adds 1000 skill points to each of slots 0 to 4. The attack counter and enemy movement
		/// are locked until StartAfterSkillEvent.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			this.finger_swipe = ResourceLoader.Load<AnimationClip>("Prefabs/Quest/Anim/FingerIcon_Swipe", false, false);
			this.finger_anim = this.fingerIcon.transform.FindChild("Sprite").GetComponent<Animation>();
			this.finger_anim.GetComponent<Animation>().AddClip(this.finger_swipe, "FingerIcon_Swipe");
			for (int i = 0; i < 5; i++)
			{
				BossHudManager.Instance.AddSkillPoint(i, 1000);
			}
			base.StartCoroutine(this.StartEvent());
			BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = true;
			this.isEnemyMoveWait = true;
		}

		private IEnumerator StartEvent()
		{
			// Polls once per frame until tutorialMessage is non-empty, so no step is installed
			// before the messages exist.
			while (string.IsNullOrEmpty(this.tutorialMessage))
			{
				yield return null;
			}
			this.StartTalkEvent();
		}

		private void StartBurstEvent()
		{
			// Each check keeps the rush button off. Once fever_point reaches 300, marker updates
			// and enemy updates are frozen, so the scene holds still for the rush prompt.
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => {
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_r_g_hl.SetRushButtonEnable(false);
				bool isFeverFull = BossFeverGauge.Instance.fever_point >= 300f;
				if (isFeverFull)
				{
					BossTouchManager.Instance.IsMarkerPause = true;
					BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = false;
				}
				return isFeverFull;
			}), new Action(() => {
				GameObject rushGauge = GameObject.Find("Rush_Gauge");
				this.fingerIcon.SetActive(true);
				this.finger_anim.enabled = true;
				this.finger_anim.Play("FingerIcon");
				this.finger_anim.transform.localEulerAngles = Vector3.zero;
				// The hand is placed on Rush_Gauge and shifted 50 local units right and 25 down.
				this.fingerIcon.transform.position = rushGauge.transform.position;
				Vector3 fingerPos = this.fingerIcon.transform.localPosition;
				fingerPos.x = fingerPos.x + 50f;
				fingerPos.y = fingerPos.y - 25f;
				this.fingerIcon.transform.localPosition = fingerPos;
				// The rush button is enabled only after the pause, so the player's first rush
				// happens on the frozen scene.
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_r_g_hl.SetRushButtonEnable(true);
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
				this.BurstTapEvent();
			}), new string[] { "mes_03_38" });
		}

		private void StartSkillMaxEvent()
		{
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => {
				// Needs at least three ships; the term holds once ships 1 and 2 have finished
				// their rifle effects.
				BossEnemyShipAiBase enemyAi1 = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[1].ship.GetComponent<BossEnemyShipAiBase>();
				BossEnemyShipAiBase enemyAi2 = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[2].ship.GetComponent<BossEnemyShipAiBase>();
				return !enemyAi1.isWaitRifleEffect && !enemyAi2.isWaitRifleEffect;
			}), new Action(() => {
				GameObject charaIcon = GameObject.Find("CharaIcon0");
				this.fingerIcon.SetActive(true);
				this.finger_anim.GetComponent<Animation>().enabled = true;
				this.finger_anim.GetComponent<Animation>().Play("FingerIcon_Swipe");
				this.fingerIcon.transform.position = charaIcon.transform.position;
				Vector3 fingerPos = this.fingerIcon.transform.localPosition;
				this.fingerIcon.transform.localPosition = fingerPos;
				// Only slot 0 gets its skill enabled, even though Start gave points to all five
				// slots.
				BossHudManager.Instance.AddSkillPoint(0, 1000);
				BattlePartyData battlePartyDatum = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[0];
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetSkillEnable(battlePartyDatum, true);
				this.StartTargetEvent();
			}), new string[] { "mes_03_24", "mes_03_25", "mes_03_26", "mes_03_27", "mes_03_28", "mes_03_29" });
		}

		private void StartTalkEvent()
		{
			// While the list has ships, each evaluation protects ship 0 and turns touch off. The
			// return then rests on the phase reaching WAIT_FIRST_ENEMY_COMMING_IN.
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => {
				BossEnemyShipAiBase firstEnemyAi = null;
				if (BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList != null && BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count > 0)
				{
					firstEnemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
					firstEnemyAi.GetComponent<BossEnemyShipControl>().isNotDestroy = true;
					BossTouchManager.Instance.IsTouchEnable = false;
				}
				return BaseSingleton<BossBattlePhaseManager>.Instance.step == BossBattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN && !BossTouchManager.Instance.IsTouchEnable;
			}), () => {
				BossEnemyShipAiBase enemyAi = null;
				enemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[1].ship.GetComponent<BossEnemyShipAiBase>();
				enemyAi.TutorialShotRifleBullet();
				enemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[2].ship.GetComponent<BossEnemyShipAiBase>();
				enemyAi.TutorialShotRifleBullet();
				// The next talk is installed first, then the battle and skill steps are forced to
				// player attack and skill check.
				this.StartSkillMaxEvent();
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
			}, new string[] { "mes_03_19", "mes_03_20", "mes_03_21", "mes_03_22", "mes_03_23" });
		}

		private void StartTargetEvent()
		{
			GameObject mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
			// Re-enables the slot 0 skill on every check and completes when a target01(Clone)
			// child exists under MainPanel.
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => {
				BattlePartyData battlePartyDatum = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[0];
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetSkillEnable(battlePartyDatum, true);
				Transform targetMarker = mainPanel.transform.Find("target01(Clone)");
				return targetMarker != null;
			}), new System.Action(() => {
				this.updateEventTerm = null;
				this.updateAction = null;
				fingerIcon.SetActive(false);
				this.IdleTargetEvent();
			}));
		}

		private void IdleTargetEvent()
		{
			GameObject mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => {
				Transform targetMarker = mainPanel.transform.Find("target01(Clone)");
				// Waits for the marker's opening animation to stop, or for the marker to be
				// removed.
				return targetMarker == null || !targetMarker.GetComponent<Animation>().IsPlaying("target01_open_Boss");
			}), new System.Action(() => {
				Transform targetMarker = mainPanel.transform.Find("target01(Clone)");
				Transform fingerSprite = fingerIcon.transform.FindChild("Sprite");
				fingerIcon.SetActive(true);
				fingerSprite.GetComponent<Animation>().enabled = true;
				if (targetMarker != null)
				{
					fingerSprite.GetComponent<Animation>().Play("FingerIcon");
					// Rotation is reset through finger_anim, which is the same Sprite transform
					// found just above.
					this.finger_anim.transform.localEulerAngles = Vector3.zero;
					fingerIcon.transform.position = targetMarker.position;
					Vector3 fingerPos = fingerIcon.transform.localPosition;
					// The hand sits 30 local units below the marker; with no marker, it reappears
					// at its last position.
					fingerPos.y = fingerPos.y - 30f;
					fingerIcon.transform.localPosition = fingerPos;
				}
				this.updateEventTerm = null;
				this.updateAction = null;
				this.CloseFingetIcon();
			}));
		}

		private void CloseFingetIcon()
		{
			GameObject mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => {
				Transform targetMarker = mainPanel.transform.Find("target01(Clone)");
				// Completes when the marker is gone or at most two ships remain.
				return targetMarker == null || BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count <= 2;
			}), new Action(() => {
				this.fingerIcon.SetActive(false);
				this.updateEventTerm = null;
				this.updateAction = null;
				this.StartAfterSkillEvent();
			}));
		}

		private void StartAfterSkillEvent()
		{
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count <= 2), () => {
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetSkillEnable(true);
				// General skills come back, but the rush button is switched off so that
				// StartBurstEvent can decide when it becomes usable.
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_r_g_hl.SetRushButtonEnable(false);
				this.isEnemyMoveWait = false;
				BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = false;
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
				this.StartBurstEvent();
			}, new string[] { "mes_03_30", "mes_03_31", "mes_03_32", "mes_03_33", "mes_03_34", "mes_03_35", "mes_03_36", "mes_03_37" });
		}

		private void BurstTapEvent()
		{
			// Reapplies the freeze on every check while fever is at 300 or more. It completes once
			// the fever gauge reports a burst.
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => {
				if (BossFeverGauge.Instance.fever_point >= 300f)
				{
					BossTouchManager.Instance.IsMarkerPause = true;
					BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = false;
				}
				return BossFeverGauge.Instance.IsBurst();
			}), new Action(() => {
				BossEnemyShipAiBase firstEnemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
				// Ship 0, protected since the first talk, becomes destructible again, and marker
				// and enemy updates resume for the burst.
				firstEnemyAi.GetComponent<BossEnemyShipControl>().isNotDestroy = false;
				BossTouchManager.Instance.IsMarkerPause = false;
				BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit = true;
				// Fever time stops counting here; EnemyDeadEvent turns it back on.
				BossFeverGauge.Instance.IsCntFeverTime = false;
				this.fingerIcon.SetActive(false);
				// EnemyDeadEvent installs a talk step, so clearing the update pair afterwards
				// leaves that talk in place.
				this.EnemyDeadEvent();
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
				this.updateEventTerm = null;
				this.updateAction = null;
			}));
		}

		private void EnemyDeadEvent()
		{
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => {
				// After the battle finishes, each check removes the target mark. Fever counting
				// resumes only while the caption window shows a message count of exactly 1.
				if (BaseSingleton<BossEnemyShipManager2>.Instance.IsBattleFinish)
				{
					BaseSingleton<BossTargetMarkManager>.Instance.DestroyTargetMark();
				}
				if (BaseSingleton<BossEnemyShipManager2>.Instance.IsBattleFinish && this.captionWindow != null && this.captionWindow.MessageCount == 1)
				{
					BossFeverGauge.Instance.IsCntFeverTime = true;
				}
				return BaseSingleton<BossEnemyShipManager2>.Instance.IsBattleFinish;
			}), new Action(() => {
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
				this.EndEvent();
			}), new string[] { "mes_03_39", "mes_03_40", "mes_03_41" });
		}

		private void EndEvent()
		{
			// A term that is always true with a null action ends the chain.
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => true), null);
		}
	}
}

/*
 * Runs the second boss tutorial as a chain of scripted steps, each installed by the previous
 * step's action through SetTalkEvent or SetUpdateEvent. The chain runs: a wait for the message
 * text, a talk that makes two enemies fire, a talk that fills one character's skill and shows a
 * swipe hint, then watches for a target marker, points at it and waits for an enemy to fall, and a
 * closing talk that releases the locks set in Start. Steps read shared battle singletons and the
 * inherited fingerIcon, updateEventTerm and updateAction.
 */
using MissionBattle;
using MissionBattle.UI;
using System.Collections;
using UnityEngine;

namespace BossPart
{
	public class BossTutorialScene02 : TutorialManager
	{
		public BossTutorialScene02()
		{
		}

		/// <summary>
		/// Touch, the attack counter, the skill UI and enemy movement are all locked here;
		/// StartAfterSkillEvent is the step that unlocks every one of them except touch.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			base.StartCoroutine(StartEvent());
			BossTouchManager.Instance.IsTouchEnable = false;
			BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = true;
			BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetSkillEnable(false);
			isEnemyMoveWait = true;
		}

		private IEnumerator StartEvent()
		{
			// Polls once per frame, so the chain never starts while tutorialMessage stays null or
			// empty.
			while (string.IsNullOrEmpty(this.tutorialMessage))
			{
				yield return null;
			}
			this.StartTalkEvent();
		}

		private void StartSkillMaxEvent()
		{
			// Indexes ships 1 and 2, so at least three ships must be in the list; the term holds
			// once neither ship is still waiting on its rifle effect.
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => {
				BossEnemyShipAiBase enemyAi1 = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[1].ship.GetComponent<BossEnemyShipAiBase>();
				BossEnemyShipAiBase enemyAi2 = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[2].ship.GetComponent<BossEnemyShipAiBase>();
				return !enemyAi1.isWaitRifleEffect && !enemyAi2.isWaitRifleEffect;
			}), () => {
				GameObject charaIcon = GameObject.Find("CharaIcon0");
				AnimationClip swipeClip = ResourceLoader.Load<AnimationClip>("Prefabs/Quest/Anim/FingerIcon_Swipe", false, false);
				Animation fingerAnimation = fingerIcon.transform.FindChild("Sprite").GetComponent<Animation>();
				fingerIcon.SetActive(true);
				fingerAnimation.enabled = true;
				fingerAnimation.AddClip(swipeClip, "FingerIcon_Swipe");
				fingerAnimation.Play("FingerIcon_Swipe");
				fingerIcon.transform.position = charaIcon.transform.position;
				Vector3 fingerPosition = fingerIcon.transform.localPosition;
				fingerIcon.transform.localPosition = fingerPosition;
				// Adds 1000 skill points to slot 0 and enables only that party member's skill,
				// while the frame-wide skill switch stays off from Start.
				BossHudManager.Instance.AddSkillPoint(0, 1000);
				BattlePartyData partyData = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[0];
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetSkillEnable(partyData, true);
				MissionBattleCharaIconHandler iconHandler = charaIcon.GetComponent<MissionBattleCharaIconHandler>();
				if (iconHandler != null)
				{
					iconHandler.CharaButton.GetComponent<MissionBattleButtonCharaHandler>().SetCharaTextureColor(Color.white);
				}
				this.StartTargetEvent();
			}, new string[] { "mes_02_16", "mes_02_17", "mes_02_18", "mes_02_19", "mes_02_20", "mes_02_21" });
		}

		private void StartTalkEvent()
		{
			// Each evaluation with a non-empty list protects ship 0 from destruction and turns
			// touch off. With at least one ship, the touch half of the return is therefore true,
			// and the result depends only on the phase step.
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => {
				BossEnemyShipAiBase enemyAi = null;
				if (BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList != null && BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count > 0)
				{
					enemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
					enemyAi.GetComponent<BossEnemyShipControl>().isNotDestroy = true;
					BossTouchManager.Instance.IsTouchEnable = false;
				}
				return BaseSingleton<BossBattlePhaseManager>.Instance.step == BossBattlePhaseManager.STEP.WAIT_FIRST_ENEMY_COMMING_IN && !BossTouchManager.Instance.IsTouchEnable;
			}), () => {
				BossEnemyShipAiBase enemyAi = null;
				// Ships 1 and 2 fire scripted rifle shots; ship 0 stays protected for the later
				// target lesson.
				enemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[1].ship.GetComponent<BossEnemyShipAiBase>();
				enemyAi.TutorialShotRifleBullet();
				enemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[2].ship.GetComponent<BossEnemyShipAiBase>();
				enemyAi.TutorialShotRifleBullet();
				this.StartSkillMaxEvent();
			}, new string[] { "mes_02_13", "mes_02_14", "mes_02_15" });
		}

		private void StartTargetEvent()
		{
			GameObject mainPanel = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel");
			// Each check re-enables the slot 0 skill. The step completes once MainPanel has a
			// child named target01(Clone).
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => {
				BattlePartyData partyData = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[0];
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_ci_vc.SetSkillEnable(partyData, true);
				Transform targetMarker = mainPanel.transform.Find("target01(Clone)");
				return targetMarker != null;
			}), new System.Action(() => {
				// The current update pair is cleared before the next method installs its own term
				// and action.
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
				// Holds until the marker's target01_open_Boss animation has stopped, or until the
				// marker is gone.
				return targetMarker == null || !targetMarker.GetComponent<Animation>().IsPlaying("target01_open_Boss");
			}), new System.Action(() => {
				Transform targetMarker = mainPanel.transform.Find("target01(Clone)");
				Transform fingerSprite = fingerIcon.transform.FindChild("Sprite");
				fingerIcon.SetActive(true);
				fingerSprite.GetComponent<Animation>().enabled = true;
				if (targetMarker != null)
				{
					fingerSprite.GetComponent<Animation>().Play("FingerIcon");
					fingerSprite.localEulerAngles = Vector3.zero;
					fingerIcon.transform.position = targetMarker.position;
					Vector3 fingerPosition = fingerIcon.transform.localPosition;
					// When the marker exists, the tap hint sits 30 local units below it. If the
					// marker has vanished, the icon is shown at its previous position.
					fingerPosition.y = fingerPosition.y - 30f;
					fingerIcon.transform.localPosition = fingerPosition;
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
				// Holds once the marker disappears or at most two ships remain; for example, three
				// ships become two when one is destroyed.
				return targetMarker == null || BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count <= 2;
			}), new System.Action(() => {
				fingerIcon.SetActive(false);
				this.updateEventTerm = null;
				this.updateAction = null;
				this.StartAfterSkillEvent();
			}));
		}

		private void StartAfterSkillEvent()
		{
			// Releases the skill UI, enemy movement and the attack counter locked in Start. It
			// also forces the player attack and skill check steps and makes ship 0 destructible
			// again.
			this.SetTalkEvent(new BossBattleStepManager.EventTerm(() => BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList.Count <= 2), () => {
				BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetSkillEnable(true);
				isEnemyMoveWait = false;
				BaseSingleton<BossPlayerAttackStepManager>.Instance.TutorialCountStop = false;
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				BaseSingleton<BossSkillStepManager>.Instance.step = BossSkillStepManager.STEP.CHECK_SKILL_ENABLE_PHASE;
				BossEnemyShipAiBase enemyAi = BaseSingleton<BossEnemyShipManager2>.Instance.EnemyShipList[0].ship.GetComponent<BossEnemyShipAiBase>();
				enemyAi.GetComponent<BossEnemyShipControl>().isNotDestroy = false;
				this.EndEvent();
			}, new string[] { "mes_02_22", "mes_02_23" });
		}

		private void EndEvent()
		{
			// A term that is always true with a null action ends the chain without installing
			// another step.
			this.SetUpdateEvent(new TutorialManager.EventTerm(() => true), null);
		}
	}
}

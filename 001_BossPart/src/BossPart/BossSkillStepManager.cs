/*
 * Sequences the flow from a skill tap to a field tap. CHECK_SKILL_ENABLE_PHASE waits until the
 * battle-step and phase managers are out of their dead, init, wait, continue and destroy states.
 * It then arms the player attack by setting BossPlayerAttackStepManager to MAIN_PHASE and
 * BossBattleStepManager to PHASE_PLAYER_ATTACK, and moves on to PHASE_TAP_SCREEN. That phase waits
 * until no skill component is registered, then re-arms the same steps and goes back to checking.
 */
using UnityEngine;
using MissionBattle;

namespace BossPart
{
	/// <summary>
	/// スキルタップ以降からフィールドタップまでの管理を行います。
	/// </summary>
	public class BossSkillStepManager : BaseSingleton<BossSkillStepManager> 
	{
		public enum STEP
		{
			WAIT = 0,
			CHECK_SKILL_ENABLE_PHASE,
			UPDATE_SKILL_ENABLE_ANIMATION,
			PHASE_TAP_SCREEN,
		}
		
		public STEP step;
		
		bool isThroughTapScreen;
		GameObject skillEnableAnimation;
		Animation anim;
		
		public void UpdateManager()
		{
			switch(step)
			{
			case STEP.WAIT:
				break;
			case STEP.CHECK_SKILL_ENABLE_PHASE:
				// Sampled on every check update before the gate below is tested.
				isThroughTapScreen = BaseSingleton<BossEnemyShipManager2>.Instance.IsBattleFinish;
				CheckSkillEnablePhase();
				break;
			case STEP.UPDATE_SKILL_ENABLE_ANIMATION:
				UpdateSkillEnableAnimation();
				break;
			case STEP.PHASE_TAP_SCREEN:
				UpdateTapScreenPhase();
				break;
			}
		}
		
		/// <summary>
		/// スキルタップ以降でtrueを返す
		/// </summary>
		/// <returns></returns>
		public bool IsTouchStartPhase()
		{
			// True only while in PHASE_TAP_SCREEN.
			return (step == STEP.PHASE_TAP_SCREEN);
		}
		
		private void CheckSkillEnablePhase()
		{
			// For example, after BossPlayerDeadStepManager sets PLAYER_DEAD, this keeps returning
			// until the battle step has left all of these states.
			if(BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.PLAYER_DEAD || 
			   BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.INIT ||
			   BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.WAIT ||
			   BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.WAIT_CONTINUE ||
			   BaseSingleton<BossBattlePhaseManager>.Instance.step == BossBattlePhaseManager.STEP.DESTROY_ALL_ENEMY ||
			   BaseSingleton<BossPlayerAttackStepManager>.Instance.step == BossPlayerAttackStepManager.STEP.DESTROY_ALL_ENEMY)
			{
				return;
			}

			isThroughTapScreen = false;
			// The step moves on to the tap-screen phase once the player phase is armed.
			step = STEP.PHASE_TAP_SCREEN;
			
			BaseSingleton<BossPlayerAttackStepManager>.Instance.step = BossPlayerAttackStepManager.STEP.MAIN_PHASE;
			BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
		}
		
		
		private void UpdateSkillEnableAnimation()
		{
			// Polls the animation; once it stops, the object is destroyed and the tap phase
			// begins.
			if(!anim.isPlaying)
			{
				Destroy(skillEnableAnimation);
				skillEnableAnimation = null;
				anim = null;
				
				step = STEP.PHASE_TAP_SCREEN;
			}
		}
		
		protected void UpdateTapScreenPhase()
		{
			if(isThroughTapScreen)
			{
				isThroughTapScreen = false;
				
				step = STEP.CHECK_SKILL_ENABLE_PHASE;
				BaseSingleton<BossPlayerAttackStepManager>.Instance.step = BossPlayerAttackStepManager.STEP.MAIN_PHASE;
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
				
				return;
			}
        	//スキル後の挙動を追加
			if(BossQuestSkillManager.Instance.quest_skill_base != null){
				return;
			}
			if(BaseSingleton<BossEnemyShipManager2>.Instance.IsBattleFinish)
			{
				step = STEP.CHECK_SKILL_ENABLE_PHASE;
				BaseSingleton<BossPlayerAttackStepManager>.Instance.step = BossPlayerAttackStepManager.STEP.MAIN_PHASE;
				BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
			}
			// With no skill active, each update returns to CHECK_SKILL_ENABLE_PHASE and re-arms
			// both managers.
			step = STEP.CHECK_SKILL_ENABLE_PHASE;
			BaseSingleton<BossPlayerAttackStepManager>.Instance.step = BossPlayerAttackStepManager.STEP.MAIN_PHASE;
			BaseSingleton<BossBattleStepManager>.Instance.step = BossBattleStepManager.STEP.PHASE_PLAYER_ATTACK;
		}
	}
}

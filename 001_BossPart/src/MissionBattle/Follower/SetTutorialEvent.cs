/*
 * Tutorial step tasks for the follower battle. Each AddTask puts the task on
 * FollowerEvent.FollowerEventQueue, and execute runs when that queue is processed, so constructor
 * arguments are captured now and used later. Most tasks set a flag or step on
 * FollowerTutorialManager and call a FollowerTutorialScene1 event. They choose the scene-1 or
 * trial version by tutorialType. Any other tutorial type gets neither event, but the flags and
 * steps are still set.
 */
using System.Collections.Generic;
using UnityEngine;
using MissionBattle.Follower;
using MissionBattle.UI;

namespace MissionBattle.Follower
{
	public class TutorialStart : IFollowerTask
	{
		public TutorialStart()
		{
				
		}

		public void execute()
		{
			// Queued by FollowerTutorialMoveManager when the shared enemy count reaches the
			// stage's EnemyCount.
			FollowerTutorialManager.Instance.step = FollowerTutorialManager.STEP.FIRST_MISSION_START;
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Rock On
	public class Tutorial1RockOn : IFollowerTask
	{
		/// <summary>
		/// The marker position and ship are captured at construction and passed to the scene event
		/// when the task runs.
		/// </summary>
		Vector3 mMarkerPos;
		FollowerEnemyShipControl mControl;

		public Tutorial1RockOn (Vector3 markerPosition, FollowerEnemyShipControl control) 
		{
			mMarkerPos = markerPosition;
			mControl = control;
		}

		public void execute()
		{
			OnEnemyRockOnPause ();
		}
			
		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}

		void OnEnemyRockOnPause()
		{
			FollowerTutorialScene1 follower_tutorial_scene1 = FollowerTutorialScene1.Instance;
			FollowerTutorialManager manager = FollowerTutorialManager.Instance;

			// Once IsRockOn is set, later rock-on tasks return here with no event and no step
			// change.
			if (manager.IsRockOn) {
				return;
			}
			manager.IsRockOn = true;
			if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_1) {
				follower_tutorial_scene1.EnemyRockOnEvent (mMarkerPos, mControl);
			} else if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.TRIAL) {
				follower_tutorial_scene1.TryEnemyRockOnEvent (mMarkerPos, mControl);
			}
			// WAIT is set for every tutorial type, including types that got no event.
			manager.step = FollowerTutorialManager.STEP.WAIT;
		}
	}
	// Enemy Damage
	public class TutorialEnemyDamage : IFollowerTask
	{
		public TutorialEnemyDamage ()
		{

		}

		public void execute()
		{
			FollowerTutorialManager manager = FollowerTutorialManager.Instance;

			// The flag is set even when neither branch matches.
			manager.IsEnemyDamage = true;
			if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_1) {
				FollowerTutorialScene1.Instance.EnemyDamageEvent ();
			} else if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.TRIAL) {
				FollowerTutorialScene1.Instance.TryEnemyDamageEvent ();
			}
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Player Attack After
	public class PlayerAttackAfter : IFollowerTask 
	{
		public PlayerAttackAfter ()
		{
			
		}
			
		public void execute()
		{
			FollowerTutorialScene1.Instance.PlayerAttackAfterActiveOff ();
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Element Advice
	public class TutorialElementAdvice : IFollowerTask
	{
		public TutorialElementAdvice ()
		{

		}

		public void execute()
		{
			FollowerTutorialManager manager = FollowerTutorialManager.Instance;
			// Positions are gathered once and passed to whichever event runs.
			List<Vector3> Enemy_Position_List = FollowerEnemyManager.Instance.GetEnemyPisitionList();

			if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_1) {
				FollowerTutorialScene1.Instance.ElementAdviceEvent (Enemy_Position_List);
			} else if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.TRIAL) {
				FollowerTutorialScene1.Instance.TryElementAdviceEvent (Enemy_Position_List);
			}
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Player Damage
	public class TutorialPlayerDamage : IFollowerTask 
	{
		public TutorialPlayerDamage ()
		{
			
		}
			
		public void execute()
		{
			FollowerTutorialManager manager = FollowerTutorialManager.Instance;

			manager.IsPlayerDamage = true;
			// Both tutorial types call the same PlayerDamageEvent.
			if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_1) {
				FollowerTutorialScene1.Instance.PlayerDamageEvent ();
			} else if (manager.tutorialType == MissionBattleWork.TUTORIAL_TYPE.TRIAL) {
				FollowerTutorialScene1.Instance.PlayerDamageEvent ();
			}
			FollowerTutorialManager.Instance.step = FollowerTutorialManager.STEP.WAIT;
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Rush Gauge Complete
	public class TutorialRushGaugeComplete : IFollowerTask
	{
		public TutorialRushGaugeComplete () 
		{

		}

		public void execute()
		{
			FollowerTutorialManager manager = FollowerTutorialManager.Instance;

			manager.IsRushMax = true;
			// Unlike the other events here, this one does not depend on tutorialType.
			FollowerTutorialScene1.Instance.RushGaugeCompleteEvent ();
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Rush Start Advice
	public class RushStartAdvice : IFollowerTask
	{
		public RushStartAdvice () 
		{
			
		}

		public void execute()
		{
			FollowerTutorialScene1.Instance.RushStartAdvice ();
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Rush Max Keep
	public class TutorialRushMaxKeep : IFollowerTask 
	{
		public TutorialRushMaxKeep () 
		{

		}

		public void execute()
		{
			// Only flags are set; no scene event runs.
			FollowerTutorialManager.Instance.IsRunRush = true;
			FollowerTutorialManager.Instance.IsMaxKeep = true;
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Rush Finish
	public class TutorialRushFinish : IFollowerTask 
	{
		public TutorialRushFinish () 
		{

		}
		   
		public void execute()
		{
			// Order: flag, finish event, screen effect stop, WAIT step, then skill gauge events
			// for the party.
			FollowerTutorialManager.Instance.IsRushFinish = true;
			FollowerTutorialScene1.Instance.RushFinishEvent ();
			FollowerTutorialScene1.Instance.ScreenEffectAnimQuite ();
			FollowerTutorialManager.Instance.step = FollowerTutorialManager.STEP.WAIT;

			// UI
			OnSkillGaugeMax ();
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}

		/// <summary>
		/// Sends one SkillGaugeHandler event per non-null entry in battle_party_data; null slots
		/// are skipped.
		/// </summary>
		private void OnSkillGaugeMax()
		{
			var missionBattleWork = MissionBattleWork.Instance;
			BattlePartyData[] battle_party_data = missionBattleWork.Model.battle_party_data;

			foreach (BattlePartyData party_data in battle_party_data) {
				if (party_data == null) {
					continue;
				}

				// スキルゲージを最大値にする
				SkillGaugeHandler skill_gauge_handler =
					new SkillGaugeHandler (party_data, 1000, 10);
				skill_gauge_handler.SendEvent ();
			}
		}
	}
	// Trial Finish
	public class TutorialTrialFinish : IFollowerTask 
	{
		public TutorialTrialFinish () 
		{
			
		}
			   
		public void execute()
		{
			FollowerTutorialScene1.Instance.TrialFinishEvent ();
			FollowerTutorialManager.Instance.step = FollowerTutorialManager.STEP.WAIT;
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Tutorial Clear
	public class FollowerTutorialClear : IFollowerTask
	{
		public FollowerTutorialClear ()
		{

		}

		public void execute()
		{
			// Markers are turned off before the manager's clear runs.
			EnemyUI.Instance.AllMarkerActiveOff ();
			FollowerTutorialManager.Instance.FollowerPartClear ();
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Set Chara Icon Dammy Data
	public class SetCharaIconDammyData : IFollowerTask
	{
		BattlePartyData mPartyData;

		/// <summary>
		/// The party data is held until execute passes it to the scene.
		/// </summary>
		public SetCharaIconDammyData (BattlePartyData party_data)
		{
			mPartyData = party_data;
		}

		public void execute()
		{
			FollowerTutorialScene1.Instance.SetCharaIconDammyData (mPartyData);
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
	// Tutorial NeverDie
	public class TutorialNeverDie : IFollowerTask 
	{
		private FollowerPlayerShipControl mPlayerControl;

		public TutorialNeverDie (FollowerPlayerShipControl playerControl)
		{
			mPlayerControl = playerControl;
		}

		public void execute()
		{
			// Checked once, when the task runs: NowHP 299 is reset to MaxHP, while 300 or more is
			// left as is.
			if (mPlayerControl.NowHP < 300) {
				mPlayerControl.NowHP = mPlayerControl.MaxHP;
			}
		}

		public void AddTask()
		{
			FollowerEvent.FollowerEventQueue.Enqueue(this);
		}
	}
}

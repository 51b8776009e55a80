/*
 * Runs at most one tracked skill performance at a time on its GameObject. Each Start method adds a
 * concrete PerformanceBase component, gives it its display callback and initialises it from the
 * skill result and GvGSkillManager data. Update polls the tracked component and, once it reports
 * finished, destroys it and resets the shared fields. ForceFinish does the same at once. The Start
 * methods overwrite perf_base without destroying any earlier component, so only the latest is
 * tracked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GvG
{
	public class GvGPerformanceManager : MonoBehaviour
	{		
		/// <summary>
		/// Only the most recently started performance component; null means idle.
		/// </summary>
		private PerformanceBase perf_base;
		public MemberStatus srcMember;
		/// <summary>
		/// Only StartAttackTuto fills this; the other attack starters leave it as it was.
		/// </summary>
		public List<bool> stunnedThisTimes;
		public bool IsForceFinish;
		
		public void SetForceFinish(GvGUseActionManager.CutinDisplayFlg cutinDisplayFlg)
		{
			// Any flag other than ON sets forced finish; it is cleared when a performance ends.
			IsForceFinish = cutinDisplayFlg != GvGUseActionManager.CutinDisplayFlg.ON;
		}
	
		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Clearing the fields here lets IsFinished and IsPerformance report idle from the next
			// call.
			if(perf_base != null && perf_base.IsFinish())
			{
				GameObject.Destroy(perf_base);
				perf_base = null;
				srcMember = null;
				stunnedThisTimes = null;
				IsForceFinish = false;
			}
		}
		
		public bool IsFinished()
		{
			// No active performance counts as finished.
			if(perf_base == null) return true;
			return perf_base.IsFinish();
		}
		
		public void ForceFinish()
		{
			// Dereferences perf_base directly, so call it only while IsPerformance is true.
			perf_base.ForceFinish();
			GameObject.Destroy(perf_base);
			perf_base = null;
			srcMember = null;
			stunnedThisTimes = null;
			IsForceFinish = false;
		}
		
		public Boolean IsPerformance()
		{
			// Still true for one frame after the component finishes, until Update clears it.
			return (perf_base != null);
		}
		
		//チュートリアル用
		public void StartAttackTuto(MemberStatus srcMember, int index, string playerName, int charID, string skillName, 
			string effectID, int damagePoint, GameObject srcShip, GameObject dstShip, Boolean stunnedThisTime,  PerformanceBase.CallbackAttackDispNumber cb)
		{
			// Builds a one-element stun list for the field but passes null to Init, and both skill
			// flags are false.
			this.srcMember = srcMember;
			this.stunnedThisTimes = new List<bool>();
			this.stunnedThisTimes.Add(stunnedThisTime);
			perf_base = gameObject.AddComponent<PerformanceAttack>();
			PerformanceAttack perf = (PerformanceAttack)perf_base;
			perf.SetAttackCallbackDispNumber(cb);
			perf.Init(index, srcShip, dstShip, damagePoint, charID, skillName, playerName, effectID, false, false, null);
		}
	
		//攻撃
		public void StartAttack(MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResult, 
			GvGSkillManager gvgSkillManager, GameObject srcShip, PerformanceBase.CallbackAttackDispNumber cb, Boolean isMyUserAction,
			List<bool> stunnedList)
		{
			this.srcMember = srcMember;
			// This local hides the field, so stunnedList goes to the performance only and the
			// field keeps its earlier value.
			List<bool> stunnedThisTimes = stunnedList;
			perf_base = gameObject.AddComponent<PerformanceAttack>();
			PerformanceAttack perf = (PerformanceAttack)perf_base;
			perf.SetAttackCallbackDispNumber(cb);
			// Target ship and damage point come from the skill manager's current single target.
			perf.Init(index, srcShip, gvgSkillManager.dstShip, gvgSkillManager.point, skillExeResult.characterID, skillExeResult.name, 
				playerName, skillExeResult.effectID, skillExeResult.IsSpecialSkill(), isMyUserAction, stunnedThisTimes);
		}	
		
		public void StartAttackWhole(MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResult, 
			GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackAttackDispNumberArray cb, Boolean isMyUserAction,
			List<bool> stunnedList)
		{
			this.srcMember = srcMember;
			List<bool> stunnedThisTimes = stunnedList;
			// List.ToArray copies, so later changes to the manager's lists do not reach this
			// performance.
			perf_base = gameObject.AddComponent<PerformanceAttackWhole>();
			PerformanceAttackWhole perf = (PerformanceAttackWhole)perf_base;
			perf.SetAttackCallbackDispNumberArray(cb);
			perf.Init(index, srcShip, skillManager.dstShipList.ToArray(), 
				skillManager.pointList.ToArray(), skillExeResult.characterID, skillExeResult.name, playerName, skillExeResult.effectID, isMyUserAction, stunnedThisTimes);
		}	
		
		
		//回復
		public void StartHealing(MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResult, 
			GvGSkillManager skillManager, Boolean isDead, GameObject srcShip, PerformanceBase.CallbackDispNumber cb)
		{
			this.srcMember = srcMember;
			// Healing gets the caller's isDead flag; StartTypePerformance always passes false.
			perf_base = gameObject.AddComponent<PerformanceHealing>();
			PerformanceHealing perf = (PerformanceHealing)perf_base;
			perf.SetCallbackDispNumber(cb);
			perf.Init(index, srcShip, skillManager.dstShip, skillManager.point, skillExeResult.characterID, skillExeResult.name, 
				skillExeResult.IsSpecialSkill(), playerName, isDead);
		}
		
		
		public void StartHealingWhole(MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResult, 
			GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackDispNumberArray cb)
		{
			this.srcMember = srcMember;
			perf_base = gameObject.AddComponent<PerformanceHealingWhole>();
			PerformanceHealingWhole perf = (PerformanceHealingWhole)perf_base;
			perf.SetCallbackDispNumberArray(cb);
			// Whole healing takes per-target arrays for ships, points and dead flags.
			perf.Init(index, srcShip, skillManager.dstShipList.ToArray(), skillManager.pointList.ToArray(), skillManager.isDeadList.ToArray(), 
				skillExeResult.characterID, skillExeResult.name, playerName, skillExeResult.effectID);
		}
		
		//能力アップダウン
		public void StartAbilityUpDown(MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResult, 
			GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackDispNumber cb)
		{
			this.srcMember = srcMember;
			perf_base = gameObject.AddComponent<PerformanceAbilityUpDown>();
			PerformanceAbilityUpDown perf = (PerformanceAbilityUpDown)perf_base;
			perf.SetCallbackDispNumber(cb);
			// Element is fixed to RED for every ability change.
			perf.Init(index, srcShip, skillManager.dstShip, skillManager.point, skillExeResult.characterID, skillExeResult.name, 
				playerName, skillExeResult.effectID, Element.ELEMENT.RED);
		}
		
		//能力アップダウン
		public void StartAbilityUpDownWhole(MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResult, 
			GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackDispNumberArray cb)
		{
			this.srcMember = srcMember;
			perf_base = gameObject.AddComponent<PerformanceAbilityUpDownWhole>();
			PerformanceAbilityUpDownWhole perf = (PerformanceAbilityUpDownWhole)perf_base;
			perf.SetCallbackDispNumberArray(cb);
			perf.Init(index, srcShip, skillManager.dstShipList.ToArray(), skillManager.pointList.ToArray(), skillExeResult.characterID, skillExeResult.name, 
				playerName, skillExeResult.effectID, Element.ELEMENT.RED);
		}
		
		//使用アイテムアップダウン
		public void StartUseItem(MemberStatus srcMember, int index, string playerName, int charID, string itemName, int point, 
			GameObject dstShip, PerformanceBase.CallbackDispNumber cb)
		{
			this.srcMember = srcMember;
			perf_base = gameObject.AddComponent<PerformanceUseItem>();
			PerformanceUseItem item = (PerformanceUseItem)perf_base;
			item.SetCallbackDispNumber(cb);
			// The index argument is ignored and 0 is passed; dstShip is the only ship given.
			item.Init(0, dstShip, point, charID, itemName, playerName);
		}
		
		public void StartTypePerformance(PerformanceBase.PerformanceType type, MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResultJson ,GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackDispNumber cb)
		{
			// Only Healing and AbilityUpDown start anything; other types leave the manager
			// unchanged.
			switch (type) {
			case PerformanceBase.PerformanceType.Healing:
				StartHealing(srcMember, index, playerName, skillExeResultJson, skillManager, false, srcShip, cb);
				break;
			case PerformanceBase.PerformanceType.AbilityUpDown:
				StartAbilityUpDown(srcMember, index, playerName, skillExeResultJson, skillManager, srcShip, cb);
				break;
			}
		}
		
		public void StartAttackTypePerformance(PerformanceBase.PerformanceType type, MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResultJson, GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackAttackDispNumber cb, Boolean isMyUserAction, List<bool> stunnedList = null)
		{
			// The type argument is not used; this always starts a single-target attack.
			StartAttack(srcMember, index, playerName, skillExeResultJson, skillManager, srcShip, cb, isMyUserAction, stunnedList);
		}
		
		public void StartTypePerformanceArray(PerformanceBase.PerformanceType type, MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResultJson ,GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackDispNumberArray cb)
		{
			switch (type) {
			case PerformanceBase.PerformanceType.AbilityUpDownWhole:
				StartAbilityUpDownWhole(srcMember, index, playerName, skillExeResultJson, skillManager, srcShip, cb);
				break;
			case PerformanceBase.PerformanceType.HealingWhole:
				StartHealingWhole(srcMember, index, playerName, skillExeResultJson, skillManager, srcShip, cb);
				break;
			}
		}
		
		public void StartAttackWholeTypePerformanceArray(PerformanceBase.PerformanceType type, MemberStatus srcMember, int index, string playerName, SkillExeResult.SkillExeResultJson skillExeResultJson, GvGSkillManager skillManager, GameObject srcShip, PerformanceBase.CallbackAttackDispNumberArray cb, Boolean isMyUserAction, List<bool> stunnedList = null)
		{
			// The type argument is not used; this always starts a whole-side attack.
			StartAttackWhole(srcMember, index, playerName, skillExeResultJson, skillManager, srcShip, cb, isMyUserAction, stunnedList);
		}
	}
}

/*
 * Computes follower-battle damage against a ship. CalcDamage reads the shared fever gauge to
 * choose a mode. In both modes, damage is the sum of each non-null party member's share, plus 4%
 * of every member's total attack, scaled by CalcFinalDamage, with defense then subtracted. Normal
 * mode counts only members whose element matches the attack and checks NORMAL defense. Fever
 * passes MAX, so every member counts, and checks RUSH defense. All party data comes from the
 * shared GameWork battle work.
 */
using System.Linq;
using UnityEngine;

namespace MissionBattle.Follower
{
	public class FollowerDamageCalculator
	{
		/// <summary>
		/// ダメージ計算
		/// </summary>
		/// <param name="element"></param>
		/// <param name="shipInfo"></param>
		/// <param name="atkRatio">攻撃率</param>
		/// <returns></returns>
		public static long CalcDamage(Element.ELEMENT element, FollowerBattleShipInfo shipInfo, float atkRatio = 1f)
		{
			// フィーバー中ならフィーバーダメージ計算
			if (FeverGauge.Instance.IsFever())
			{
				return CalcFeverDamage(shipInfo, atkRatio);
			}
			// 通常通り計算
			else
			{
				return CalcNormalDamage(element, shipInfo, atkRatio);
			}
		}

		/// <summary>
		/// ダメージ軽減計算
		/// </summary>
		/// <param name="shipInfo"></param>
		/// <param name="attack"></param>
		/// <param name="damage"></param>
		/// <returns></returns>
		public static float CalcReducedDamage(FollowerBattleShipInfo shipInfo, BaseBattleShipInfo.DEFENSE_TYPE attack, float damage)
		{
			int defense = 0;

			// オールタイプなら
			if (shipInfo.defense_type == BaseBattleShipInfo.DEFENSE_TYPE.ALL)
			{
				defense = shipInfo.defense;
			}
			// オールタイプ以外なら
			else if (shipInfo.defense_type.ToString().Contains(attack.ToString()))
			{
				// Defense applies when the defense type's name contains the attack type's name, so
				// matching is done on enum text rather than on value.
				defense = shipInfo.defense;
			}

			// A negative defense is clamped to 0, so defense can never add damage.
			defense = Mathf.Max(defense, 0);

			// Damage 100 against defense 30 gives 70, and damage 20 against defense 30 gives 1, so
			// a hit never drops below 1.
			return Mathf.Max(damage - defense, 1);
		}

		#region func
		/// <summary>
		/// キャラごとのダメージ計算
		/// </summary>
		/// <param name="element"></param>
		/// <param name="enemy_elem"></param>
		/// <param name="bpd"></param>
		/// <param name="atkRatio"></param>
		/// <returns></returns>
		static float CalcCharaDamage(Element.ELEMENT element, Element.ELEMENT enemy_elem, BattlePartyData bpd, float atkRatio)
		{
			float dmg = 0;
			float force = PartsSkillManager.Instance.Category1(Element.GetElement(bpd.Element));
			float eleDmg = 0;

			// Maps the attack element to the integer stored in party data (RED 1, GREEN 2, BLUE
			// 3). Any other element stays 0 and only passes the check below as MAX.
			int myElement = 0;
			switch (element)
			{
				case Element.ELEMENT.RED:	myElement = 1; break;
				case Element.ELEMENT.GREEN:	myElement = 2; break;
				case Element.ELEMENT.BLUE:	myElement = 3; break;
			}

			// 属性が同じか、全属性（フィーバー中）ならダメージを入れる
			if (bpd.Element == myElement || element == Element.ELEMENT.MAX)
			{
				eleDmg = bpd.TotalAttack * atkRatio * force;
				// With attack 1000, atkRatio 1, force 1, skill coef 1, an advantaged element coef
				// 2 and Category2 of 1, this gives 2000. The cast to long drops any fraction
				// before the value returns to float.
				dmg = (long)(eleDmg * GetSkillCoef(bpd) * GetElementCoef(Element.GetElement(bpd.Element), enemy_elem) * PartsSkillManager.Instance.Category2());
			}

			return dmg;
		}

		/// <summary>
		/// 通常時の計算
		/// </summary>
		/// <param name="element"></param>
		/// <param name="shipInfo"></param>
		/// <param name="atkRatio"></param>
		/// <returns></returns>
		static long CalcNormalDamage(Element.ELEMENT element, FollowerBattleShipInfo shipInfo, float atkRatio)
		{
			float dmg = 0;

			GameWork game_work = GameWork.Instance;
			BattlePartyData[] battle_party_data = game_work.quest_battle_work.battle_party_data;
			int battle_party_length = battle_party_data.Length;

			// 出撃者のデータを取る
			for (int i = 0; i < battle_party_length; ++i)
			{
				BattlePartyData bpd = battle_party_data[i];
				if (bpd == null)
				{
					continue;
				}

				dmg += CalcCharaDamage(element, shipInfo.element, bpd, atkRatio);
			}

			// One matching member with attack 1000 and all coefs 1 gives 1000 + 40 = 1040, then
			// 124.8 after CalcFinalDamage, then 104.8 against defense 20, and finally 104 after
			// the cast.
			dmg += CalcLowestDamage();
			dmg = CalcFinalDamage(dmg);

			dmg = CalcReducedDamage(shipInfo, BaseBattleShipInfo.DEFENSE_TYPE.NORMAL, dmg);

			return (long)dmg;
		}

		/// <summary>
		/// フィーバー時の計算
		/// </summary>
		/// <param name="shipInfo"></param>
		/// <param name="atkRatio"></param>
		/// <returns></returns>
		static long CalcFeverDamage(FollowerBattleShipInfo shipInfo, float atkRatio)
		{
			float dmg = 0;

			GameWork game_work = GameWork.Instance;
			BattlePartyData[] battle_party_data = game_work.quest_battle_work.battle_party_data;
			int battle_party_length = battle_party_data.Length;

			// 出撃者のデータを取る
			for (int i = 0; i < battle_party_length; ++i)
			{
				BattlePartyData bpd = battle_party_data[i];
				if (bpd == null)
				{
					continue;
				}

				// 先に属性を無視して攻撃力の計算を行う
				dmg += CalcCharaDamage(Element.ELEMENT.MAX, shipInfo.element, bpd, atkRatio);
			}

			dmg += CalcLowestDamage();
			dmg = CalcFinalDamage(dmg);

			// Fever damage is checked against RUSH defense, so a ship whose defense type name
			// contains only NORMAL takes fever hits unreduced.
			dmg = CalcReducedDamage(shipInfo, BaseBattleShipInfo.DEFENSE_TYPE.RUSH, dmg);

			return (long)dmg;
		}

		/// <summary>
		/// 加算する最低限のダメージ
		/// </summary>
		/// <returns></returns>
		static float CalcLowestDamage()
		{
			GameWork game_work = GameWork.Instance;
			BattlePartyData[] battle_party_data = game_work.quest_battle_work.battle_party_data;
			int battle_party_length = battle_party_data.Length;
			float dmg = 0;

			// 出撃者のデータを取る
			for (int i = 0; i < battle_party_length; ++i)
			{
				BattlePartyData bpd = battle_party_data[i];
				if (bpd == null)
				{
					continue;
				}

				// Every listed member adds 4% of its total attack, whether or not its element
				// matched.
				dmg += bpd.TotalAttack * 0.04f;
			}

			return dmg;
		}

		/// <summary>
		/// 倍率
		/// </summary>
		/// <param name="dmg"></param>
		/// <returns></returns>
		static float CalcFinalDamage(float dmg)
		{
			// Equals dmg times 0.12, so 1000 becomes 120.
			float final_dmg = (dmg + dmg * 0.2f) * 0.1f;
			return final_dmg;
		}

		#endregion

		#region util
		/// <summary>
		/// 属性倍率を取得
		/// </summary>
		public static float GetElementCoef(Element.ELEMENT self_elem, Element.ELEMENT enemy_elem)
		{
			float coef = 1f;

			if (self_elem == enemy_elem ||
				self_elem == Element.ELEMENT.ALL || self_elem == Element.ELEMENT.MAX)
			{
				return coef;
			}

			// RED beats GREEN, GREEN beats BLUE and BLUE beats RED for 2x. Any other enemy
			// element, including ALL, gives 0.5x, and an unlisted self element asserts and stays
			// 1.
			switch (self_elem)
			{
				case Element.ELEMENT.RED:
					coef = enemy_elem == Element.ELEMENT.GREEN ? 2f : 0.5f;
					break;
				case Element.ELEMENT.GREEN:
					coef = enemy_elem == Element.ELEMENT.BLUE ? 2f : 0.5f;
					break;
				case Element.ELEMENT.BLUE:
					coef = enemy_elem == Element.ELEMENT.RED ? 2f : 0.5f;
					break;
				default:
					DebugUtils.Assert(false);
					break;
			}

			return coef;
		}

		/// <summary>
		/// 属性倍率に対するスキルポイント上昇倍率を取得
		/// </summary>
		public static float GetSkillPointUpCoef(Element.ELEMENT self_elem, Element.ELEMENT enemy_elem)
		{
			float coef = 1f;

			// 同じ属性や相手がオールなら等倍で返す
			if (self_elem == enemy_elem ||
				self_elem == Element.ELEMENT.ALL || self_elem == Element.ELEMENT.MAX)
			{
				return coef;
			}

			// 有利属性ならスキルポイントに倍率を加算
			switch (self_elem)
			{
				case Element.ELEMENT.RED:
					// An advantaged match yields 1.2, and every other enemy element leaves 1.
					coef = enemy_elem == Element.ELEMENT.GREEN ? coef += 0.2f : coef;
					break;
				case Element.ELEMENT.GREEN:
					coef = enemy_elem == Element.ELEMENT.BLUE ? coef += 0.2f : coef;
					break;
				case Element.ELEMENT.BLUE:
					coef = enemy_elem == Element.ELEMENT.RED ? coef += 0.2f : coef;
					break;
				default:
					DebugUtils.Assert(false);
					break;
			}

			return coef;
		}

		/// <summary>
		/// スキルの効果倍率を取得
		/// </summary>
		/// <param name="battle_party_data"></param>
		/// <returns></returns>
		public static float GetSkillCoef(BattlePartyData battle_party_data)
		{
			float coef = 1f;

			QuestSkillManager skill_mng = QuestSkillManager.Instance;
			// 属性攻撃アップ
			if (skill_mng.attack_up.turn > 0)
			{
				// 属性が一致or全属性なら
				if (skill_mng.attack_up.element == Element.GetElement(battle_party_data.Element) ||
					skill_mng.attack_up.element == Element.ELEMENT.ALL)
				{
					// While the attack-up skill has turns left and its element matches or is ALL,
					// its rate replaces the coefficient instead of multiplying it. Otherwise the
					// coefficient stays 1.
					coef = skill_mng.attack_up.rate;
				}
			}

			return coef;
		}
		#endregion
	}
}

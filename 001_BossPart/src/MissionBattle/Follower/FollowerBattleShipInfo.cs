/*
 * Holds boss part status: InitShipStatus fills HP, attack, defense and element for each part, and
 * ChainHeal restores HP.
 */
using UnityEngine;
using MissionBattle.Follower;

/// <summary>
/// 		ボスの情報
/// </summary>
namespace MissionBattle.Follower
{
	/// <summary>
	/// パーツ分離バトルで使うBaseBattleShipInfoの派生クラス
	/// </summary>
	public class FollowerBattleShipInfo : BaseBattleShipInfo
	{
		/// <summary>
		/// Base Awake is not called here; element stays NOTHING until InitShipStatus assigns one.
		/// </summary>
		protected override void Awake ()
		{
			obj_ship = gameObject;
			element = Element.ELEMENT.NOTHING;
		}

		public void InitShipStatus(long _nowHp = 1000, long _maxHp = 1000, long _attack = 100, int _defense = 100, DEFENSE_TYPE _defense_type = DEFENSE_TYPE.ALL, Element.ELEMENT _element = Element.ELEMENT.GREEN)
		{
			now_hp = _nowHp;
			max_hp = _maxHp;
			attack = _attack;
			defense = _defense;
			defense_type = _defense_type;

			//撃破したパーツ数で属性が変わるためパーツごとに変更
			element = _element;
		}

		/// <summary>
		/// HP回復。ゴールド以上ごとに増える。1回当たり最大で5％回復
		/// </summary>
		public void ChainHeal ()
		{
			// Adds 5% of current, not maximum, HP, truncated by the cast: 800 of 1000 becomes 840,
			// 10 becomes 10, and 0 stays 0.
			now_hp = (long)(now_hp + (now_hp * 0.05));
			// Clamp: 990 would become 1039, so it is cut back to 1000.
			if (now_hp > max_hp)
				now_hp = max_hp;
		}
	}
}

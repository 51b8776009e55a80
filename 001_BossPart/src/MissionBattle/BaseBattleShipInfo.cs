/*
 * Holds a ship's battle stats (attack, which is 400 until set, defense, element and which attack
 * kinds the defense covers) on top of the base battle-ship fields. The BaseBattleShipInfo overload
 * of CopyData copies all of these. The BattleShipInfo overload copies only the name, HP and object
 * references, and leaves attack, defense, element and defense type as they were.
 */
using MissionBattle;

namespace MissionBattle
{
	public class BaseBattleShipInfo : BattleShipBaseScript
	{
		public enum DEFENSE_TYPE{
			ALL,
			NORMAL,
			RUSH,
			SKILL,
			NORMAL_RUSH,
			NORMAL_SKILL,
			RUSH_SKILL,
		}

		public long attack = 400;
		public int defense;
		public Element.ELEMENT element;
		public BaseBattleShipInfo.DEFENSE_TYPE defense_type;

		public void CopyData(BaseBattleShipInfo copyObj){
			user_name = copyObj.user_name;
			now_hp = copyObj.now_hp;
			max_hp = copyObj.max_hp;
			attack = copyObj.attack;
			defense = copyObj.defense;
			defense_type = copyObj.defense_type;
			obj_ship = copyObj.obj_ship;
			hit_obj = copyObj.hit_obj;
			bounds = copyObj.bounds;
			element = copyObj.element;
			defense_type = copyObj.defense_type;
		}

		public void CopyData(BattleShipInfo copyObj){
			user_name = copyObj.user_name;
			now_hp = copyObj.now_hp;
			max_hp = copyObj.max_hp;
			obj_ship = copyObj.obj_ship;
			hit_obj = copyObj.hit_obj;
			bounds = copyObj.bounds;
		}

		void OnDestroy() {
		}
	}
}

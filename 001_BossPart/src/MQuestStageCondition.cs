/*
 * Holds one stage condition row and tests whether the player's ships or characters meet it. Fields
 * are filled by reflection from a SQLite query or a dictionary, matching each selected column to a
 * private field. The parameterless CheckCondition counts across all of the user's ships or
 * characters. The TUserShip overload tests one ship and the characters on it. Both overloads pass
 * each candidate value through CheckValue, which applies the stored comparison against value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// ステージ条件情報
public class MQuestStageCondition : BaseMasterModel {
	public static readonly string TABLE_NAME = "m_quest_stage_condition";
	public static readonly string PRIMARY_KEY = "stage_id";
	public static readonly string SELECT_COLUMN =
		"stage_id,condition_no,type,condition,value,count,description";
		
	public static readonly string QUERY = string.Format("SELECT {0} FROM {1}", SELECT_COLUMN, TABLE_NAME);
	
	// 条件の種類(10未満は船、10以上はキャラ)
	public enum TYPE {
		SHIP = 1,
		SHIP_RARITY = 2,
		CHAR = 10,
		CHAR_RARITY = 11,
		CHAR_ELEMENT = 12,
	}

	// 値の比べ方
	public enum CONDITION {
		EQUAL = 0,
		NOT_EQUAL = 1,
		GEATER = 2,
		LESS = 3,
	}

	private int stage_id = default(int);
	public int StageId { get { return stage_id; } }

	private int condition_no = default(int);
	public int ConditionNo { get { return condition_no; } }
	
	private int type = default(int);
	public int Type { get { return type; } }
	
	private int condition = default(int);
	public int Condition { get { return condition; } }
	
	private int value = default(int);
	public int Value { get { return value; } }
	
	private int count = default(int);
	public int Count { get { return count; } }
	
	private string description = default(string);
	public string Description { get { return description; } }

	private string[] column_names = SELECT_COLUMN.Split(',');
	
	public MQuestStageCondition() {}
	public MQuestStageCondition(SQLiteQuery qr) : base(qr) {}
	
	// ステージデータのセット
	public MQuestStageCondition(Dictionary<string, System.Object> data){
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			// The dictionary indexer throws if data lacks any selected column.
			SetValueForMember(column, data[column], info);
		}
	}
	
	// SQLから情報をセットする
	public override void LoadSQLData(SQLiteQuery qr) {
		foreach(string column in column_names){
			FieldInfo info = GetType().GetField(column, BindingFlags.Instance | BindingFlags.NonPublic);
			SetSQLData(qr, column, info);
		}
	}
	
	// IDが同じかどうか
	public override bool CheckId(int id){
		// Matches on stage_id, so a lookup by a stage's id finds the condition for that stage.
		return stage_id == id;
	}
	
	// 条件を達成しているかどうか
	public bool CheckCondition()
	{
		bool result_pre = false;  // 前判定
		bool result_post = false; // 条件判定

		int own_count = 0;
		// Ship types (below 10) pass if at least one ship matches; count is not used for them.
		if(type < 10) {
			Dictionary<int,TUserShip> ships = BaseSingleton<UserDataManager>.Instance.UserShips;
			switch(type) {
			case (int)TYPE.SHIP:
				own_count = (from pair in ships where CheckValue(pair.Value.ShipId) select pair).Count();
				result_pre = own_count > 0;
				break;
			case (int)TYPE.SHIP_RARITY:
				own_count = (from pair in ships where CheckValue(pair.Value.Rarity) select pair).Count();
				result_pre = own_count > 0;
				break;
			}
		}
		else{
			Dictionary<int,TUserChar> chars = BaseSingleton<UserDataManager>.Instance.UserChars;
			switch(type){
			case (int)TYPE.CHAR:
				own_count = (from pair in chars where CheckValue(pair.Value.CharId) select pair).Count();
				// Character types need at least count matches. For example, CHAR_RARITY with
				// GEATER, value 4 and count 3 passes with three characters of rarity 4 or more. A
				// count of 0 always passes.
				result_post = own_count >= count;
				break;
			case (int)TYPE.CHAR_RARITY:
				own_count = (from pair in chars where CheckValue(pair.Value.Rarity) select pair).Count();
				result_post = own_count >= count;
				break;
			case (int)TYPE.CHAR_ELEMENT:
				own_count = (from pair in chars where CheckValue(pair.Value.Element) select pair).Count();
				result_post = own_count >= count;
				break;
			}
		}
		
		
		
		// A type number with no matching case leaves both flags false, so the condition fails.
		return result_pre || result_post;
	}
	
	// 指定の船をもっているかどうか
	public bool CheckCondition(TUserShip ship){
		bool result_pre = false;	// 前判定
		bool result_post = false;	// 条件判定

		int own_count = 0;
		if(type < 10) {
			switch(type) {
			case (int)TYPE.SHIP:
				// Only this ship's own id or rarity is tested.
				result_pre = CheckValue (ship.ShipId);
				break;
			case (int)TYPE.SHIP_RARITY:
				result_pre = CheckValue (ship.Rarity);
				break;
			}
		}
		else{
			// Character types count only the characters held by the given ship.
			Dictionary<int,TUserChar> chars = ship.UserChars;
			switch(type){
			case (int)TYPE.CHAR:
				own_count = (from pair in chars where CheckValue(pair.Value.CharId) select pair).Count();
				result_post = own_count >= count;
				break;
			case (int)TYPE.CHAR_RARITY:
				own_count = (from pair in chars where CheckValue(pair.Value.Rarity) select pair).Count();
				result_post = own_count >= count;
				break;
			case (int)TYPE.CHAR_ELEMENT:
				own_count = (from pair in chars where CheckValue(pair.Value.Element) select pair).Count();
				result_post = own_count >= count;
				break;
			}
		}
		
		return result_pre || result_post;
	}
	
	// 値のチェック
	private bool CheckValue(int data)
	{
		// GEATER and LESS include equality, so GEATER with value 4 accepts 4 and above.
		switch ((CONDITION)Condition)
		{
			case CONDITION.EQUAL:
				return data == value;
			case CONDITION.NOT_EQUAL:
				return data != value;
			case CONDITION.GEATER:
				return data >= value;
			case CONDITION.LESS:
				return data <= value;
		}
		// Any other condition number throws, but only when at least one item is tested. With no
		// ships or characters the count is simply 0.
		throw new UnityException("condition value ");
	}
}

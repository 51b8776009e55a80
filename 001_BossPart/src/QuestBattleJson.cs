/*
 * Turns a parsed quest battle JSON dictionary into quest battle state on the GameWork singleton.
 * ParseFromJson reads the header values and clears the old phases and enemy ships. It then adds
 * one BattleShipInfo per enemy entry and records each entry key's list position, and fills stage,
 * phases, party, player and area in that order. Phases refer to enemies through that key-to-index
 * table. The player's HP and attack are summed from party data, so SetPartyInfo must run before
 * SetPlayerInfo. Numbers arrive as strings and go through int.Parse, so a non-numeric value
 * throws.
 */
using System.Collections.Generic;
using System.Collections;
// 関数と構造体の定義のみ

public class QuestBattleJson
{
	private static Dictionary<string, int> ship_index_table;
	/// <summary>
	/// Falls back to default_value only when the key is absent; a value that is present must be a
	/// numeric string, or the cast or the parse throws.
	/// </summary>
	int JsonParseInt( Dictionary<string, object> json_obj, string key, int default_value = 0 )
	{
		if ( json_obj.ContainsKey ( key ) ) {
			string val = (string)json_obj[ key ];
			return int.Parse ( val );
		}

		return default_value;
	}

	public void ParseFromJson( Dictionary<string, object> json_obj )
	{
		GameWork gw = BaseSingleton<GameWork> .Instance;
		gw.quest_battle_work.quest_name = (string)json_obj[ "quest" ];
		gw.quest_battle_work.stage_name = (string)json_obj[ "stage" ];

		string tutorial_tyep_str = (string)json_obj[ "tutorial_type" ];
		gw.quest_battle_work.tutorial_type = ( QuestBattleWork.TUTORIAL_TYPE )int.Parse( tutorial_tyep_str );

		string crystal_str = (string)json_obj[ "crystal" ];
		gw.quest_battle_work.crystal_num = int.Parse ( crystal_str );

		// Both lists are cleared first, so parsing again replaces the previous battle instead of
		// adding to it.
		gw.quest_battle_work.battle_phase_list.Clear();
		gw.ClearQuestEnemyShipList();

		// 時間制限
		string timer_str = (string)json_obj[ "attack_timer" ];
		gw.quest_battle_work.attack_timer = int.Parse ( timer_str );

		// --------------------------- SHIP_INFO
		// 敵船情報をリストにまとめて取得
		Dictionary<string, object> enemy_json = (Dictionary<string, object>)json_obj[ "enemy" ];
		// Maps each enemy key to its index in enemy_ship_list, following key enumeration order;
		// for example, the third key seen maps to 2.
		var enemy_hash = new Hashtable ();
		int enemy_index = 0;

		foreach ( var key in enemy_json.Keys ) {
			var json_object = (Dictionary<string, object>)enemy_json[ key ];
			// Every enemy gets its own component on the GameWork object; UpdateBattleShipInfo
			// fills it from the entry and returns the instance that is stored.
			BattleShipInfo battle_ship_info = gw.gameObject.AddComponent<BattleShipInfo>();
			var common_ship_info = new CommonShipData ( json_object );
			battle_ship_info = common_ship_info.UpdateBattleShipInfo ( battle_ship_info );

			gw.quest_battle_work.enemy_ship_list.Add ( battle_ship_info );
			enemy_hash.Add ( key, enemy_index );
			++enemy_index;
		}

		// Phases need enemy_hash, and the player totals need the party data set just before them.
		SetStageInfo( json_obj );
		SetPhaseInfo( json_obj, enemy_hash );
		SetPartyInfo( json_obj );
		SetPlayerInfo( json_obj );
		SetAreaInfo( json_obj );	// 海が相手か空間相手かで使うものが変わるので設定

		return;
	}

	private void SetStageInfo( Dictionary<string, object> json_obj )
	{
	}

	// 1フェーズ分の情報を取得
	private void SetPhaseInfo( Dictionary<string, object> json_obj, Hashtable ship_hash )
	{
		GameWork gw = BaseSingleton<GameWork> .Instance;
		List<object> phase_info = (List<object>)json_obj[ "phase_info" ];
		gw.quest_battle_work.battle_phase_list.Clear();

		// Each element of phase_info becomes one BattlePhase, kept in array order.
		for ( int phase_index = 0; phase_index < phase_info.Count; phase_index++ ) {
			Dictionary<string, object> phase = (Dictionary<string, object>)phase_info[ phase_index ];
			string is_boss_flug_str = (string)phase[ "is_boss" ];
			bool is_boss = false;

			// Only the exact string "1" marks a boss phase; any other value means a normal phase.
			if ( is_boss_flug_str == "1" ) {
				is_boss = true;
			}

			// 敵の数
			string ship_num_str = (string)phase[ "ship_num" ];
			int ship_num = int.Parse ( ship_num_str );

			List<EnemyShipInfo> phase_enemy_info = new List<EnemyShipInfo>();

			// A phase stores its ships under the string keys "0" to "ship_num-1"; with ship_num 3
			// the keys are "0", "1" and "2".
			for ( int i = 0; i < ship_num; i++ ) {
				string index_str = i.ToString();
				Dictionary<string, object> enemy_info = (Dictionary<string, object>)phase[index_str];

				EnemyShipInfo enemy_ship_info = new EnemyShipInfo();
				// 敵情報は生成した順にIDを振っていく
				string enemy_id = (string)enemy_info[ "id" ];
				// The id must be one of the keys of the enemy section, since its index comes from
				// the table built in ParseFromJson.
				int enemy_index = (int)ship_hash[ enemy_id ];
				enemy_ship_info.ship_index = enemy_index;

				string element_str = (string)enemy_info[ "element" ];
				Element.ELEMENT[] element_type = new Element.ELEMENT[]
                        {
                            Element.ELEMENT.NOTHING, Element.ELEMENT.RED,
                            Element.ELEMENT.GREEN, Element.ELEMENT.BLUE
                        };

				// Element codes 0 to 3 map to NOTHING, RED, GREEN and BLUE; any other code is
				// outside the array and throws.
				enemy_ship_info.element = element_type [ int.Parse ( element_str ) ];

				string hp_str = (string)enemy_info[ "hp" ];
				string attack_str = (string)enemy_info[ "attack" ];
				string defense_str = (string)enemy_info[ "defense" ];
				string current_hp = (string)enemy_info[ "current_hp" ];
				string score = (string)enemy_info[ "score" ];
				
				// Jsonにdefense_typeがなければ装甲で処理する
				string defense_type_str = enemy_info.ContainsKey( "defense_type" ) 
						? (string)enemy_info[ "defense_type" ]
						: "0";

				enemy_ship_info.now_hp = int.Parse ( current_hp );
				enemy_ship_info.max_hp = int.Parse ( hp_str );
				enemy_ship_info.attack = int.Parse ( attack_str );
				enemy_ship_info.defense = int.Parse ( defense_str );
				enemy_ship_info.score = int.Parse ( score );
				// The numeric code is converted into the enum through Enum.ToObject; a missing
				// field gives code 0.
				enemy_ship_info.defense_type = (EnemyShipInfo.DEFENSE_TYPE)System.Enum.ToObject( typeof( EnemyShipInfo.DEFENSE_TYPE ), int.Parse( defense_type_str ) );				
				// In a boss phase only ship 0 is marked as the boss, and the ships after it stay
				// normal.
				enemy_ship_info.is_boss = ( i == 0 )? is_boss: false;

				// 攻撃に関わるパラメータをここで設定する
				EnemyShipAiBase.AttackTurnInfo attackTurnInfo = enemy_ship_info.attack_turn_info;
				attackTurnInfo.first_attack_turn  = JsonParseInt ( enemy_info, "first_attack_turn", 0 );
				attackTurnInfo.attack_turn        = JsonParseInt ( enemy_info, "attack_turn", 0 );
				attackTurnInfo.now_attack_turn    = attackTurnInfo.first_attack_turn;
				attackTurnInfo.attack_interval    = JsonParseInt ( enemy_info, "attack_interval", 0 );
				attackTurnInfo.attack_rate        = JsonParseInt ( enemy_info, "attack_rate", 0 );

				var attack_speed = JsonParseInt ( enemy_info, "disturbance_atk_speed", 0 );
				// Read as a percentage: 150 gives 1.5f, 50 gives 0.5f, and 0, a negative value or
				// a missing field gives 1.0f.
				attackTurnInfo.attack_speed   = ( attack_speed <= 0 ? 1.0f : attack_speed * 0.01f );	// パーセンテージで管理

				phase_enemy_info.Add ( enemy_ship_info );
			}

			// 各フェーズ情報
			BattlePhase battle_phase = new BattlePhase(
					BattlePhase.AI_TYPE.STAY,
					BattlePhase.APPEAR_TYPE.NORMAL_RIGHT,
					0.5f,
					phase_enemy_info.ToArray(),
					is_boss
			);

			// The drop key must be present; a null value skips the reward part.
			Dictionary<string, object> drop_json = (Dictionary<string, object>)phase[ "drop" ];
			if ( null != drop_json ) {
				DebugUtils.Log( "drop" );

				// Ranks "1", "2" and "3" each set a count of one on the wood, silver or gold box;
				// any other rank hits the assert.
				string drop_rank = (string)drop_json[ "rank" ];
				string num_str = "1";

				// box数をフェーズ情報に紐づける
				switch ( drop_rank ) {
				case "1":
					battle_phase.wood_box =  int.Parse ( num_str );
					break;

				case "2":
					battle_phase.silver_box =  int.Parse ( num_str );
					break;

				case "3":
					battle_phase.gold_box=  int.Parse ( num_str );
					break;

				default:
					DebugUtils.Assert ( false );
					break;
				}
			}

			//雑魚勧誘情報
			if( is_boss && phase.ContainsKey( "lesserEnemy" ) && typeof(IDictionary) .IsAssignableFrom( phase["lesserEnemy"].GetType() ) && ( (Dictionary<string, object>)phase["lesserEnemy"] ).Count > 0 ) {
				// Reached only in a boss phase whose lesserEnemy value is a non-empty dictionary.
				Dictionary<string, object> json = (Dictionary<string, object>)phase["lesserEnemy"];

				string enemy_enter = json["enemy_enter_condition"].ToString();
				string enemy_revive = json["enemy_revive_condition"].ToString();
				string battle_end = json["battle_end_condition"].ToString();
				// Missing revive fields become empty strings, and the length checks below treat
				// them as not set.
				string Id2_revive_turn = json.ContainsKey( "enemy_id2_revive_turn" )? json["enemy_id2_revive_turn"].ToString() : string.Empty;
				string Id2_revive_cnt = json.ContainsKey( "enemy_id2_revive_cnt" )? json["enemy_id2_revive_cnt"].ToString() : string.Empty;
				string Id3_revive_turn = json.ContainsKey( "enemy_id3_revive_turn" )? json["enemy_id3_revive_turn"].ToString() : string.Empty;
				string Id3_revive_cnt = json.ContainsKey( "enemy_id3_revive_cnt" )? json["enemy_id3_revive_cnt"].ToString() : string.Empty;

				battle_phase.enemy_enter_condition = int.Parse( enemy_enter );
				battle_phase.enemy_revive_condition = int.Parse( enemy_revive );
				battle_phase.battle_end_condition = int.Parse( battle_end );

				// Ship 1 takes the second revive settings when the phase has at least two ships
				// and both values are present; only this branch sets has_lesser_enemies.
				if ( 1 < battle_phase.enemy_ship_info.Length && !string.IsNullOrEmpty( Id2_revive_cnt ) && !string.IsNullOrEmpty( Id2_revive_turn ) ) {
					EnemyShipInfo enemyInfo = battle_phase.enemy_ship_info[1];
					enemyInfo.revive_time = int.Parse( Id2_revive_turn );
					enemyInfo.revive_cnt = int.Parse( Id2_revive_cnt );
					battle_phase.has_lesser_enemies = true;
				}

				// Ship 2 takes the third revive settings only when there are three or more ships,
				// and this branch leaves the flag as it is.
				if ( 2 < battle_phase.enemy_ship_info.Length && !string.IsNullOrEmpty( Id3_revive_cnt ) && !string.IsNullOrEmpty( Id3_revive_turn ) ) {
					EnemyShipInfo enemyInfo = battle_phase.enemy_ship_info[2];
					enemyInfo.revive_time = int.Parse( Id3_revive_turn );
					enemyInfo.revive_cnt = int.Parse( Id3_revive_cnt );
				}
			}

			if ( phase.ContainsKey( "drop_addition" ) ) {
				var addition = phase["drop_addition"] as Dictionary<string, object>;
				// The as-cast gives null when drop_addition is not a dictionary, and then the
				// addition is skipped.
				if ( null != addition ) {
					// 辞書が存在する時点で追加報酬ありにする
					battle_phase.hasAddition = ( addition.Count > 0 );

					if ( addition.ContainsKey( "rank" ) ) {
						battle_phase.addDropBoxType = addition.GetObject<int>( "rank" );
					}
				}
			}

			gw.quest_battle_work.battle_phase_list.Add ( battle_phase );
		}
	}

	/// <summary>
	/// Party data is cleared even when the JSON has no party, so no earlier party carries over.
	/// </summary>
	private void SetPartyInfo( Dictionary<string, object> json_obj )
	{
		GameWork gw = BaseSingleton<GameWork> .Instance;
		gw.ClearQuestBattlePartyData();

		if ( !json_obj.ContainsKey( "party" ) ) {
			return;
		}

		Dictionary<string, object> json_party = (Dictionary<string, object>)json_obj[ "party" ];

		foreach ( var key in json_party.Keys ) {
			var party_data = (Dictionary<string, object>)json_party[ key ];
			BattlePartyData battle_party_data = new BattlePartyData ( party_data );

			int party_index = int.Parse ( key );
			// Party keys start at 1, so key "1" fills slot 0 and key "3" fills slot 2.
			gw.quest_battle_work.battle_party_data[ party_index - 1 ] = battle_party_data;
		}
	}

	/// <summary>
	/// Rebuilds parts_skill_info_list from the skill array, one PartsSkillInfo per element, in
	/// array order.
	/// </summary>
	private void SetMyShipSkill( Dictionary<string, object> json_obj )
	{
		List<object> json_skill = (List<object>)json_obj[ "skill" ];

		GameWork gw = BaseSingleton<GameWork> .Instance;
		gw.quest_battle_work.parts_skill_info_list.Clear();
		PartsSkillInfo parts_skill_info = null;

		for ( int i = 0; i < json_skill.Count; i++ ) {
			// json上では0からスタート
			var skill_data = (Dictionary<string, object>)json_skill[ i ];
			parts_skill_info = new PartsSkillInfo();
			parts_skill_info.ParseJson ( skill_data );
			gw.quest_battle_work.parts_skill_info_list.Add ( parts_skill_info );
		}

		return;
	}

	private void SetPlayerInfo( Dictionary<string, object> json_obj )
	{
		GameWork gw = BaseSingleton<GameWork> .Instance;

		// 前ワークから攻撃力を引き継ぐので、性能情報はここでClearする必要あり
		gw.my_ship_info.ClearPrefabPartsName();
		var my_ship = (Dictionary<string, object>)json_obj[ "myShip" ];
		var common_ship_info = new CommonShipData( my_ship );
		// UpdateBattleShipInfo fills my_ship_info from myShip and returns the instance that is
		// stored back.
		gw.my_ship_info = common_ship_info.UpdateBattleShipInfo ( gw.my_ship_info );

		// 自船スキルの更新
		SetMyShipSkill ( my_ship );

		// Sums go into long; empty party slots are skipped, so with no party the totals stay 0.
		long total_hp = 0;
		long total_attack = 0;

		for ( int party_index = 0; party_index < gw.quest_battle_work.battle_party_data.Length; ++party_index ) {
			BattlePartyData party_data = gw.quest_battle_work.battle_party_data[party_index];					
			

			if ( party_data != null ) {									
				total_hp += party_data.TotalHP;
				total_attack += party_data.TotalAttack;
			}
		}

		// Current HP and maximum HP both get the party total, so the player begins the battle at
		// full health.
		gw.my_ship_info.now_hp = total_hp;
		gw.my_ship_info.max_hp = total_hp;
		gw.quest_battle_work.player_ship_info.attack = total_attack;
	}

	/// <summary>
	/// The background is parsed as an integer, while the sky and cloud paths are copied as strings.
	/// </summary>
	private void SetAreaInfo( Dictionary<string, object> json_obj )
	{
		GameWork gw = BaseSingleton<GameWork>.Instance;

		var area_info = (Dictionary<string, object>)json_obj[ "area_info" ];
		AreaInfo info = gw.quest_battle_work.area_info;

		string bg_str = (string)area_info[ "background" ];
		string sky_str = (string)area_info[ "sky_path" ];
		string cloud_str = (string)area_info[ "cloud_path" ];

		info.background = int.Parse ( bg_str );
		info.sky_path = sky_str;
		info.cloud_path = cloud_str;
	}
}

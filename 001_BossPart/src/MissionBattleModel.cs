/*
 * Holds one mission battle's data, filled by SetData from a parsed dictionary: IDs and counters,
 * enemy ship parts by key, follower and boss phases, the player ship and its skills, five party
 * slots with summed HP and attack, and stage and mission info. The lists and the enemy dictionary
 * are created with the object and only appended to, so SetData expects a fresh instance. Clear
 * releases the party slots and leaves battle_party_data null.
 */
using UnityEngine;
using System.Collections.Generic;



public class MissionBattleModel {


	// Crystal の所持量
	public int crystal {
		get ;
		set;
	}

	// 現在のフェーズ
	//
	public int phase_num {
		get ;
		private set;
	}

	// クエストが始まった時間
	//
	public long quest_start_time {
		get ;
		private set;
	}

	// 遷移するシーンをあらわす文字列
	//
	public string next_scene {
		get ;
		private set;
	}
	
	// データバージョン
	//
	public int data_version {
		get ;
		private set;
	}
	
	// チュートリアル種別
	//
	public int tutorial_type {
		get ;
		private set;
	}
	
	// プレイ ID
	//
	public int play_id {
		get ;
		private set;
	}
	
	// 空間の ID
	//
	public int space_id {
		get ;
		private set;
	}
	
	// ミッションの ID
	//
	public int mission_id {
		get ;
		private set;
	}
	
	// ステージの ID
	//
	public int stage_id {
		get ;
		private set;
	}
	
	// パーティの総HP
	//
	public long hp {
		get ;
		private set;
	}
	
	// パーティの総攻撃力
	//
	public long atatck {
		get ;
		private set;
	}
	
	// フォロワーパートがあるかどうか
	//
	public bool ExistFollowerPart {
		get ;
		private set;
	}
	
	// ボスパートがあるかどうか
	public bool ExistBpssPart {
		get ;
		private set;
	}

	/// <summary>
	/// The phase is an index into follower_phase_list, which holds only phases that had enemies, so
	/// it can differ from the position in the source data; an index past the end throws.
	/// </summary>
	public List<FollowerEnemyInfo> FollowerEnemies(int phase) {
		return follower_phase_list[phase].enemy_list;
	}

	// フォロワーの敵の数
	//
	public int FollowerEnemyCount	{
		// Sums EnemyCount over the kept phases, and gives 0 whenever no follower part exists.
		get {
			if (ExistFollowerPart) {
				int enemyCount = 0;
				foreach(FollowerPhaseInfo info in follower_phase_list) {
					enemyCount += info.EnemyCount;
				}
				return enemyCount;
			} else {
				return 0;
			}
		}
	}
		
	// 敵の機体の情報
	public Dictionary<string, CommonShipData> enemy_ship_parts_dic  = new Dictionary<string, CommonShipData>();
	
	// 主人公の機体の情報
	public CommonShipData my_ship_parts = new CommonShipData();
	
	// 機体から使える技の情報
	public List<PartsSkillInfo> my_ship_skill_list = new List<PartsSkillInfo>();
	
	// フォロワー敵情報 フェーズごと
	public List<FollowerPhaseInfo> follower_phase_list = new List<FollowerPhaseInfo>();
	
	// ボス敵情報フェーズごと
	public List<BossPhaseInfo> boss_phase_list = new List<BossPhaseInfo>();
	
	// パーティ情報
	public BattlePartyData[] battle_party_data = new BattlePartyData[5];
    
    // 任務情報
    public StageInfo stage_info = new StageInfo();

    // 要請情報
    public MissionInfo mission_info = new MissionInfo();
    
	/// <summary>
	/// The "enemy", "myShip", "party" and "stage_info" sections are read without a ContainsKey
	/// check. The follower, boss, skill and mission sections are read only when their key exists.
	/// </summary>
	public void SetData(Dictionary<string, object> json){

		crystal = DictionaryExtension.GetObject<int>(json, "crystal", false);
		phase_num = DictionaryExtension.GetObject<int>(json, "phase_num", false);
		quest_start_time = DictionaryExtension.GetObject<long>(json, "quest_start_time", false);
		next_scene = DictionaryExtension.GetObject<string>(json, "next_scene", false);
		data_version = DictionaryExtension.GetObject<int>(json, "data_version", false);
		play_id  = DictionaryExtension.GetObject<int>(json, "play_id", false);
		tutorial_type = DictionaryExtension.GetObject<int>(json, "tutorial_type", false);
		
		
		space_id = DictionaryExtension.GetObject<int>(json, "space_id", false);
		mission_id = DictionaryExtension.GetObject<int>(json, "mission_id", false);
		stage_id = DictionaryExtension.GetObject<int>(json, "stage_id", false);

		var enemy_json = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "enemy", true);
		foreach(var enemy_key in enemy_json.Keys) {		
			Dictionary<string, object> cParts = (Dictionary<string, object>) enemy_json[enemy_key];

			CommonShipData commonParts = new CommonShipData(cParts);
			// Dictionary.Add throws on a repeated key, so each enemy key can be added once per
			// model.
			enemy_ship_parts_dic.Add(enemy_key, commonParts);
		}
        
		// フォロワー情報
		ExistFollowerPart = false;
		if (json.ContainsKey("follower_phase_info")) {
			List<object> follower_json = DictionaryExtension.GetObject<List<object>>(json, "follower_phase_info", true);
			
			if (follower_json.Count > 0) {
				for(int i=0; i<follower_json.Count; i++){
					FollowerPhaseInfo phase_info = new FollowerPhaseInfo();
					phase_info.SetInfo((Dictionary<string, object>)follower_json[i]);
					
					// Phases with no enemies are logged and dropped, so later phases shift down:
					// source phases with 3, 0 and 2 enemies become a two-entry list.
					if(phase_info.enemy_list.Count > 0) {
						follower_phase_list.Add(phase_info);
					} else {
						DebugUtils.LogError("key:"+ i +" FollowerPhaseInfo.enemy_list = 0");
					}
				}
				if (follower_phase_list.Count > 0) {
					// Set only when at least one phase passed the filter; an empty list, or one
					// whose phases were all empty, leaves it false.
					ExistFollowerPart = true;
				}
			} else {
				ExistFollowerPart = false;
			}
		}
		
		//ボス情報
		ExistBpssPart = false;
		if (json.ContainsKey("boss_phase_info")) {
			List<object> boss_json = DictionaryExtension.GetObject<List<object>>(json, "boss_phase_info", true);
			
			for(int i=0; i<boss_json.Count; i++){
				BossPhaseInfo boss_info = new BossPhaseInfo();
				boss_info.SetInfo((Dictionary<string, object>)boss_json[i]);
				// Boss phases are kept without any enemy-count filter.
				boss_phase_list.Add(boss_info);
			}
			if (boss_phase_list.Count > 0) {
				ExistBpssPart = true;
			}
		}
		
		// 自機の情報
		Dictionary<string, object> m_json = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "myShip", true);
		
		my_ship_parts = new CommonShipData(m_json);
		
		// 自機から使えるスキルの情報
		if (m_json.ContainsKey("skill")) {
			List<object> skill_json = DictionaryExtension.GetObject<List<object>>(m_json, "skill", true);
			
			for(int i=0; i<skill_json.Count; i++){
				
				PartsSkillInfo skill_info= new PartsSkillInfo();
				skill_info.ParseJson((Dictionary<string, object>)skill_json[i]);
				my_ship_skill_list.Add(skill_info);
			}
		}
		
		///パーティ情報
		long total_hp = 0;
		long total_attack = 0;
		
		Dictionary<string, object> p_json = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "party", true);
		// Party slots come from keys "1" to "5" and map to indices 0 to 4, and a missing key
		// leaves its slot null. Example: with keys "1" and "3", slots 0 and 2 are filled and hp is
		// the sum of those two TotalHP values.
		for (int a_index = 1; a_index <= 5; a_index++) {
			string move_index_str = a_index.ToString();
			
			// 後ろの方の空きは null でいいようにしておく
			if (p_json.ContainsKey(move_index_str)) {
				Dictionary<string, object> p_p_json = (Dictionary<string, object>) p_json[move_index_str];
				
				BattlePartyData p_data = new BattlePartyData(p_p_json);
				
				// Converts the key back to a zero-based slot: key "4" goes to index 3.
				int sub_int = int.Parse(move_index_str) - 1;
				battle_party_data[sub_int] =  p_data;
				
				// hp です
				total_hp +=  p_data.TotalHP;
				
				total_attack += p_data.TotalAttack;
				
			} else {
				int sub_int =  int.Parse(move_index_str) - 1;
				battle_party_data[sub_int] =  null;
			}
		}
		hp = total_hp;
		atatck = total_attack;
		
		// ┣ ステージ情報を取得
		var stageInfoArray = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "stage_info", true);
		// MissionAutoManager later reads this stage info's auto_flg to decide whether auto play is
		// allowed.
		stage_info.SetInfo( stageInfoArray );
		
		// ┣ 要請情報を取得 （要請情報はイベント要素なので、検証環境商品環境ともに取得できるとは限らない）
		if(json.ContainsKey("mission_info"))
		{
			// Mission info is optional, so without the key the default MissionInfo created with
			// the model stays in place.
			var missionInfoArray = DictionaryExtension.GetObject<Dictionary<string, object>>(json, "mission_info", true);
            mission_info.SetInfo( missionInfoArray );
		}
	}
	
	public void Clear() {
		// Nulls each slot and then drops the array itself, so any later read of battle_party_data
		// on this model gets null.
		for(int i=0; i < battle_party_data.Length; i++) {
			battle_party_data[i] = null;
		}
		battle_party_data = null;
	}
}

/*
 * A singleton that turns a parsed mission battle payload into runtime battle data. Set parses a
 * new MissionBattleModel and assigns it. LoadData then fills the follower stage model and turns
 * the boss phases into BattlePhase objects plus BossBattleShipInfo components added to this
 * GameObject. Coroutines fetch payloads from streaming assets or from a server chosen through
 * PlayerPrefs. ClearWork destroys the added components and resets the models for the next battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using MissionBattle.Follower;


public class MissionBattleWork : BaseSingleton<MissionBattleWork> 
{
	/**
	 * TUTORIAL_TYPE
	 */
	public enum TUTORIAL_TYPE {
	NORMAL 		= 0, // 通常
	SCENE_1 	= 1, // チュートリアルシーン１
	SCENE_2 	= 2, // チュートリアルシーン２
	TRIAL   	= 3, // 体験版
	}

	// battle_end_condition values of a battle phase.
	public static class MISSION_STAGE_BATTLE_END {
		public const int DEFEAT_ALL_BOSS = 2; // 完全殲滅
	}

	protected override void Awake()
    {
	    base.Awake();
    }


	public TUTORIAL_TYPE tutorial_type;


	public PartyListModel.PartyData partyData;



	// 以下はボス戦限定

	private MissionBattleModel model;
	/// <summary>
	/// Created on first read, so callers never see null; Set replaces it with a freshly parsed
	/// model.
	/// </summary>
	public MissionBattleModel Model {
		get {
			if (this.model == null) {
				this.model = new MissionBattleModel();	
			}
			return model;
		}
		private set {
			this.model = value;
		}
	} 

	private MissionEndModel endModel;
	public MissionEndModel EndModel {
		get {
			if (this.endModel == null) {
				this.endModel = new MissionEndModel();	
			}
			return endModel;
		}
		private set {
			this.endModel = value;
		}
	}
	

	private FollowerStageData stageModel;
	/// <summary>
	/// Created on first read like Model; the follower loaders replace it with a new instance filled
	/// from their file.
	/// </summary>
	public FollowerStageData StageModel {
		get {
			if (this.stageModel == null) {
				this.stageModel = new FollowerStageData();	
			}
			return stageModel;
		}
		private set {
			this.stageModel = value;
		}
	}



	private bool isLoaded = false;
	/// <summary>
	/// True once Set has run LoadData; ClearWork sets it back to false.
	/// </summary>
	public bool ModelLoadComplete {
		get {
			return isLoaded;
		}
	}

  public string space_id = string.Empty;
  public string mission_id = string.Empty;
  public string stage_id = string.Empty;
  public string party_id = string.Empty;

  public MapViewModel.MissionData mission_data = new MapViewModel.MissionData();
  
  public string user_boss_id = string.Empty;
	
	public BossPart.BossBattleShipInfo boss_my_ship_info;
	public BossPart.BossBattleShipInfo boss_rival_ship_info;
	public List<BossPart.BossBattleShipInfo> boss_enemy_ship_list = new List<BossPart.BossBattleShipInfo>(); // ボス戦情報 複数
	public List<BattlePhase> boss_battle_phase_list  = new List<BattlePhase>(); // ボス戦フェーズ情報

	/// <summary>
	/// Parsing finishes before the model is assigned, so if SetData throws, the previous model
	/// stays. LoadData must come after the assignment because it reads the model through both Model
	/// and this.model.
	/// </summary>
	public void Set(Dictionary<string, object> json) {
		MissionBattleModel model = new MissionBattleModel();
		model.SetData(json);		
		Model = model;
		
		LoadData();		
		isLoaded = true;
	}

	private void SetFollowerBattlePhaseData () {
		// フォロワーフェーズ
		StageModel.SetData(Model);
	}
	/// <summary>
	/// Rebuilds both boss lists from the model's boss phases. For each phase it first adds one
	/// BossBattleShipInfo component per member, then builds matching EnemyShipInfo entries, drop
	/// counts and lesser-enemy settings into one BattlePhase.
	/// </summary>
	private void SetBossBattlePhaseData () {


		// Clearing these lists does not destroy the components they held; ClearWork is where they
		// are destroyed.
		boss_battle_phase_list.Clear();
		boss_enemy_ship_list.Clear();

		if (Model != null) {

			// Counts across all phases: with three ships in phase 0 and two in phase 1, the
			// indices are 0, 1, 2 and then 3, 4.
			int ship_index = 0;
			int phase_max_count = this.model.boss_phase_list.Count;

			for (int phase_index = 0; phase_index < phase_max_count; phase_index++) {

				BossPhaseInfo phaseInfo = this.model.boss_phase_list[phase_index];
				int member_count = phaseInfo.ship_num;

				// 所属しているエネミー達を取得
				List<EnemyShipInfo> shipList = new List<EnemyShipInfo>();
				for(int i=0 ; i<member_count ; i++)
				{
					// モデル情報
					BossPart.BossBattleShipInfo bossModelInfo = this.gameObject.AddComponent<BossPart.BossBattleShipInfo>();
					boss_enemy_ship_list.Add(bossModelInfo);

					bossModelInfo.ShipName = phaseInfo.enemy_list[i].model_code;

					// Member 0 is the boss. Its parts come from enemy_ship_parts_dic by its id,
					// and that lookup throws if the id was not in the "enemy" section. The other
					// members only get a standard parts name.
					if(i==0)
					{
						// bossの情報
						var id = phaseInfo.enemy_list[i].id;
						var cData = this.model.enemy_ship_parts_dic[id];
						bossModelInfo = cData.UpdateBattleShipInfo(bossModelInfo);
						
						bossModelInfo.SetPrefabPartsName(ShipPartsLocation.BODY, 0, phaseInfo.enemy_list[i].model_code );
					}else
					{
						bossModelInfo.SetStandardPartsName( phaseInfo.enemy_list[i].model_code );
					}
					
				}

				for (int i = 0; i < member_count; i++) {
					EnemyShipInfo enemy_ship_info = new EnemyShipInfo();

                    // Maps the element number from the data by position: 0 NOTHING, 1 RED, 2
                    // GREEN, 3 BLUE; any value outside 0 to 3 throws.
                    var myElments = new Element.ELEMENT[] {
                        Element.ELEMENT.NOTHING,
                        Element.ELEMENT.RED,
                        Element.ELEMENT.GREEN,
                        Element.ELEMENT.BLUE,
                    };

					BossEnemyInfo bossEnemyInfo = phaseInfo.enemy_list[i];


					enemy_ship_info.element = myElments[ bossEnemyInfo.element ];
					enemy_ship_info.max_hp     = bossEnemyInfo.hp;
					enemy_ship_info.now_hp	   = bossEnemyInfo.current_hp;
					enemy_ship_info.attack     = bossEnemyInfo.attack;
					enemy_ship_info.defense    = bossEnemyInfo.defense;
					enemy_ship_info.score      = bossEnemyInfo.score;
					enemy_ship_info.cp         = bossEnemyInfo.get_cp;
					enemy_ship_info.gold       = bossEnemyInfo.get_gold;
					enemy_ship_info.defense_type = (EnemyShipInfo.DEFENSE_TYPE) bossEnemyInfo.defense_type;
					enemy_ship_info.is_boss    =  i == 0 ? true : false;
					enemy_ship_info.ship_index = ship_index;
					enemy_ship_info.alertInfo = bossEnemyInfo.alert_info;
					enemy_ship_info.z_away    = bossEnemyInfo.z_away;
					enemy_ship_info.animationName = bossEnemyInfo.animationName;
					
					
					// These turn settings are constants applied to every enemy, not values read
					// from the phase data.
					EnemyShipAiBase.AttackTurnInfo attack = enemy_ship_info.attack_turn_info;
					
					attack.first_attack_turn = 1;// 0だと動かないので注意
					attack.attack_turn       = 2;
					
					attack.now_attack_turn    = 0;
					attack.attack_interval    = 4;
					
					attack.attack_rate        = 0;
					attack.attack_speed       = 1f;
					
					shipList.Add(enemy_ship_info);

					ship_index += 1;
				}

				BattlePhase battle_phase = new BattlePhase(BattlePhase.AI_TYPE.STAY,
						BattlePhase.APPEAR_TYPE.NORMAL_RIGHT,
						0.5f,
						shipList.ToArray(),
						true);

				
				// ドロップ数
				int drop_rank_1 = 0; // 小ドロップ数
				int drop_rank_2 = 0; // 中ドロップ数
				int drop_rank_3 = 0; // 大ドロップ数

				// Counts only the drops flagged in HasDropList, by rank 1 to 3, and ignores any
				// other rank. Example: flagged ranks 1, 1 and 3 give 2 small, 0 middle and 1
				// large. HasDropList must be at least as long as drop_list.
				for(int i=0 ; i < phaseInfo.drop_list.Count ; i++)
				{
					// ゲットしたかどうか
					if(phaseInfo.HasDropList[i] == true)
					{
						MissionDropInfo mdi = phaseInfo.drop_list[i];
						
						// ランク
						int rank = mdi.rank;
					
						switch(rank)
						{
							// SMALL
							case 1:
								drop_rank_1++;
							break;
						
							// MIDDLE
							case 2:
								drop_rank_2++;
							break;
						
							// LARGE
							case 3:
								drop_rank_3++;
							break;
							
						}
					}
					
				}
				
				battle_phase.SetDropCount(drop_rank_1 ,drop_rank_2 , drop_rank_3 );
				
				
				
				
				// フォロワー敵（ボス付近の）
				if(phaseInfo.HasLesserEnemy == true)
				{
					// The lesser-enemy settings use fixed slots: enemy 2 is enemy_ship_info[1] and
					// enemy 3 is enemy_ship_info[2], so the phase needs at least that many
					// members.
					BossLesserEnemyInfo blei = phaseInfo.lesser_enemy_info;
					battle_phase.enemy_enter_condition   = blei.enemy_enter_condition; // 敵1の体力がこの値になると出現する
					battle_phase.enemy_revive_condition  = blei.enemy_revive_condition;// 出現した後、体力が回復して再度この値になると出現
					battle_phase.battle_end_condition    = blei.battle_end_condition; // 全フォロワー出現後に、体力がこの値になると戦闘を終了する
					battle_phase.has_lesser_enemies = true;
					
					if(blei.is_exist_enemy_2  == true)
					{
						EnemyShipInfo esi = battle_phase.enemy_ship_info[1];
						// The turn value is scaled by 0.01, so 150 becomes 1.5.
						esi.revive_time    = blei.enemy_id2_revive_turn * 0.01f; // 一度体力が減って復活せずに定期的に戻る値
						esi.revive_cnt     = blei.enemy_id2_revive_cnt;
						battle_phase.has_lesser_enemies = true;
					}
					
					if(blei.is_exist_enemy_3  == true)
					{
						EnemyShipInfo esi = battle_phase.enemy_ship_info[2];
						esi.revive_time    = blei.enemy_id3_revive_turn * 0.01f; // 一度体力が減って復活せずに定期的に戻る値
						esi.revive_cnt     = blei.enemy_id3_revive_cnt;
					}
						
					
				}
				
				
				boss_battle_phase_list.Add(battle_phase);
                
			}

			// The player ship component is created once with default names and reused by later
			// calls; it is refreshed from the model's my_ship_parts on every call.
			if( boss_my_ship_info == null)
			{
				boss_my_ship_info = this.gameObject.AddComponent<BossPart.BossBattleShipInfo>();
                boss_my_ship_info.user_name = "55..";
                boss_my_ship_info.ShipName = "ship000";
			}
            model.my_ship_parts.UpdateBattleShipInfo(boss_my_ship_info);
		}
	}
	
	/// <summary>
	/// Follower data is set before boss data; both read the model that Set has just assigned.
	/// </summary>
	private void LoadData() {
		SetFollowerBattlePhaseData();
		
		// ここはボスステージの話
		SetBossBattlePhaseData();
	}


	/// <summary>
	/// Returns at once; completion is signalled through the callback.
	/// </summary>
	public void LoadDummyData(System.Action callback = null)
	{
		// データセット処理
		StartCoroutine(LoadDummyJson(callback));
	}

	/// <summary>
	/// Waits one frame, then picks a file by tutorial_type, with TRIAL reusing the SCENE_2 file.
	/// When the "SERVER" preference is 0 it loads that file from streaming assets. Otherwise it
	/// loads from the host stored under "SERVER_IP", and falls back to streaming assets when that
	/// preference is empty. A request error throws and ends the coroutine before the callback runs;
	/// on success Set parses the data and the callback runs one frame later.
	/// </summary>
	private IEnumerator LoadDummyJson(System.Action callback = null)
	{
		yield return null;


		int is_use = PlayerPrefs.GetInt("SERVER", 0);

		// 呼ぶファイルよむで

		string fileName = string.Empty;
		if(this.tutorial_type == TUTORIAL_TYPE.SCENE_1){
			fileName = "/tutorial1_mission_battle.json";		// TUTORIAL_TYPE.SCENE_1
		}
		if(this.tutorial_type == TUTORIAL_TYPE.SCENE_2){
			fileName = "/tutorial2_mission_battle.json";		// TUTORIAL_TYPE.SCENE_2
		}
		if(this.tutorial_type == TUTORIAL_TYPE.TRIAL){
			fileName = "/tutorial2_mission_battle.json";		// TUTORIAL_TYPE.TRIAL ↑のファイルを参照する
		}
		if(this.tutorial_type == TUTORIAL_TYPE.NORMAL){
			fileName = "/mission_battle.json";					// TUTORIAL_TYPE.NORMAL
		}






		DebugUtils.LogWarning("LoadDummyFile:" + fileName);
		if(0 == is_use)
		{
			
			string filePath = Application.streamingAssetsPath + fileName;
			DebugUtils.Log("SetQuestDummyData WWW called.");
			using(WWW www = new WWW( filePath ))
			{
				yield return www;
				
				if( !string.IsNullOrEmpty( www.error ) ) {
					throw new UnityException( "www.error : " + www.error );
				}
				
				
				string result_text = www.text;
				
				Dictionary<string, object> data = DataSerializer.Deserialize(result_text);
				Set(data);
			}
			
		}
		else
		{	
			
			
			Debug.Log("SERVER DOWNLOAD..");
			string server_ip = PlayerPrefs.GetString("SERVER_IP",System.String.Empty);
			string address = EnvironmentConfig.HttpString + server_ip + fileName;
			
			if(server_ip != System.String.Empty)
			{
				using(WWW www = new WWW( address ))
				{
					yield return www;
					
					if( !string.IsNullOrEmpty( www.error ) ) {
						throw new UnityException( "www.error : " + www.error );
					}
					
					
					string result_text = www.text;
					
					Dictionary<string, object> data = DataSerializer.Deserialize(result_text);
					Set(data);
				}
				Debug.Log("SERVER DOWNLOAD Complete..");
			}
			else
			{
				Debug.Log("SERVER_IP ERROR!");
				string filePath = Application.streamingAssetsPath + fileName;
				
				using(WWW www = new WWW( filePath ))
				{
					yield return www;
					
					if( !string.IsNullOrEmpty( www.error ) ) {
						throw new UnityException( "www.error : " + www.error );
					}
					
					
					string result_text = www.text;
					
					Dictionary<string, object> data = DataSerializer.Deserialize(result_text);
					Set(data);
				}
			}
		}


		yield return null;
        if (callback != null)
        {
            callback();
        }

		isLoaded = true;
	}

	/* フォロワー */
	public void LoadFollowerTutorialData(){
		
		StartCoroutine(LoadFollowerTutorialJsonData());
		
	}
	
	/// <summary>
	/// Reads the follower file named by localJsonText from streaming assets. It uses WWW when the
	/// path contains "://" and File.ReadAllText otherwise, then replaces StageModel with a new one
	/// filled from the parsed data.
	/// </summary>
	private IEnumerator LoadFollowerTutorialJsonData(){
		string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, this.localJsonText);
		string result = string.Empty;
		if (filePath.Contains("://"))
		{
		    using(WWW www = new WWW(filePath))
			{
				yield return www;
				result = www.text;
			}
		}
		else
		{
			result = System.IO.File.ReadAllText(filePath);
		}
		
		if (result != null) {
			DebugUtils.Log("result != null");
			Dictionary<string, object> data = DataSerializer.Deserialize(result);
			
			StageModel = new FollowerStageData();
			StageModel.SetData(data);
	 
			yield return null;
	    }	
	}
	
	
	/// <summary>
	/// Fetches localJsonText from the "SERVER_IP" host, or from streaming assets when no IP is
	/// stored. It throws on a request error and otherwise replaces StageModel with the parsed
	/// result.
	/// </summary>
	private IEnumerator InitServerData(){
		string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, this.localJsonText);
		string result = string.Empty;
		
		Debug.Log("SERVER DOWNLOAD..");
		string server_ip = PlayerPrefs.GetString("SERVER_IP",System.String.Empty);
		string address = EnvironmentConfig.HttpString + server_ip + "/" + this.localJsonText;
		
		if(server_ip != System.String.Empty)
		{
			using(WWW www = new WWW( address ))
			{
				yield return www;
				
				if( !string.IsNullOrEmpty( www.error ) ) {
					throw new UnityException( "www.error : " + www.error );
				}
				
				
				result = www.text;
				
				
			}
			Debug.Log("SERVER DOWNLOAD Complete..");
		}
		else
		{
			Debug.Log("SERVER_IP ERROR!");
			
			
			filePath = System.IO.Path.Combine(Application.streamingAssetsPath, this.localJsonText);
			result = string.Empty;
			using(WWW www = new WWW( filePath ))
			{
				yield return www;
				
				if( !string.IsNullOrEmpty( www.error ) ) {
					throw new UnityException( "www.error : " + www.error );
				}
				
				
				result = www.text;
				
				
			}
		}
		
		if (result != null) {
			DebugUtils.Log("result != null");
			Dictionary<string, object> data = DataSerializer.Deserialize(result);
			DebugUtils.Log("Dictionary<string, object> data :::: " + data);
			
			StageModel = new FollowerStageData();
			StageModel.SetData(data);
	 
			yield return null;
	    }	
	}
	
	private string localJsonText {
		// Chooses the follower file from FollowerTutorialManager's tutorialType. No manager gives
		// the sample file, SCENE_1 and SCENE_2 give their tutorial files, and any other type,
		// NORMAL included, gives the trial file.
		get {
			if (BaseSingleton<FollowerTutorialManager>.Instance == null) {
				return "FollowerMissionJsonSample.txt";
			} else {
				if (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType == TUTORIAL_TYPE.SCENE_1) {
					return "FollowerMissionJsonTutorial.txt";
				} else if (BaseSingleton<FollowerTutorialManager>.Instance.tutorialType == TUTORIAL_TYPE.SCENE_2) {
					return "FollowerMissionJsonTutorial2.txt";
				} else {
					return "FollowerMissionJsonTutorialTrial.txt";
				}
			}
		}
	}

    /// <summary>
    /// Workクラス初期化
    /// </summary>
    public void ClearWork()
    {
        // Destroys the ship components added by SetBossBattlePhaseData together with the rival
        // ship component, empties the phase list, clears the model, resets the load flag and
        // replaces the end model.
        if (boss_my_ship_info != null)
        {
            GameObject.Destroy(boss_my_ship_info);
            boss_my_ship_info = null;
        }

        if(boss_rival_ship_info != null)
        {
            GameObject.Destroy(boss_rival_ship_info);
        }

        if( boss_enemy_ship_list != null )
        {
            foreach(var ship in boss_enemy_ship_list)
            {
                GameObject.Destroy(ship);
            }
            boss_enemy_ship_list.Clear();   
        }

        if (boss_battle_phase_list != null)
        {
            boss_battle_phase_list.Clear();
        }

        if (model != null)
        {
            model.Clear();
        }

        // With the field null, the next Model read creates an empty model.
        model = null;

        isLoaded = false;

        endModel = null;
        endModel = new MissionEndModel();   //ミッション結果向けモデルを作り直します
    }
}

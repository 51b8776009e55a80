/*
 * Holds a follower stage's phase and enemy settings and hands them to the battle code. One of two
 * SetData overloads fills it, either from a parsed key/value dictionary or from a
 * MissionBattleModel. Each overload rebuilds MissionEnemyDatas, a map from phase number to a map
 * from enemy number to FollowerMissionEnemyData, and refills the per-phase interval lists.
 * LoadComplete is false while this runs and true after. The lookup methods pick the current entry
 * through the static FollowerEnemyManager.CurrentPhaseCount and CurrentEnemyCount, and
 * GetEnemyObject also rewinds those counters when they run past the loaded data. SetData must run
 * before any lookup, because MissionEnemyDatas is null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MissionBattle.Follower
{
    /// <summary>
    /// フォロワークエストの
    /// 敵データ構造
    /// </summary>
	public class FollowerStageData
	{
        /// <summary>
        /// Both SetData overloads overwrite this default: the dictionary overload reads
        /// phase_count, and the model overload counts the phases in its list. GetEnemyObject
        /// compares CurrentPhaseCount against it.
        /// </summary>
        public int PhaseCount = 4;      // フェーズ数
        /// <summary>
        /// Replaced on load by enemy_count or model.FollowerEnemyCount.
        /// </summary>
        public int EnemyCount = 20;     // 敵の総数
        /// <summary>
        /// Holds one sally_interval per phase in load order, phases without enemies included. The
        /// model overload scales the values by 0.01, while the dictionary overload stores them as
        /// given.
        /// </summary>
        public List<float> EnemyInterValList = new List<float>();
        /// <summary>
        /// Holds the per-phase grouping_interval values. It is filled in step with
        /// EnemyInterValList, so both lists use the same phase index.
        /// </summary>
        public List<float> PhaseIntervalList = new List<float>();
        public float ChangeCamera = 6.5f;
        public float EnemyDistance = 180.0f;
        public float AttackDistance = 50.0f;
        public float DefaultAtkAlertTime = 1.5f;

        /// <summary>
        /// キー　：フェーズ毎
        /// 値　　：敵番号毎の敵データ
        /// </summary>
        public Dictionary<int, Dictionary<int, FollowerMissionEnemyData>> MissionEnemyDatas { get; private set; }

        /// <summary>
        /// キー　：フェーズ毎
        /// 値　　：敵の総数
        /// </summary>
        public Dictionary<int, int> phaseEnemyCounts = new Dictionary<int, int>();

        /// <summary>
        /// 敵生成タイプ
        /// </summary>
        public enum EnemyType
        {
            Type1,  // このタイプが多め
            Type2,
            Type3,
            Type4,
            Type5,
            Type6,
        }

        /// <summary>
        /// Each SetData sets this false at its start and true at its end.
        /// </summary>
        public bool LoadComplete { get; set; }


        /// <summary>
        /// Only the MissionBattleModel overload fills this, and it stores the model's own list
        /// object. The dictionary overload leaves it alone, so GetFollowerPhaseInfo and
        /// GetCurrentFollowerPhaseInfo read whatever the last model load gave.
        /// </summary>
        public List<FollowerPhaseInfo> phaseList = new List<FollowerPhaseInfo>();

        /// <summary>
        /// Loads the stage from a parsed key/value dictionary. Each element of phase is read as a
        /// dictionary holding phase_enemy_count, grouping_interval, sally_interval and an
        /// enemy_data list of per-enemy dictionaries.
        /// </summary>
        public void SetData(Dictionary<string, object> data)
		{
			// リセット
			LoadComplete = false;
            // A new map drops every phase from an earlier load. phaseEnemyCounts is not cleared,
            // so its entries change only where a phase is loaded again.
            MissionEnemyDatas = new Dictionary<int, Dictionary<int, FollowerMissionEnemyData>>();

            // フェーズ数とフェーズ毎の敵の数をセット
            PhaseCount = data.GetObject<int>("phase_count");
            // PhaseCount comes from phase_count, not from the length of the phase array, so the
            // two can differ.
            EnemyCount = data.GetObject<int>("enemy_count");

            // The as cast gives null when the value is not a List<object>, and the check below
            // then loads no phases.
            List<object> phaseArray = data.GetObject<object>("phase") as List<object>;
            // Clearing both lists makes their indexes start again at phase 0 for this load.
            PhaseIntervalList.Clear();
            EnemyInterValList.Clear();

            if (phaseArray != null && phaseArray.Count > 0)
            {
                // フェーズ毎の敵データ
                phaseArray.Each((phase, i) =>
                {
                    Dictionary<int, FollowerMissionEnemyData> phaseEnemyList = new Dictionary<int, FollowerMissionEnemyData>();
                    Dictionary<string, object> phaseData = phase as Dictionary<string, object>;

                    // The phase number is the position Each passes with the element, so keys
                    // follow array order.
                    int phaseNo = i;

                    int phaseEnemyCount = phaseData.GetObject<int>("phase_enemy_count"); ;         // 敵の総数
                    float groupingInterval = phaseData.GetObject<float>("grouping_interval");       // 終了演出秒数
                    float sallyInterval = phaseData.GetObject<float>("sally_interval") ;           // 開始演出秒数

                    // フェーズ時間を登録
                    PhaseIntervalList.Add(groupingInterval);
                    // The intervals are added before the enemy list is checked. A phase with no
                    // enemies therefore still gets interval entries, but no entry in
                    // MissionEnemyDatas or phaseEnemyCounts.
                    EnemyInterValList.Add(sallyInterval);

                    // A missing or non-list enemy_data becomes null through the as cast and is
                    // handled like an empty list.
                    List<object> enemyDataArray = phaseData.GetObject<object>("enemy_data") as List<object>;

                    if (enemyDataArray != null && enemyDataArray.Count > 0)
                    {
                        enemyDataArray.Each((enemy, j) =>
                        {
                            Dictionary<string, object> enemyData = enemy as Dictionary<string, object>;

                            // The enemy number is also the list position. The raw enemy_type
                            // integer below is cast to EnemyType, so 2 gives Type3.
                            int enemyNo = j;

                            int attack = enemyData.GetObject<int>("attack");                 // 攻撃力
                            float attackTime = enemyData.GetObject<float>("attack_time");       // 攻撃開始時の時間
                            float compTimingPer = enemyData.GetObject<float>("comp_timing_per"); // 演出タイミング(パーセンテージ)
                            int currentHp = enemyData.GetObject<int>("current_hp");             // 現在のHP
                            int defense = enemyData.GetObject<int>("defense");                   // 防御力
                            int defense_type = enemyData.GetObject<int>("defense_type");           // 防御属性
                            int element = enemyData.GetObject<int>("element");                   // 属性
                            int getCp = enemyData.GetObject<int>("get_cp");                     // 獲得CP
                            int getGold = enemyData.GetObject<int>("get_gold");                 // 獲得G
                            int hp = enemyData.GetObject<int>("hp");                      // HP
                            float limitPer = enemyData.GetObject<float>("limit_per");                  // 発生タイミング
                            float minusForMinPer = enemyData.GetObject<float>("minus_for_min_per");         // 左右移動パーセンテージ
                            string modelCode = enemyData.GetObject<string>("model_code");                   // モデル名
                            int score = enemyData.GetObject<int>("score");                     // スコア
                            int skillPoint = enemyData.GetObject<int>("skill_point");             // スキルポイント
                            float targetDispTime = enemyData.GetObject<float>("target_disp_time");       // ロックオン秒数

                            // 敵生成タイプの生成
                            EnemyType enemyType = (EnemyType)((int)Enum.ToObject(typeof(EnemyType), enemyData.GetObject<int>("enemy_type")));

                            //敵データ構造の作成
                            FollowerMissionEnemyData missionEnemyData = new FollowerMissionEnemyData(
                                enemyNo,
                                attack,
                                attackTime,
                                compTimingPer,
                                currentHp,
                                defense,
                                defense_type,
                                element,
                                getCp,
                                getGold,
                                hp,
                                limitPer,
                                minusForMinPer,
                                modelCode,
                                score,
                                skillPoint,
                                targetDispTime,
                                enemyType
                                );

                            // Keys come from the list positions, which lets GetEnemyObject and the
                            // getters find an enemy through the shared enemy counter.
                            phaseEnemyList[enemyNo] = missionEnemyData;
                        });

                        // フェーズの敵の数をセット
                        phaseEnemyCounts[phaseNo] = phaseEnemyCount;

                        // フェーズ毎のリストにセット
                        MissionEnemyDatas[phaseNo] = phaseEnemyList;
                    }
                });
            }

            LoadComplete = true;
        }
                    /// <summary>
                    /// Loads the same structures from a MissionBattleModel. PhaseCount is the
                    /// length of follower_phase_list, and each phase's enemies come from its
                    /// enemy_list of FollowerEnemyInfo.
                    /// </summary>
                    public void SetData(MissionBattleModel model)
                {
                    LoadComplete = false;
                    // Resets the map as the dictionary overload does; phaseEnemyCounts again keeps
                    // its older entries.
                    MissionEnemyDatas = new Dictionary<int, Dictionary<int, FollowerMissionEnemyData>>();

                    PhaseCount = model.follower_phase_list.Count;
                    EnemyCount = model.FollowerEnemyCount;
                    phaseList = model.follower_phase_list;

                    PhaseIntervalList.Clear();
                    EnemyInterValList.Clear();

                    if (phaseList != null && phaseList.Count > 0)
                    {
                        // The phase number is the position in follower_phase_list, so
                        // MissionEnemyDatas keys line up with phaseList indexes.
                        phaseList.Each((phase,i) =>
                        {
                            Dictionary<int, FollowerMissionEnemyData> phaseEnemyList = new Dictionary<int, FollowerMissionEnemyData>();

                            int phaseNo = i;
                            int phaseEnemyCount = phase.EnemyCount;         // 敵の総数
                            List<FollowerEnemyInfo> enemyDataArray = phase.enemy_list;

                            // Scales by 0.01, so a grouping_interval of 250 is stored as 2.5. The
                            // dictionary overload adds its values without this scaling.
                            PhaseIntervalList.Add(phase.grouping_interval * 0.01f);       // 終了演出秒数
                            EnemyInterValList.Add(phase.sally_interval * 0.01f);          // 敵非出現時間

                            // Picks Type1, Type2 or Type3 at random. One type is drawn per phase
                            // and shared by all of its enemies.
                            EnemyType enemyType = (EnemyType)UnityEngine.Random.Range(0, 3);
                            // As in the other overload, a phase without enemies keeps its interval
                            // entries but gets no enemy map or count.
                            if (enemyDataArray != null && enemyDataArray.Count > 0)
                            {
                                enemyDataArray.Each((enemy, j) =>
                                {
                                    int enemyNo = j;
                                    int attack = enemy.attack;                 // 攻撃力
                                    float attackTime = enemy.attack_time;       // 攻撃開始時の時間
                                    float compTimingPer = enemy.comp_timing_per; // 演出タイミング(パーセンテージ)
                                    int currentHp = enemy.current_hp;             // 現在のHP
                                    int defense = enemy.defense;                   // 防御力
                                    int defense_type = enemy.defense_type;           // 防御属性
                                    int element = enemy.element;                   // 属性
                                    int getCp = enemy.get_cp;                     // 獲得CP
                                    int getGold = enemy.get_gold;                 // 獲得G
                                    int hp = enemy.hp;                      // HP
                                    float limitPer = enemy.limit_per;                  // 発生タイミング
                                    float minusForMinPer = enemy.minus_for_min_per;         // 左右移動パーセンテージ
                                    string modelCode = enemy.model_code;                   // モデル名
                                    int score = enemy.score;                     // スコア
                                    int skillPoint = enemy.skill_point;             // スキルポイント
                                    float targetDispTime = enemy.target_disp_time;       // ロックオン秒数
                                    //敵データ構造の作成
                                    FollowerMissionEnemyData missionEnemyData = new FollowerMissionEnemyData(
                                        enemyNo,
                                        attack,
                                        attackTime,
                                        compTimingPer,
                                        currentHp,
                                        defense,
                                        defense_type,
                                        element,
                                        getCp,
                                        getGold,
                                        hp,
                                        limitPer,
                                        minusForMinPer,
                                        modelCode,
                                        score,
                                        skillPoint,
                                        targetDispTime,
                                        enemyType
                                        );

                                    phaseEnemyList[enemyNo] = missionEnemyData;
                                });
                                // フェーズの敵の数をセット
                                phaseEnemyCounts[phaseNo] = phaseEnemyCount;

                                // フェーズ毎のリストにセット
                                MissionEnemyDatas[phaseNo] = phaseEnemyList;
                            }
                        });
                    }
                    LoadComplete = true;
                }


            /// <summary>
            /// 指定したフェーズの敵情報を取得
            /// </summary>
            /// <param name="_phaseCount">フェーズ数</param>
            /// <returns></returns>
            public Dictionary<int, FollowerMissionEnemyData> GetEnemyDatas(int _phaseCount)
        {
            // Returns the whole enemy map of one phase. It returns null when that phase has no
            // entry, including phases skipped for having no enemies.
            if (MissionEnemyDatas.ContainsKey(_phaseCount))
            {
                return MissionEnemyDatas[_phaseCount];
            }
            else
            {
                return null;
            }
        }

        public FollowerPhaseInfo GetFollowerPhaseInfo(int _phaseCount)
        {
            // Only the upper bound is checked, and an index at or past the end gives null.
            if (phaseList.Count > _phaseCount)
            {
                return phaseList[_phaseCount];
            }
            return null;
        }

        public FollowerPhaseInfo GetCurrentFollowerPhaseInfo()
        {
            // Indexes phaseList directly with the shared phase counter, so the counter must be a
            // valid position in the last model-loaded list.
            return phaseList[FollowerEnemyManager.CurrentPhaseCount];
        }

        public FollowerMissionEnemyData GetEnemyData(int _phaseCount, int _enemyCount)
        {
            // Both the phase key and the enemy key must exist; a miss at either level gives null.
            if (MissionEnemyDatas.ContainsKey(_phaseCount))
            {
                Dictionary<int, FollowerMissionEnemyData> list = MissionEnemyDatas[_phaseCount];

                if (list.ContainsKey(_enemyCount))
                {
                    return list[_enemyCount];
                }
            }

            return null;
        }

        /// <summary>
        /// InitEnemyObjectPoolManager calls this once for each enemy of the chosen phase.
        /// </summary>
        public delegate void OnInitData(FollowerMissionEnemyData enemyDta);

        /// <summary>
        /// Passes each enemy of the current phase to the callback, in the map's enumeration order.
        /// It does not change the shared counters.
        /// </summary>
        public void InitEnemyObjectPoolManager(OnInitData callBack)
        {
            // 敵オブジェクトの初期化
            int phaseNum = FollowerEnemyManager.CurrentPhaseCount;
            // A missing entry means the phase was never loaded or was skipped for having no
            // enemies. Phase 0 must then exist, or the lookup below throws KeyNotFoundException.
            if (!MissionEnemyDatas.ContainsKey(phaseNum))
            {
                // 現フェーズの情報に不備がある場合、フェーズ0の情報を使用する
                phaseNum = 0;
            }
            Dictionary<int, FollowerMissionEnemyData> enemyDatas = MissionEnemyDatas[phaseNum];
            foreach (var enemyData in enemyDatas.Values)
            {
                callBack(enemyData);
            }
        }

        /// <summary>
        /// Receives the chosen enemy's data and returns the GameObject for it.
        /// </summary>
        public delegate GameObject OnEnemyObjDequeue(FollowerMissionEnemyData enemyDta);

        /// <summary>
        /// Picks the enemy at the shared phase and enemy counters, passes it to the callback and
        /// returns the callback's GameObject. It may first write either counter back to 0, and that
        /// change is seen by every other reader of FollowerEnemyManager.
        /// </summary>
        public GameObject GetEnemyObject( OnEnemyObjDequeue callBack )
        {
            // The phase counter falls back to 0 when it is above PhaseCount or has no loaded
            // entry. Phase 0 must be loaded, or the next lookup throws.
            if( FollowerEnemyManager.CurrentPhaseCount > PhaseCount || !MissionEnemyDatas.ContainsKey( FollowerEnemyManager.CurrentPhaseCount ) )
            {
                FollowerEnemyManager.CurrentPhaseCount = 0;
            }
            Dictionary<int , FollowerMissionEnemyData> enemyDatas = MissionEnemyDatas[FollowerEnemyManager.CurrentPhaseCount];

            // Wraps the enemy counter. With 5 enemies in the phase, a counter of 5 becomes 0, and
            // enemy 0 is returned again.
            if (FollowerEnemyManager.CurrentEnemyCount >= enemyDatas.Count)
            {
                FollowerEnemyManager.CurrentEnemyCount = 0;
            }

            // The counter is used as a dictionary key, which works because load keyed each enemy
            // by its list position.
            FollowerMissionEnemyData data = enemyDatas[FollowerEnemyManager.CurrentEnemyCount];

            return callBack( data );
        }

        /// <summary>
        /// 敵の攻撃準備アクション開始時間
        /// </summary>
        public float GetEnemyAtkStartTime()
        {
            // Reads the enemy at the shared counters without changing them, unlike GetEnemyObject.
            if (MissionEnemyDatas.ContainsKey(FollowerEnemyManager.CurrentPhaseCount))
            {
                Dictionary<int, FollowerMissionEnemyData> list = MissionEnemyDatas[FollowerEnemyManager.CurrentPhaseCount];

                if (list.ContainsKey(FollowerEnemyManager.CurrentEnemyCount))
                {
                    return list[FollowerEnemyManager.CurrentEnemyCount].attackTime;
                }
            }

            // -1 means no enemy matches the current counters. A found value has already been
            // divided by 100 in the enemy data constructor, so stage data of 150 returns 1.5.
            return -1;
        }

        /// <summary>
        /// 敵の出現タイプ
        /// </summary>
        public EnemyType GetEnemyType()
        {
            if (MissionEnemyDatas.ContainsKey(FollowerEnemyManager.CurrentPhaseCount))
            {
                // Looks up the enemy in the same way as GetEnemyAtkStartTime. With model-loaded
                // data, every enemy of a phase returns the same randomly drawn type.
                Dictionary<int, FollowerMissionEnemyData> list = MissionEnemyDatas[FollowerEnemyManager.CurrentPhaseCount];

                if (list.ContainsKey(FollowerEnemyManager.CurrentEnemyCount))
                {
                    return list[FollowerEnemyManager.CurrentEnemyCount].enemyType;
                }
            }

            // Type1 is returned when the current counters match no loaded enemy.
            return EnemyType.Type1;
        }

        /// <summary>
        /// 現在のフェーズの敵の数を取得
        /// </summary>
        /// <returns></returns>
        public int GetPhaseEnemyCount()
        {
            // There is no fallback here: a phase without an entry in phaseEnemyCounts, such as one
            // with no enemies, throws KeyNotFoundException.
            return phaseEnemyCounts[FollowerEnemyManager.CurrentPhaseCount];
        }

        private EnemyType IntToEnemyType(int type)
		{
            return (EnemyType)type;
        }

        private Element.ELEMENT IntToElement(int type)
        {
            return (Element.ELEMENT)type;
        }

        /// <summary>
        /// 敵の情報
        /// </summary>
        public class FollowerMissionEnemyData
        {
            /// <summary>
            /// The enemy's position in its phase, which is the same number used as its key in
            /// MissionEnemyDatas.
            /// </summary>
            public int index;                       // index
            public int attack;                      // 攻撃力
            public float attackTime;                // 攻撃開始時の時間
            public float compTimingPer;             // 演出タイミング(パーセンテージ)
            public int currentHp;                   // 現在のHP
            public int defense;                     // 防御力
            /// <summary>
            /// Stored as the enum; the constructor casts the raw integer from the stage data.
            /// </summary>
            public BaseBattleShipInfo.DEFENSE_TYPE defense_type;             // 防御属性
            public int element;                     // 属性
            public int getCp;                       // 獲得CP
            public int getGold;                     // 獲得G
            public int hp;                          // HP
            public float limitPer;                  // 発生タイミング
            public float minusForMinPer;            // 左右移動パーセンテージ
            public string modelCode;                // モデル名
            public int score;                       // スコア
            public int skillPoint;                  // スキルポイント
            public float targetDispTime;            // ロックオン秒数
            public EnemyType enemyType;             // 攻撃タイプ(パターン)

            public FollowerMissionEnemyData() { }

            /// <summary>
            /// Copies the values as given, except that it casts defense_type to
            /// BaseBattleShipInfo.DEFENSE_TYPE and divides five time or percentage inputs by 100.
            /// </summary>
            public FollowerMissionEnemyData(
                int index,
                int attack,
                float attackTime,
                float compTimingPer,
                int currentHp,
                int defense,
                int defense_type,
                int element,
                int getCp,
                int getGold,
                int hp,
                float limitPer,
                float minusForMinPer,
                string modelCode,
                int score,
                int skillPoint,
                float targetDispTime,
                EnemyType enemyType
                )
            {
                this.index = index;
                this.attack = attack;
                // Each of the five divisions turns a value in hundredths into whole units. An
                // attack_time of 150 becomes 1.5, and a limit_per of 40 becomes 0.4.
                this.attackTime = attackTime / 100;
                this.compTimingPer = compTimingPer / 100;
                this.currentHp = currentHp;
                this.defense = defense;
                this.defense_type = (BaseBattleShipInfo.DEFENSE_TYPE)defense_type;
                this.element = element;
                this.getCp = getCp;
                this.getGold = getGold;
                this.hp = hp;
                this.limitPer = limitPer / 100;
                this.minusForMinPer = minusForMinPer / 100;
                this.modelCode = modelCode;
                this.score = score;
                this.skillPoint = skillPoint;
                this.targetDispTime = targetDispTime / 100;
                this.enemyType = enemyType;
            }
        }
    }
}

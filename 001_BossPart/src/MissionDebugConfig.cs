/*
 * Saves and loads mission-battle debug settings as an XML file, mirroring the static fields of
 * MissionBattleSetting plus the quest party and parts-skill data held in the GameWork singleton.
 * Write builds a root element with one battle_setting node, fills it from the static fields, adds
 * one member_data_NN node per party slot and a set of parts_skill_NN nodes, then saves to a
 * relative path. Read loads the same file and walks the same node names back, copying values into
 * the static fields and into GameWork's quest_battle_work. Both directions go through the Add*Node
 * and Get*Node helpers of ConfigXmlNode, so node names written and read must stay identical.
 */
using System.Xml;
using System;
using System.Linq;
using UnityEngine;


//==================================================================
// 機能：ミッションデバッグ用コンフィグ
//==================================================================

internal class MissionDebugConfig : ConfigXmlNode
{
  

    /// <summary>
    /// Holds each battle debug value as a static field, so these initializers are what Write saves
    /// while nothing has changed them. Read passes each field's current value as its fallback, so a
    /// node missing from the file leaves the field as it is; active is the one exception and resets
    /// to false.
    /// </summary>
    public class MissionBattleSetting
    {
        
        public static bool is_active_battle_setting = false;
        public static bool is_combine_texture_material = true;
        public static bool is_disp_combine_texture = false;
        public static bool is_stage_proceed = true;
        public static bool is_boss_loop = false;
        public static int my_ship_max_hp = 10000;
        public static int boss_max_hp = 40000;
        public static int enemy_max_hp = 5000;
        public static string sky_path = "Sky/Blue/BLUE000/SKY_BLUE000";
        public static float player_attack_time = 15f;
        public static bool is_quest_loop = false;
        public static bool is_create_dummy_battle_info = false;
        public static bool is_appear_effect_cut = false;
        public static int init_fever_point = 0;
        public static int init_skill_point = 0;
        public static bool reset_skill_point = true;
        public static bool is_capture_screen = false;
        public static bool is_mission_skip = false;
        public static bool is_dummy_start_id = false;
        public static int space_id = 101;
        public static int mission_id = 2002;
        public static int stage_id = 20024;
        public static int party_id = 1001;
        public static bool is_dummy_play_id = false;
        public static int play_id = 13300;
        public static int is_user_boss_id = -1;
        public static bool is_tutorial_type = false;
        public static int tutorial_type = 0;
    }


	public static bool is_active_system_setting = false;
    public static bool is_active_lobby_setting = false;
    public static bool is_use_local_server = false;
    public static string uuid = "testuser0003";
    public static string next_next_scene = "MissionBattle";
    /// <summary>
    /// DEFAULT_SERVER_ADDR and DEFAULT_SERVER_PORT are constants, so using them here before their
    /// declarations below is fine: const values are fixed at compile time and do not depend on
    /// static initializer order.
    /// </summary>
    public static string lobby_server_addr = DEFAULT_SERVER_ADDR;
    public static int lobby_server_port = DEFAULT_SERVER_PORT;

    /// <summary>
    /// Relative path: XmlDocument.Save and Load resolve it against the process's current working
    /// directory, so Read and Write reach the same file only while that directory stays the same.
    /// </summary>
    private const string config_path = "MissionDebugConfig.xml";
    private const string DEFAULT_SERVER_ADDR = "127.0.0.1";
    private const int DEFAULT_SERVER_PORT = 8888;
    /// <summary>
    /// Checked by WriteBattleSetting; while false, each party slot and its skill data are
    /// overwritten with the hard-coded defaults before being written.
    /// </summary>
    private static bool isExist = false;


    public MissionDebugConfig()
    {
    }

    public void Init()
    {
    }

    /// <summary>
    /// Builds a fresh document each time, so the saved file holds only what WriteBattleSetting
    /// adds, and XmlDocument.Save replaces any existing file at config_path.
    /// </summary>
    private void Write()
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("root");
        doc.AppendChild(root);

        WriteBattleSetting(doc, root);

        doc.Save(config_path);
    }

    private void Read()
    {
        XmlDocument doc = new XmlDocument();
        // XmlDocument.Load throws if the file is missing or is not well-formed XML; nothing here
        // catches it, so the caller sees the exception and no setting changes.
        doc.Load(config_path);
        XmlElement root = doc.DocumentElement;
        if (root == null)
        {
            // A document with no root element leaves every setting unchanged.
            return;
        }

        ReadBattleSetting(root);
    }

    /// <summary>
    /// Writes battle_setting from every static field, then the GameWork party and parts-skill data,
    /// and finally sets MissionBattleWork.tutorial_type from the static tutorial_type by a plain
    /// int-to-enum cast with no range check, so saving also changes battle state.
    /// </summary>
    private void WriteBattleSetting( XmlDocument doc, XmlNode parent_node )
    {
        // All values go under one battle_setting element; ReadBattleSetting looks up the same
        // name, so renaming it on one side breaks the round trip.
        XmlNode setting = AddNode(doc, parent_node, "battle_setting");
        
        // The last argument of each Add*Node call is the text passed to the helper beside the
        // value; the value itself is the current static field, so the file records the in-memory
        // state at the time of writing.
        AddBoolNode(doc, setting, "active", MissionBattleSetting.is_active_battle_setting, "戦闘シーン設定を有効にするかどうか ※未使用" );
        AddBoolNode(doc, setting, "is_combine_texture_material", MissionBattleSetting.is_combine_texture_material, "テクスチャーとマテリアルを統合するか");
        AddBoolNode(doc, setting, "is_disp_combine_texture", MissionBattleSetting.is_disp_combine_texture, "結合したテクスチャーを表示するか");
        AddBoolNode(doc, setting, "is_stage_proceed", MissionBattleSetting.is_stage_proceed, "ステージを進めるか");
        AddBoolNode(doc, setting, "is_boss_loop", MissionBattleSetting.is_boss_loop, "ボス戦だけをループ");
        AddIntNode(doc, setting, "my_ship_max_hp", MissionBattleSetting.my_ship_max_hp, "自分の船のHP");
        AddIntNode(doc, setting, "boss_max_hp", MissionBattleSetting.boss_max_hp, "デバッグ用ボスHP");
        AddIntNode(doc, setting, "enemy_max_hp", MissionBattleSetting.enemy_max_hp, "デバッグ用雑魚HP");
        AddFloatNode(doc, setting, "player_attack_time", MissionBattleSetting.player_attack_time, "プレイヤー攻撃時間");
        AddStringNode(doc, setting, "sky_path", MissionBattleSetting.sky_path, "空のリソースパス");
        AddBoolNode(doc, setting, "is_quest_loop", MissionBattleSetting.is_quest_loop, "クエストシーンをループ");
        AddBoolNode(doc, setting, "is_create_dummy_battle_info", MissionBattleSetting.is_create_dummy_battle_info, "デバッグ用にダミーのバトル情報を作成するか");
        AddBoolNode(doc, setting, "is_appear_effect_cut", MissionBattleSetting.is_appear_effect_cut, "自艦の登場演出をカットする");
        AddIntNode(doc, setting, "init_fever_point", MissionBattleSetting.init_fever_point, "初期フィーバーポイント");
        AddIntNode(doc, setting, "init_skill_point", MissionBattleSetting.init_skill_point, "初期スキルポイント");
        AddBoolNode(doc, setting, "reset_skill_point", MissionBattleSetting.reset_skill_point, "スキルを使用した際にポイントをリセットする");
        AddBoolNode(doc, setting, "is_capture_screen", MissionBattleSetting.is_capture_screen, "画面のキャプチャーをする");
        AddBoolNode(doc, setting, "is_mission_skip", MissionBattleSetting.is_mission_skip, "バトルをスキップしてリザルトへ飛ぶフラグ" );
        AddBoolNode(doc, setting, "is_dummy_start_id", MissionBattleSetting.is_dummy_start_id, "ダミーID(play_id以外)でミッションを開始するか(Trueにする場合は下記の空域ID,ミッションID,ステージID,パーティIDを正しく設定してください)");
		AddIntNode(doc, setting, "space_id", MissionBattleSetting.space_id, "空域ID");
        AddIntNode(doc, setting, "mission_id", MissionBattleSetting.mission_id, "ミッションID");
        AddIntNode(doc, setting, "stage_id", MissionBattleSetting.stage_id, "ステージID");
        AddIntNode(doc, setting, "party_id", MissionBattleSetting.party_id, "パーティID");
        AddBoolNode(doc, setting, "is_dummy_play_id", MissionBattleSetting.is_dummy_play_id, "ダミーのplay_idでミッションを開始するか");
        AddIntNode(doc, setting, "play_id", MissionBattleSetting.play_id, "プレイID");
        AddIntNode(doc, setting, "is_user_boss_id", MissionBattleSetting.is_user_boss_id, "レイドボスID");

        // Party and parts-skill data come from the GameWork singleton rather than
        // MissionBattleSetting; the instance fetched here is used by the loop below.
        GameWork game_work = BaseSingleton<GameWork>.Instance;

        // Written between is_user_boss_id and party_data; ReadBattleSetting reads it with a fixed
        // fallback of 0 rather than the current value.
        AddIntNode(doc, setting, "tutorial_type", MissionBattleSetting.tutorial_type, "チュートリアルモード 【0: 通常ミッション】【1: チュートリアル1】【2: チュートリアル2】【3: お試しプレイ】");

        // quest_battle
        XmlNode party_data = AddNode(doc, setting, "party_data");
        // Writes one node per array slot, however long battle_party_data is, while
        // ReadBattleSetting reads back only slots 0 to 4; the d2 format turns slot 3 into
        // member_data_03.
        for( int i = 0; i < game_work.quest_battle_work.battle_party_data.Length; i++ )
        {
            BattlePartyData member_data = game_work.quest_battle_work.battle_party_data[i];
            XmlNode mem_node = AddNode(doc, party_data, "member_data_"+i.ToString("d2"));
            // A null slot gets a temporary BattlePartyData so a node is still written; that object
            // is not stored back into the array.
            if (member_data == null)
            {
                Debug.Log("WriteBattleSetting index:"+i);
                member_data = new BattlePartyData();
            }
            // With isExist false the defaults are written into member_data itself, so for a
            // non-null slot the live party data in GameWork changes as a side effect of saving.
            if ( isExist==false)
            {
                SetDefaultBattlePartyData( i, member_data );
            }
            // Values are taken after the optional defaults, so with isExist false the file shows
            // the default party rather than what GameWork held.
            AddIntNode(doc, mem_node, "chara_id", member_data.CharaId, "chara_id ex:11001");
            AddIntNode(doc, mem_node, "skill_id", member_data.SkillId, "skill_id ex:100101");
            AddIntNode(doc, mem_node, "element", member_data.Element, "element(1-3)");
            // TotalAttack and TotalHP are cast to int for the int nodes; ReadBattleSetting assigns
            // them back from ints.
            AddIntNode(doc, mem_node, "total_attack", (int)member_data.TotalAttack, "total_attack");
            AddIntNode(doc, mem_node, "total_hp", (int)member_data.TotalHP, "total_hp" );
            AddIntNode(doc, mem_node, "skill_point", member_data.SkillPoint, "skill_point" );
        
            // Same pattern as the party slot: a missing skill record is replaced by a temporary
            // one used only for writing, while an existing one is edited in place by
            // SetDefaultSkillData.
            BattlePartyData.QuestSkillData skill_data = member_data.quest_skill_data;
            if (skill_data == null)
            {
                skill_data = new BattlePartyData.QuestSkillData();
            }

            if ( isExist == false )
            {
                SetDefaultSkillData( i, skill_data );
            }

            AddStringNode(doc, mem_node, "skill_name", skill_data.skill_name, "スキル名");
            AddStringNode(doc, mem_node, "description", skill_data.description, "つらつらとスキル説明を。。。");
            AddIntNode(doc, mem_node, "skill_category_id", (int)skill_data.skill_category_id, "skill_category_id");
            AddIntNode(doc, mem_node, "value_1", skill_data.value_1, "効果量1");
            AddIntNode(doc, mem_node, "value_2", skill_data.value_2, "効果量2");
            AddIntNode(doc, mem_node, "value_3", skill_data.value_3, "効果量3");
            AddIntNode(doc, mem_node, "value_4", skill_data.value_4, "効果量4");
            // This is the second child named element in the same member node; the first, written
            // above, holds the member's own Element.
            AddIntNode(doc, mem_node, "element", skill_data.element, "属性");
            // target_type, target_type_2 and skill_category_id are enums stored as their integer
            // values; ReadBattleSetting casts them back.
            AddIntNode(doc, mem_node, "target_type", (int)skill_data.target_type, "対象１");
            AddIntNode(doc, mem_node, "target_num", skill_data.target_num, "対象数１");
            AddIntNode(doc, mem_node, "target_type_2", (int)skill_data.target_type_2, "対象２");
            AddIntNode(doc, mem_node, "target_num_2", skill_data.target_num_2, "対象数２");
            AddIntNode(doc, mem_node, "condition_id", skill_data.condition_id, "条件ID");
            AddIntNode(doc, mem_node, "condition_value", skill_data.condition_value, "条件値" );
            AddStringNode(doc, mem_node, "effect_id", skill_data.effect_id, "エフェクト名" );
        }

        // parts_skill is a sibling of party_data under battle_setting; ReadBattleSetting looks it
        // up by this name.
        XmlNode parts_skill = AddNode(doc, setting, "parts_skill");
        WritePartsSkillInfo( doc, parts_skill );

        // チュートリアルタイプ
        BaseSingleton<MissionBattleWork>.Instance.tutorial_type = (MissionBattleWork.TUTORIAL_TYPE)MissionBattleSetting.tutorial_type;
    }

    /// <summary>
    /// Fills qsd in place with a fixed skill for party slots 0 to 4 and returns the same object.
    /// Any index at or below 0 gets the slot 0 skill, and an index above 4 matches no branch,
    /// leaving qsd unchanged. Slots 0 and 2 receive identical data.
    /// </summary>
    private BattlePartyData.QuestSkillData SetDefaultSkillData( int index, BattlePartyData.QuestSkillData qsd )
    {
        if ( index <= 0 )
        {
            qsd.skill_name = "紅蓮の炎";
            qsd.description = "敵1体に自分の攻撃力依存の赤属性ダメージ" ;
            qsd.skill_category_id = BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_CHANGE_ATK;
            qsd.value_1 = 400 ;
            qsd.value_2 = 0 ;
            qsd.value_3 = 0 ;
            qsd.value_4 = 0 ;
            qsd.element = 1;
            qsd.target_type = BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY;
            qsd.target_num = 1;
            qsd.target_type_2 = BattlePartyData.QuestSkillData.TARGET_TYPE.NOTING;
            qsd.target_num_2 = 0;
            qsd.condition_id = 0;
            qsd.condition_value = 0;
            qsd.effect_id = "r1001";
        }
        if ( index == 1 )
        {
            qsd.skill_name = "ライトフロスト";
            qsd.description = "敵1体に青属性の小ダメージ" ;
            qsd.skill_category_id = BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK;
            qsd.value_1 = 2000 ;
            qsd.value_2 = 0 ;
            qsd.value_3 = 0 ;
            qsd.value_4 = 0 ;
            qsd.element = 3;
            qsd.target_type = BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY;
            qsd.target_num = 1;
            qsd.target_type_2 = BattlePartyData.QuestSkillData.TARGET_TYPE.NOTING;
            qsd.target_num_2 = 0;
            qsd.condition_id = 0;
            qsd.condition_value = 0;
            qsd.effect_id = "b1001";
        }
        if ( index == 2 )
        {
            qsd.skill_name = "紅蓮の炎";
            qsd.description = "敵1体に自分の攻撃力依存の赤属性ダメージ" ;
            qsd.skill_category_id = BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK_CHANGE_ATK;
            qsd.value_1 = 400 ;
            qsd.value_2 = 0 ;
            qsd.value_3 = 0 ;
            qsd.value_4 = 0 ;
            qsd.element = 1;
            qsd.target_type = BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY;
            qsd.target_num = 1;
            qsd.target_type_2 = BattlePartyData.QuestSkillData.TARGET_TYPE.NOTING;
            qsd.target_num_2 = 0;
            qsd.condition_id = 0;
            qsd.condition_value = 0;
            qsd.effect_id = "r1001";
        }
        if ( index == 3 )
        {
            qsd.skill_name = "ライトスパーク";
            qsd.description = "敵1体に緑属性の小ダメージ" ;
            qsd.skill_category_id = BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.ATTACK;
            qsd.value_1 = 2000 ;
            qsd.value_2 = 0 ;
            qsd.value_3 = 0 ;
            qsd.value_4 = 0 ;
            qsd.element = 2;
            qsd.target_type = BattlePartyData.QuestSkillData.TARGET_TYPE.ENEMY;
            qsd.target_num = 1;
            qsd.target_type_2 = BattlePartyData.QuestSkillData.TARGET_TYPE.NOTING;
            qsd.target_num_2 = 0;
            qsd.condition_id = 0;
            qsd.condition_value = 0;
            qsd.effect_id = "g1001";
        }
        if ( index == 4 )
        {
            // Slot 4 is the only default with element 0 and a SELF target; slots 0 to 3 all target
            // one ENEMY.
            qsd.skill_name = "リカバリー";
            qsd.description = "HPを固定値小回復する" ;
            qsd.skill_category_id = BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID.HP_RECOVER_CHANGE_ATK;
            qsd.value_1 = 500 ;
            qsd.value_2 = 0 ;
            qsd.value_3 = 0 ;
            qsd.value_4 = 0 ;
            qsd.element = 0;
            qsd.target_type = BattlePartyData.QuestSkillData.TARGET_TYPE.SELF;
            qsd.target_num = 1;
            qsd.target_type_2 = BattlePartyData.QuestSkillData.TARGET_TYPE.NOTING;
            qsd.target_num_2 = 0;
            qsd.condition_id = 0;
            qsd.condition_value = 0;
            qsd.effect_id = "e1001";
        }

        return qsd;
    }


    /// <summary>
    /// Same slot scheme as SetDefaultSkillData: an index at or below 0 takes the first block, 1 to
    /// 4 take their own, and higher indexes leave bpd untouched. Only these six fields are set;
    /// quest_skill_data is handled separately. Slots 0 and 2 share SkillId 110201 but differ in
    /// character and stats.
    /// </summary>
    private BattlePartyData SetDefaultBattlePartyData( int index, BattlePartyData bpd )
    {
        if ( index <= 0 )
        {
            bpd.CharaId = 31001;
            bpd.SkillId = 110201;
            bpd.TotalAttack = 300;
            bpd.TotalHP = 272;
            bpd.SkillPoint = 220;
            bpd.Element = 1;
        }

        if ( index == 1 )
        {
            bpd.CharaId = 13021;
            bpd.SkillId = 130101;
            bpd.TotalAttack = 113;
            bpd.TotalHP = 154;
            bpd.SkillPoint = 200;
            bpd.Element = 3;
        }

        if ( index == 2 )
        {
            bpd.CharaId = 11004;
            bpd.SkillId = 110201;
            bpd.TotalAttack = 137;
            bpd.TotalHP = 74;
            bpd.SkillPoint = 220;
            bpd.Element = 1;
        }

        if ( index == 3 )
        {
            bpd.CharaId = 12010;
            bpd.SkillId = 120101;
            bpd.TotalAttack = 88;
            bpd.TotalHP = 120;
            bpd.SkillPoint = 200;
            bpd.Element = 2;
        }

        if ( index == 4 )
        {
            bpd.CharaId = 12011;
            bpd.SkillId = 200101;
            bpd.TotalAttack = 114;
            bpd.TotalHP = 71;
            bpd.SkillPoint = 370;
            bpd.Element = 2;
        }

        return bpd;
    }

    /// <summary>
    /// Writes one node per entry of parts_skill_info_list, but an empty list still gets three nodes
    /// built from new PartsSkillInfo objects. Example: a list of 2 writes parts_skill_00 and
    /// parts_skill_01; an empty list writes parts_skill_00 to parts_skill_02.
    /// </summary>
    private void WritePartsSkillInfo(XmlDocument doc, XmlNode parent_node)
    {
        GameWork game_work = BaseSingleton<GameWork>.Instance;
        int count = game_work.quest_battle_work.parts_skill_info_list.Count;
        if ( count == 0 )
        {
            count = 3; // 初期値 MAX
        }
        for ( int i = 0; i < count; ++i)
        {
            XmlNode child_node = AddNode(doc, parent_node, "parts_skill_" + i.ToString("d2"));
            PartsSkillInfo info;
            // An index past the list occurs only in the empty-list case, where all three nodes
            // come from new objects.
            if ( i < game_work.quest_battle_work.parts_skill_info_list.Count)
            {
                info = game_work.quest_battle_work.parts_skill_info_list[i];
            }
            else
            {
                info = new PartsSkillInfo();
            }
            AddIntNode(doc, child_node, "skill_category_id", info.skill_category_id, "スキルカテゴリー");
            // The field fire_rate is stored under the key fire_rate_1, and ReadPartsSkillInfo
            // reads that key back into fire_rate.
            AddIntNode(doc, child_node, "fire_rate_1", info.fire_rate, "発動率");
            AddIntNode(doc, child_node, "fire_rate_2", info.fire_rate_2, "発動率");
            AddIntNode(doc, child_node, "skill_rate_1", info.skill_rate_1, "効果量1");
            AddIntNode(doc, child_node, "skill_rate_2", info.skill_rate_2, "効果量2");
            AddIntNode(doc, child_node, "skill_rate_3", info.skill_rate_3, "効果量3");
            AddIntNode(doc, child_node, "skill_rate_4", info.skill_rate_4, "効果量4");
            AddIntNode(doc, child_node, "condition_id", info.condition_id, "条件ID");
            AddIntNode(doc, child_node, "condition_value", info.condition_value, "条件値");
        }
    }


    /// <summary>
    /// Returns without changes when battle_setting is missing, leaving every static field and all
    /// GameWork data as they were.
    /// </summary>
    private void ReadBattleSetting( XmlNode parent_node )
    {
        XmlNode setting = parent_node.SelectSingleNode("battle_setting");
        if (setting == null)
        {
            return;
        }
        // active is the only setting read with a fixed fallback of false; every other setting
        // below falls back to its current value, so a node absent from the file leaves that field
        // unchanged.
        MissionBattleSetting.is_active_battle_setting = GetBoolNode(setting, "active", false);
        MissionBattleSetting.is_combine_texture_material = GetBoolNode(setting, "is_combine_texture_material", MissionBattleSetting.is_combine_texture_material);
        MissionBattleSetting.is_disp_combine_texture = GetBoolNode(setting, "is_disp_combine_texture", MissionBattleSetting.is_disp_combine_texture);
        MissionBattleSetting.is_stage_proceed = GetBoolNode(setting, "is_stage_proceed", MissionBattleSetting.is_stage_proceed);
        MissionBattleSetting.is_boss_loop = GetBoolNode(setting, "is_boss_loop", MissionBattleSetting.is_boss_loop);
        MissionBattleSetting.my_ship_max_hp = GetIntNode(setting, "my_ship_max_hp", MissionBattleSetting.my_ship_max_hp);
        MissionBattleSetting.boss_max_hp = GetIntNode(setting, "boss_max_hp", MissionBattleSetting.boss_max_hp);
        MissionBattleSetting.enemy_max_hp = GetIntNode(setting, "enemy_max_hp", MissionBattleSetting.enemy_max_hp);
        MissionBattleSetting.player_attack_time = GetFloatNode(setting, "player_attack_time", MissionBattleSetting.player_attack_time);
        MissionBattleSetting.sky_path = GetStringNode(setting, "sky_path", MissionBattleSetting.sky_path);
        MissionBattleSetting.is_quest_loop = GetBoolNode(setting, "is_quest_loop", MissionBattleSetting.is_quest_loop);
        MissionBattleSetting.is_create_dummy_battle_info = GetBoolNode(setting, "is_create_dummy_battle_info", MissionBattleSetting.is_create_dummy_battle_info);
        MissionBattleSetting.is_appear_effect_cut = GetBoolNode(setting, "is_appear_effect_cut", MissionBattleSetting.is_appear_effect_cut);
        MissionBattleSetting.init_fever_point = GetIntNode(setting, "init_fever_point", MissionBattleSetting.init_fever_point);
        MissionBattleSetting.init_skill_point = GetIntNode(setting, "init_skill_point", MissionBattleSetting.init_skill_point);
        MissionBattleSetting.reset_skill_point = GetBoolNode(setting, "reset_skill_point", MissionBattleSetting.reset_skill_point);
        MissionBattleSetting.is_capture_screen = GetBoolNode(setting, "is_capture_screen", MissionBattleSetting.is_capture_screen);
        MissionBattleSetting.is_mission_skip = GetBoolNode(setting, "is_mission_skip", MissionBattleSetting.is_mission_skip);
        MissionBattleSetting.is_dummy_start_id = GetBoolNode(setting, "is_dummy_start_id", MissionBattleSetting.is_dummy_start_id);
        MissionBattleSetting.space_id = GetIntNode(setting, "space_id", MissionBattleSetting.space_id);
        MissionBattleSetting.mission_id = GetIntNode(setting, "mission_id", MissionBattleSetting.mission_id);
        MissionBattleSetting.stage_id = GetIntNode(setting, "stage_id", MissionBattleSetting.stage_id);
        MissionBattleSetting.party_id = GetIntNode(setting, "party_id", MissionBattleSetting.party_id);
        MissionBattleSetting.is_dummy_play_id = GetBoolNode(setting, "is_dummy_play_id", MissionBattleSetting.is_dummy_play_id);
        MissionBattleSetting.play_id = GetIntNode(setting, "play_id", MissionBattleSetting.play_id);
        MissionBattleSetting.is_user_boss_id = GetIntNode(setting, "is_user_boss_id", MissionBattleSetting.is_user_boss_id);

        GameWork game_work = BaseSingleton<GameWork>.Instance;

        // quest_battle
        XmlNode party_data = setting.SelectSingleNode("party_data");
        // Always reads slots 0 to 4, so battle_party_data must hold at least five entries. A
        // missing party_data or member node leaves those slots as they were; within a member, the
        // defaults below stand in for missing fields.
        for (int i = 0; party_data != null && i < 5; ++i)
        {
            // Names must match the d2 format used by WriteBattleSetting, for example
            // member_data_00 for slot 0.
            XmlNode member = party_data.SelectSingleNode("member_data_" + i.ToString("d2"));
            if (member == null)
            {
                continue;
            }
            BattlePartyData member_data = game_work.quest_battle_work.battle_party_data[i];
            if (member_data == null)
            {
                member_data = new BattlePartyData();
            }
            // These fallbacks are fixed values, not the slot's current ones, so a partly filled
            // member node resets the missing fields to them.
            member_data.CharaId = GetIntNode(member, "chara_id", 11001);  // chara_id
            // A CharaId of 0 marks an empty slot: the rest of the member node is skipped and
            // nothing is stored back. If the slot already held an object, its CharaId is now 0
            // while its other fields keep their old values; a newly made object is dropped.
            if (member_data.CharaId == 0)
            {
                continue;
            }
            member_data.SkillId = GetIntNode(member, "skill_id", 100101); // skill_id
            member_data.Element = GetIntNode(member, "element", 1); // element「1-3」
            member_data.TotalAttack = GetIntNode(member, "total_attack", 10);
            member_data.TotalHP = GetIntNode(member, "total_hp", 2000);
            member_data.SkillPoint = GetIntNode(member, "skill_point", 100);

            // A fresh skill record replaces quest_skill_data for each member that is read, so no
            // skill field survives from before; missing skill nodes take the fallbacks given here.
            BattlePartyData.QuestSkillData skill_data = new BattlePartyData.QuestSkillData();
            skill_data.skill_name = GetStringNode(member, "skill_name", "スキル名");
            skill_data.description = GetStringNode(member, "description", "スキル説明文");
            skill_data.skill_category_id = (BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID)GetIntNode(member, "skill_category_id", 1);
            skill_data.value_1 = GetIntNode(member, "value_1", 0);
            skill_data.value_2 = GetIntNode(member, "value_2", 0);
            skill_data.value_3 = GetIntNode(member, "value_3", 0);
            skill_data.value_4 = GetIntNode(member, "value_4", 0);
            skill_data.element = GetIntNode(member, "element", 1);
            skill_data.target_type = (BattlePartyData.QuestSkillData.TARGET_TYPE)GetIntNode(member, "target_type", 0);
            skill_data.target_num = GetIntNode(member, "target_num", 0);
            skill_data.target_type_2 = (BattlePartyData.QuestSkillData.TARGET_TYPE)GetIntNode(member, "target_type_2", 0);
            skill_data.target_num_2 = GetIntNode(member, "target_num_2", 0);
            skill_data.condition_id = GetIntNode(member, "condition_id", 0);
            skill_data.condition_value = GetIntNode(member, "condition_value", 0);
            skill_data.effect_id = GetStringNode(member, "effect_id", "skill_");

            member_data.quest_skill_data = skill_data;

            // Storing back matters only for a slot that was null; an existing object was already
            // edited in place.
            game_work.quest_battle_work.battle_party_data[i] = member_data;
        }

        // Read with a fixed fallback of 0 and stored only in MissionBattleSetting; unlike
        // WriteBattleSetting, reading does not pass it on to MissionBattleWork.
        MissionBattleSetting.tutorial_type = GetIntNode(setting, "tutorial_type", 0);

        // スキル
        XmlNode parts_skill = setting.SelectSingleNode("parts_skill");
        // A missing parts_skill node leaves the parts skills as they were.
        ReadPartsSkillInfo(parts_skill);
    }

    /// <summary>
    /// Appends up to five entries, parts_skill_00 to parts_skill_04, to parts_skill_info_list
    /// without clearing it, so entries already in the list stay in front and reading the file twice
    /// adds its entries again. A missing child node is skipped, so the list can grow by fewer than
    /// five.
    /// </summary>
    private void ReadPartsSkillInfo(XmlNode parent_node)
    {
        if (parent_node == null)
        {
            return;
        }
        GameWork game_work = BaseSingleton<GameWork>.Instance;
        for (int i = 0; i < 5; ++i)
        {
            XmlNode child_node = parent_node.SelectSingleNode("parts_skill_" + i.ToString("d2"));
            if (child_node == null)
            {
                continue;
            }
            // Each entry is a new PartsSkillInfo built from its node; fire_rate falls back to 100
            // and every other field to 0.
            PartsSkillInfo info = new PartsSkillInfo();
            info.skill_category_id = GetIntNode(child_node, "skill_category_id", 0);
            info.fire_rate = GetIntNode(child_node, "fire_rate_1", 100);
            info.fire_rate_2 = GetIntNode(child_node, "fire_rate_2", 0);
            info.skill_rate_1 = GetIntNode(child_node, "skill_rate_1", 0);
            info.skill_rate_2 = GetIntNode(child_node, "skill_rate_2", 0);
            info.skill_rate_3 = GetIntNode(child_node, "skill_rate_3", 0);
            info.skill_rate_4 = GetIntNode(child_node, "skill_rate_4", 0);
            info.condition_id = GetIntNode(child_node, "condition_id", 0);
            info.condition_value = GetIntNode(child_node, "condition_value", 0);

            game_work.quest_battle_work.parts_skill_info_list.Add(info);
        }
    }
}
